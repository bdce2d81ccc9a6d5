/*
 * Drives the control's keyboard, drag, wheel and double-click handling through the CtrProva
 * wrappers, then reads the camera back with VistaTest.Vista. Each test compares position and view
 * direction before and after an input. The mode properties XnaModoMouse, XnaModoTastiera,
 * XnaModoRotellaMouse and XnaModoPivotEventi decide which reaction an input triggers. Most tests
 * start from Scena. Ricerca checks picking through the overloads of XnaRicercaInfo.
 */
using System;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MideVan;
using Xunit;

public class InputTest
{
    /// <summary>
    /// Length of a − b, written as a + (−1)·b, used as a tolerance distance between two vectors.
    /// </summary>
    static double Diff(G3dVettore a, G3dVettore b) { return (a + -1 * b).Modulo; }

    /// <summary>
    /// A sphere of radius 1 at the origin, fitted in view.
    /// </summary>
    static Banco Scena()
    {
        // The sphere is added and painted, then the view is fitted and painted again, so later
        // checks start from a fitted view that has been drawn.
        Banco b = new Banco();
        b.Ctr.XnaScenaAggiungi(VistaTest.Sfera(0, 0, 0, 1, "a"));
        b.Dipingi();
        b.Ctr.XnaVistaOttimizza();
        b.Dipingi();
        return b;
    }

    [Fact]
    public void Tastiera()
    {
        using (Banco b = Scena())
        {
            CtrProva c = b.Ctr;
            G3dPunto p0, p1; G3dVettore a0, a1;
            VistaTest.Vista(c, out p0, out a0);
            // W moves the camera forward by 10 times the view direction, with no turn.
            c.Tasto(Keys.W);
            VistaTest.Vista(c, out p1, out a1);
            Assert.True(G3d.DistanzaPuntoPunto(p1, p0 + 10 * a0) < 1e-4);

            // R turns the view on the spot. The position stays, and the dot product of the old and
            // new directions is cos 1, as for unit vectors 1 radian apart.
            c.Tasto(Keys.R);
            VistaTest.Vista(c, out p0, out a0);
            Assert.True(G3d.DistanzaPuntoPunto(p1, p0) < 1e-4);
            Assert.Equal(Math.Cos(1), a0.u * a1.u + a0.v * a1.v + a0.w * a1.w, 4);

            double d = G3d.DistanzaPuntoPunto(p0, G3dPunto.Zero);
            // U moves the camera by more than 1 but keeps its distance from the origin, the
            // sphere's centre, to 3 decimals.
            c.Tasto(Keys.U);
            VistaTest.Vista(c, out p1, out a1);
            Assert.True(G3d.DistanzaPuntoPunto(p1, p0) > 1);
            Assert.Equal(d, G3d.DistanzaPuntoPunto(p1, G3dPunto.Zero), 3);

            c.XnaModoMouse = CtrMiniXna.ModoMouse.Trasla;
            // Space switches between Trasla and RuotaModello, so two presses return to the
            // starting mode.
            c.Tasto(Keys.Space);
            Assert.Equal(CtrMiniXna.ModoMouse.RuotaModello, c.XnaModoMouse);
            c.Tasto(Keys.Space);
            Assert.Equal(CtrMiniXna.ModoMouse.Trasla, c.XnaModoMouse);

            // With keyboard mode Nessuno, none of the keys moves the view or changes the mouse
            // mode.
            c.XnaModoTastiera = CtrMiniXna.ModoTastiera.Nessuno;
            foreach (Keys k in new[] { Keys.W, Keys.R, Keys.U, Keys.Space })
                c.Tasto(k);
            VistaTest.Vista(c, out p0, out a0);
            Assert.Equal(p1, p0);
            Assert.Equal(CtrMiniXna.ModoMouse.Trasla, c.XnaModoMouse);
        }
    }

    /// <summary>
    /// Presses at (200, 150), the centre pixel of the 400×300 control, moves by (dx, dy) and
    /// releases there.
    /// </summary>
    static void Trascina(CtrProva c, MouseButtons t, int dx, int dy)
    {
        c.Premi(t, 200, 150);
        c.Muovi(200 + dx, 150 + dy);
        c.Rilascia(t, 200 + dx, 150 + dy);
    }

    [Fact]
    public void TrascinamentoNeiTreModi()
    {
        using (Banco b = Scena())
        {
            CtrProva c = b.Ctr;
            G3dPunto p0, p1; G3dVettore a0, a1;
            VistaTest.Vista(c, out p0, out a0);
            c.XnaModoMouse = CtrMiniXna.ModoMouse.Trasla;
            Trascina(c, MouseButtons.Middle, 40, 0);
            VistaTest.Vista(c, out p1, out a1);
            G3dVettore sp = p1 - p0;
            // A pan moves the camera by more than 0.1 at right angles to the view direction (dot
            // product with a0 near zero) and leaves the direction unchanged.
            Assert.True(sp.Modulo > 0.1 && Math.Abs(sp.u * a0.u + sp.v * a0.v + sp.w * a0.w) < 1e-4 && Diff(a1, a0) < 1e-5);
            // Panning keeps the point under the cursor: the centre now sits on the ray 40 pixels right.
            b.Dipingi();
            Assert.True(VistaTest.Distanza(c, 240, 150, G3dPunto.Zero) < 0.05);

            c.XnaModoMouse = CtrMiniXna.ModoMouse.RuotaVista;
            // RuotaVista turns the direction in place: the position stays within 1e-4 and the
            // direction changes by more than 0.1.
            Trascina(c, MouseButtons.Middle, 50, 0);
            VistaTest.Vista(c, out p0, out a0);
            Assert.True(G3d.DistanzaPuntoPunto(p0, p1) < 1e-4 && Diff(a0, a1) > 0.1);

            // The left button drags only with XnaMouseTastoSx.
            c.XnaModoMouse = CtrMiniXna.ModoMouse.RuotaModello;
            Trascina(c, MouseButtons.Left, 50, 30);
            VistaTest.Vista(c, out p1, out a1);
            Assert.Equal(p0, p1);
            c.XnaMouseTastoSx = true;
            double d = G3d.DistanzaPuntoPunto(p0, G3dPunto.Zero);
            // With the left button enabled, the model rotation moves the camera while keeping its
            // distance from the sphere's centre.
            Trascina(c, MouseButtons.Left, 50, 30);
            VistaTest.Vista(c, out p1, out a1);
            Assert.True(G3d.DistanzaPuntoPunto(p0, p1) > 0.1);
            Assert.Equal(d, G3d.DistanzaPuntoPunto(p1, G3dPunto.Zero), 3);
        }
    }

    [Fact]
    public void RotellaNeiQuattroModi()
    {
        using (Banco b = Scena())
        {
            CtrProva c = b.Ctr;
            G3dPunto p0, p1; G3dVettore a0;
            VistaTest.Vista(c, out p0, out a0);
            // s is the constant step, and h is a tenth of the camera's distance from the origin,
            // the proportional step.
            double s = 0.1, h = G3d.DistanzaPuntoPunto(p0, G3dPunto.Zero) / 10;
            // Step in, then step out, for each mode: out goes XnaCoefficienteUscitaRotellaMouse (2) times as far.
            var modi = new[] {
                Tuple.Create(CtrMiniXna.ModoRotellaMouse.VelocitaCostante, s, 2 * s),
                Tuple.Create(CtrMiniXna.ModoRotellaMouse.VelocitaProporzionale, h, 2 * h),
                Tuple.Create(CtrMiniXna.ModoRotellaMouse.VelocitaCostanteProporzionale, s, 2 * h),
                Tuple.Create(CtrMiniXna.ModoRotellaMouse.VelocitaProporzionaleCostante, h, 2 * s) };
            foreach (var m in modi)
            {
                // The view is refitted before each notch, so every step is measured from p0. A
                // wheel delta of 120 is one notch, positive toward the scene. For example,
                // VelocitaCostanteProporzionale expects p0 + 0.1·a0 going in and p0 − 2h·a0 going
                // out.
                c.XnaVistaOttimizza();
                c.XnaModoRotellaMouse = m.Item1;
                c.Rotella(120);
                VistaTest.Vista(c, out p1, out a0);
                Assert.True(G3d.DistanzaPuntoPunto(p1, p0 + m.Item2 * a0) < 1e-4, m.Item1.ToString());
                c.XnaVistaOttimizza();
                c.Rotella(-120);
                VistaTest.Vista(c, out p1, out a0);
                Assert.True(G3d.DistanzaPuntoPunto(p1, p0 + -m.Item3 * a0) < 1e-4, m.Item1.ToString());
            }
            c.XnaVistaOttimizza();
            // With wheel mode Nessuno, a notch leaves the camera where it was.
            c.XnaModoRotellaMouse = CtrMiniXna.ModoRotellaMouse.Nessuno;
            c.Rotella(120);
            VistaTest.Vista(c, out p1, out a0);
            Assert.Equal(p0, p1);
        }
    }

    [Fact]
    public void DoppioClicOttimizzaEPivotSulPuntoDelMouse()
    {
        using (Banco b = Scena())
        {
            CtrProva c = b.Ctr;
            G3dPunto p0, p1; G3dVettore a0;
            VistaTest.Vista(c, out p0, out a0);
            // Moves the camera far off to (50, 50, 50). The two press and release pairs before
            // DoppioClic are the clicks of a double click, and the double click must refit the
            // view back to p0.
            c.XnaVistaImposta(new G3dPunto(50, 50, 50), a0, new G3dVettore(0, 0, 1));
            c.Premi(MouseButtons.Middle, 10, 10);
            c.Rilascia(MouseButtons.Middle, 10, 10);
            c.Premi(MouseButtons.Middle, 10, 10);
            c.Rilascia(MouseButtons.Middle, 10, 10);
            c.DoppioClic();
            VistaTest.Vista(c, out p1, out a0);
            Assert.True(G3d.DistanzaPuntoPunto(p0, p1) < 1e-4);

            // A wide triangle in front of the sphere: in PuntoMouse mode the model turns about the
            // point hit under the cursor.
            c.XnaScenaAggiungi(new XnaEleTriColore(new G3dPunto(-20, -5, -20), Color.Red, new G3dPunto(20, -5, -20), Color.Red, new G3dPunto(0, -5, 20), Color.Red, CullMode.None, false, false, "tri"));
            // The camera sits at y = −30 looking along +y with z up. Pixel (260, 120) falls on the
            // triangle lying in the plane y = −5, off the sphere.
            c.XnaVistaImposta(new G3dPunto(0, -30, 0), new G3dVettore(0, 1, 0), new G3dVettore(0, 0, 1));
            b.Dipingi();
            G3dPunto hp; string info;
            Assert.True(c.XnaRicercaInfo(260, 120, false, true, 0.0001f, null, out hp, out info));
            Assert.Equal("tri", info);
            Assert.Equal(-5, hp.y, 3);
            c.XnaModoPivotEventi = CtrMiniXna.ModoPivotEventi.PuntoMouse;
            c.XnaModoMouse = CtrMiniXna.ModoMouse.RuotaModello;
            VistaTest.Vista(c, out p0, out a0);
            // The drag starts on the picked pixel. Afterwards the camera's distance from hp must
            // be unchanged, which shows the turn was about that point.
            c.Premi(MouseButtons.Middle, 260, 120);
            c.Muovi(300, 150);
            c.Rilascia(MouseButtons.Middle, 300, 150);
            VistaTest.Vista(c, out p1, out a0);
            Assert.True(G3d.DistanzaPuntoPunto(p0, p1) > 0.1);
            Assert.Equal(G3d.DistanzaPuntoPunto(p0, hp), G3d.DistanzaPuntoPunto(p1, hp), 3);
        }
    }

    [Fact]
    public void Ricerca()
    {
        // A bare Banco: the camera is set by hand, not fitted.
        using (Banco b = new Banco())
        {
            CtrProva c = b.Ctr;
            // Two spheres on the line of sight, the farther added first: the nearest hit wins.
            c.XnaScenaAggiungi(new XnaElemento[] { VistaTest.Sfera(0, 10, 0, 1, "dietro"), VistaTest.Sfera(0, 0, 0, 1, "davanti") });
            c.XnaVistaImposta(new G3dPunto(0, -20, 0), new G3dVettore(0, 1, 0), new G3dVettore(0, 0, 1));
            b.Dipingi();
            // The string overload returns the InfoStringa of the nearest hit, and an empty string
            // at a corner pixel where nothing is hit.
            Assert.Equal("davanti", c.XnaRicercaInfo(200, 150, true));
            Assert.Equal(string.Empty, c.XnaRicercaInfo(5, 5, true));
            G3dPunto pi; string info;
            Assert.True(c.XnaRicercaInfo(200, 150, true, true, 0.0001f, null, out pi, out info));
            Assert.Equal("davanti", info);
            // The centre ray meets the front sphere on its near side at (0, −1, 0).
            Assert.True(G3d.DistanzaPuntoPunto(pi, new G3dPunto(0, -1, 0)) < 0.01);
            // Without cc the sphere's own triangles are hit.
            Assert.True(c.XnaRicercaInfo(200, 150, false, true, 0.0001f, null, out pi, out info));
            Assert.Equal("davanti", info);
            // The sphere's triangles sit slightly off the true surface, so this hit only needs to
            // fall within 0.05, against 0.01 with cc.
            Assert.True(G3d.DistanzaPuntoPunto(pi, new G3dPunto(0, -1, 0)) < 0.05, pi.y.ToString());
            // The filter skips elements it returns false for: dropping "davanti" gives the hit on
            // "dietro" at (0, 9, 0). A filter that rejects everything makes the method return
            // false with empty info.
            Assert.True(c.XnaRicercaInfo(200, 150, true, true, 0.0001f, e => e.InfoStringa != "davanti", out pi, out info));
            Assert.Equal("dietro", info);
            Assert.True(G3d.DistanzaPuntoPunto(pi, new G3dPunto(0, 9, 0)) < 0.01);
            Assert.False(c.XnaRicercaInfo(200, 150, true, true, 0.0001f, e => false, out pi, out info));
            Assert.Equal(string.Empty, info);
            G3dPunto pr; G3dVettore vr;
            // This overload gives the pick ray's origin and direction. For the centre pixel the
            // ray lies on the view axis: x and z near 0, and +y once normalised by Versore.
            c.XnaRicercaInfo(200, 150, out pr, out vr);
            vr.Versore();
            Assert.True(Diff(vr, new G3dVettore(0, 1, 0)) < 1e-4);
            Assert.True(Math.Abs(pr.x) < 1e-4 && Math.Abs(pr.z) < 1e-4);
        }
    }
}
