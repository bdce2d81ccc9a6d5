/*
 * Keeps five BasicEffect instances (vertex colour unlit and lit, texture unlit and lit, wireframe)
 * that share one world, view and projection, and hands out a configured one for each draw after
 * setting the device's rasterizer, blend, depth and sampler state. Inizializza must run first,
 * because it stores the device and creates the effects that the matrix setters write to. Aggiorna
 * then pushes camera matrices, lights and fog once per frame. The Eff* methods pick and configure
 * the effect for a draw, and EffReset unbinds buffers, textures and the custom sampler afterwards.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using static MideVan.XnaBase;

namespace MideVan
{
    [Serializable()]
    public sealed class XnaEffetti : IEffectMatrices
    {
        /// <summary>
        /// Stored by Inizializza; Aggiorna reads its Viewport, and every Eff* method writes render
        /// state to it.
        /// </summary>
        private GraphicsDevice m_gd;

        /// <summary>
        /// Cached projection, view and world matrices, so the getters need not read back from the
        /// effects; the IEffectMatrices setters keep all five effects in step with them.
        /// </summary>
        private Matrix m_mat_p;
        private Matrix m_mat_v;
        private Matrix m_mat_w;

        /// <summary>
        /// Suffix _nl marks effects built with lighting off and _wl marks effects built with
        /// lighting on (see InizializzaLuci); vc effects use vertex colours and vt effects use a
        /// texture.
        /// </summary>
        private BasicEffect m_eff_vc_nl;
        private BasicEffect m_eff_vc_wl;
        private BasicEffect m_eff_vt_nl;
        private BasicEffect m_eff_vt_wl;
        private BasicEffect m_eff_wf;

        /// <summary>
        /// Linear filtering with mirrored addressing, used when EffVertexTexture is asked for
        /// TextureAddressMode.Mirror; XNA's built-in SamplerState objects offer only Clamp and Wrap
        /// variants for linear filtering.
        /// </summary>
        private SamplerState m_sst_lm;

        //-------------------------------------------------------------------------------
        internal XnaEffetti()
        {
            // The effects stay null until Inizializza, so no matrix may be set before that call.
            m_gd = null;

            m_mat_p = Matrix.Identity;
            m_mat_v = Matrix.Identity;
            m_mat_w = Matrix.Identity;

            m_eff_vc_nl = null;
            m_eff_vc_wl = null;
            m_eff_vt_nl = null;
            m_eff_vt_wl = null;
            m_eff_wf = null;

            // Built once here and reused on every mirrored texture draw.
            m_sst_lm = new SamplerState();
            m_sst_lm.AddressU = TextureAddressMode.Mirror;
            m_sst_lm.AddressV = TextureAddressMode.Mirror;
            m_sst_lm.AddressW = TextureAddressMode.Mirror;
            m_sst_lm.Filter = TextureFilter.Linear;
        }

        public GraphicsDevice GraphicsDevice { get { return m_gd; } }

        /// <summary>
        /// Goes through the explicit IEffectMatrices.World so that setting it updates all five
        /// effects, not just the cached field.
        /// </summary>
        public Matrix MatriceMondo
        {
            get
            {
                return ((IEffectMatrices)this).World;
            }

            set
            {
                ((IEffectMatrices)this).World = value;
            }
        }

        public BoundingFrustum VolumeVista
        {
            get
            {
                // Rebuilt on every read from the current view times projection, so it reflects the
                // camera as of the last Aggiorna.
                return new BoundingFrustum(m_mat_v * m_mat_p);
            }
        }

        internal void Inizializza(GraphicsDevice dev, OpzDisegno opzd)
        {
            // The opzd argument is not read here; each effect below differs only in vertex-colour
            // versus texture input and in whether InizializzaLuci turns lighting on.
            m_gd = dev;

            // m_eff_vc

            m_eff_vc_nl = new BasicEffect(dev);
            m_eff_vc_nl.VertexColorEnabled = true;
            m_eff_vc_nl.TextureEnabled = false;

            InizializzaLuci(false, m_eff_vc_nl);

            //--------------------

            m_eff_vc_wl = new BasicEffect(dev);
            m_eff_vc_wl.VertexColorEnabled = true;
            m_eff_vc_wl.TextureEnabled = false;

            InizializzaLuci(true, m_eff_vc_wl);

            // m_eff_vt

            m_eff_vt_nl = new BasicEffect(dev);
            m_eff_vt_nl.VertexColorEnabled = false;
            m_eff_vt_nl.TextureEnabled = true;

            InizializzaLuci(false, m_eff_vt_nl);

            //--------------------

            m_eff_vt_wl = new BasicEffect(dev);
            m_eff_vt_wl.VertexColorEnabled = false;
            m_eff_vt_wl.TextureEnabled = true;

            InizializzaLuci(true, m_eff_vt_wl);

            // m_eff_wf

            m_eff_wf = new BasicEffect(dev);
            m_eff_wf.VertexColorEnabled = true;
            m_eff_wf.TextureEnabled = false;

            InizializzaLuci(false, m_eff_wf);
        }

        /// <summary>
        /// Called each frame after Inizializza. The view is set before the projection, and the
        /// projection is computed from the device viewport, so aspect changes are picked up here.
        /// </summary>
        internal void Aggiorna(XnaCamera cam, XnaLuci luc, Color bgc)
        {
            ((IEffectMatrices)this).View = cam.MatriceVista();
            ((IEffectMatrices)this).Projection = cam.MatriceProiezione(m_gd.Viewport);

            // Only the lit effects receive the light setup.
            luc.ApplicaLuci(cam, m_eff_vc_wl);
            luc.ApplicaLuci(cam, m_eff_vt_wl);

            // Fog settings go to the four surface effects, with the background colour passed
            // along.
            luc.ApplicaNebbia(cam, bgc, m_eff_vc_nl);
            luc.ApplicaNebbia(cam, bgc, m_eff_vc_wl);
            luc.ApplicaNebbia(cam, bgc, m_eff_vt_nl);
            luc.ApplicaNebbia(cam, bgc, m_eff_vt_wl);
        }

        /// <summary>
        /// Default material for the lit case: white diffuse, faint grey specular (0.1) with a tight
        /// exponent of 256, no emissive, and full opacity.
        /// </summary>
        public Effect EffVertexColor(Boolean ab, Boolean al, CullMode cm)
        {
            Vector3 dc = new Vector3(1f, 1f, 1f);
            Vector3 sc = new Vector3(0.1f, 0.1f, 0.1f);

            return EffVertexColor(ab, al, cm, 1f, dc, sc, 256f, Vector3.Zero);
        }

        /// <summary>
        /// Returns the lit or unlit vertex-colour effect and sets device state for it.
        /// CullMode.None and any other value fall to CullNone. Only the lit effect takes the
        /// material colours and specular values; the unlit one takes only alpha.
        /// </summary>
        public Effect EffVertexColor(Boolean ab, Boolean al, CullMode cm, float mal, Vector3 mdc, Vector3 msc, float msp, Vector3 mec)
        {
            switch (cm)
            {
                case CullMode.CullClockwiseFace: m_gd.RasterizerState = RasterizerState.CullClockwise; break;
                case CullMode.CullCounterClockwiseFace: m_gd.RasterizerState = RasterizerState.CullCounterClockwise; break;
                default: m_gd.RasterizerState = RasterizerState.CullNone; break;
            }

            // Blended draws use premultiplied AlphaBlend and DepthRead, so they are depth-tested
            // against earlier geometry without writing depth. XnaEleIVBPoli3dCollegateColori
            // premultiplies its vertex colours when blending for this reason.
            if (ab)
            {
                m_gd.BlendState = BlendState.AlphaBlend;
                m_gd.DepthStencilState = DepthStencilState.DepthRead;
            }
            else
            {
                m_gd.BlendState = BlendState.Opaque;
                m_gd.DepthStencilState = DepthStencilState.Default;
            }

            if (al)
            {
                m_eff_vc_wl.Alpha = mal;
                m_eff_vc_wl.DiffuseColor = mdc;
                m_eff_vc_wl.SpecularColor = msc;
                m_eff_vc_wl.SpecularPower = msp;
                m_eff_vc_wl.EmissiveColor = mec;

                return m_eff_vc_wl;
            }
            else
            {
                m_eff_vc_nl.Alpha = mal;

                return m_eff_vc_nl;
            }
        }



        public Effect EffVertexTexture(Boolean ab, Boolean al, CullMode cm, Texture2D t2d)
        {
            return EffVertexTexture(ab, al, cm, t2d, 1f, TextureAddressMode.Wrap);
        }



        /// <summary>
        /// Same culling and depth handling as EffVertexColor, but blending is NonPremultiplied, so
        /// texture colours are expected in straight alpha. The texture and alpha are set on
        /// whichever effect is returned.
        /// </summary>
        public Effect EffVertexTexture(Boolean ab, Boolean al, CullMode cm, Texture2D t2d, float mal, TextureAddressMode tam)
        {
            switch (cm)
            {
                case CullMode.CullClockwiseFace: m_gd.RasterizerState = RasterizerState.CullClockwise; break;
                case CullMode.CullCounterClockwiseFace: m_gd.RasterizerState = RasterizerState.CullCounterClockwise; break;
                default: m_gd.RasterizerState = RasterizerState.CullNone; break;
            }

            if (ab)
            {
                m_gd.BlendState = BlendState.NonPremultiplied;
                m_gd.DepthStencilState = DepthStencilState.DepthRead;
            }
            else
            {
                m_gd.BlendState = BlendState.Opaque;
                m_gd.DepthStencilState = DepthStencilState.Default;
            }

            // Clamp maps to LinearClamp and Mirror maps to the custom mirrored sampler; Wrap and
            // any other mode (such as Border) fall back to LinearWrap. This writes slot 0, which
            // EffReset restores.
            switch (tam)
            {
                case TextureAddressMode.Clamp: m_gd.SamplerStates[0] = SamplerState.LinearClamp; break;
                case TextureAddressMode.Mirror: m_gd.SamplerStates[0] = m_sst_lm; break;
                default: m_gd.SamplerStates[0] = SamplerState.LinearWrap; break;
            }

            if (al)
            {
                m_eff_vt_wl.Texture = t2d;
                m_eff_vt_wl.Alpha = mal;

                return m_eff_vt_wl;
            }
            else
            {
                m_eff_vt_nl.Texture = t2d;
                m_eff_vt_nl.Alpha = mal;

                return m_eff_vt_nl;
            }
        }



        /// <summary>
        /// Forces no culling, opaque blending and default depth regardless of the previous draw;
        /// colour comes from the vertices, since lighting is off.
        /// </summary>
        public Effect EffWireframe()
        {
            m_gd.RasterizerState = RasterizerState.CullNone;
            m_gd.BlendState = BlendState.Opaque;
            m_gd.DepthStencilState = DepthStencilState.Default;

            return m_eff_wf;
        }

        /// <summary>
        /// Undoes per-draw state: it puts sampler slot 0 back to LinearWrap, unbinds the vertex and
        /// index buffers, and drops the texture references held by both texture effects.
        /// </summary>
        public void EffReset()
        {
            m_gd.SamplerStates[0] = SamplerState.LinearWrap;
            m_gd.SetVertexBuffer(null);
            m_gd.Indices = null;

            m_eff_vt_wl.Texture = null;
            m_eff_vt_nl.Texture = null;
        }



        //-------------------------------------------------------------------------------
        private void InizializzaLuci(Boolean ia, BasicEffect eff)
        {
            if (ia)
            {
                eff.LightingEnabled = true;
                eff.PreferPerPixelLighting = false;
                eff.AmbientLightColor = new Vector3(0.05333332f, 0.09882354f, 0.1819608f);
                eff.DiffuseColor = new Vector3(1f, 1f, 1f);
                eff.SpecularColor = new Vector3(1f, 1f, 1f);
                eff.SpecularPower = 16f;
                eff.EmissiveColor = Vector3.Zero;

                eff.DirectionalLight0.Enabled = true;
                eff.DirectionalLight0.Direction = new Vector3(-0.52654f, -0.5735765f, -0.6275069f);
                eff.DirectionalLight0.DiffuseColor = new Vector3(1f, 0.9607844f, 0.8078432f);
                eff.DirectionalLight0.SpecularColor = new Vector3(1f, 0.9607844f, 0.8078432f);

                eff.DirectionalLight1.Enabled = true;
                eff.DirectionalLight1.Direction = new Vector3(0.7198464f, 0.3420201f, 0.6040227f);
                eff.DirectionalLight1.DiffuseColor = new Vector3(0.9647059f, 0.7607844f, 0.4078432f);
                // The second light adds diffuse only, with no specular highlight.
                eff.DirectionalLight1.SpecularColor = Vector3.Zero;

                eff.DirectionalLight2.Enabled = true;
                eff.DirectionalLight2.Direction = new Vector3(0.4545195f, -0.7660444f, 0.4545195f);
                eff.DirectionalLight2.DiffuseColor = new Vector3(0.3231373f, 0.3607844f, 0.3937255f);
                eff.DirectionalLight2.SpecularColor = new Vector3(0.3231373f, 0.3607844f, 0.3937255f);

                eff.Alpha = 1f;
                eff.FogEnabled = false;
            }

            else
            {
                // Unlit effects keep vertex or texture colour as is, apart from alpha and whatever
                // ApplicaNebbia sets.
                eff.LightingEnabled = false;
                eff.Alpha = 1f;
                eff.FogEnabled = false;
            }
        }

        //------------------------------------------------------------------------
        // IEffectMatrices

        Matrix IEffectMatrices.Projection
        {
            get
            {
                return m_mat_p;
            }
            // Explicit interface setter: caches the value and copies it into all five effects, so
            // they never disagree; it requires Inizializza to have created them.
            set
            {
                m_mat_p = value;

                m_eff_vc_nl.Projection = value;
                m_eff_vc_wl.Projection = value;
                m_eff_vt_nl.Projection = value;
                m_eff_vt_wl.Projection = value;
                m_eff_wf.Projection = value;
            }
        }

        Matrix IEffectMatrices.View
        {
            get
            {
                return m_mat_v;
            }
            // Same pattern as Projection; Aggiorna sets it from the camera every frame.
            set
            {
                m_mat_v = value;

                m_eff_vc_nl.View = value;
                m_eff_vc_wl.View = value;
                m_eff_vt_nl.View = value;
                m_eff_vt_wl.View = value;
                m_eff_wf.View = value;
            }
        }

        Matrix IEffectMatrices.World
        {
            get
            {
                return m_mat_w;
            }
            // Same pattern; MatriceMondo is the public route to this setter.
            set
            {
                m_mat_w = value;

                m_eff_vc_nl.World = value;
                m_eff_vc_wl.World = value;
                m_eff_vt_nl.World = value;
                m_eff_vt_wl.World = value;
                m_eff_wf.World = value;
            }
        }
    }
}
