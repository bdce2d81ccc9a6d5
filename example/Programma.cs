/*
 * Builds a Windows Forms window that holds one docked CtrMiniXna. Once the window is first shown,
 * it passes the control a few elements built from G3dPunto, G3dPolilinea and colours. When a path
 * is given as the first argument, it also passes an XnaModFileObj. XnaVistaOttimizza is called
 * last, after every element has been added.
 */
using System;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using MideVan;

namespace Esempio
{
    /// <summary>
    /// A Form filled by CtrMiniXna with a few elements; an OBJ file named on the command line is
    /// shown as a model.
    /// </summary>
    static class Programma
    {
        /// <summary>
        /// Windows Forms needs the UI thread to run in a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Form f = new Form { Text = "MideVan", Width = 800, Height = 600 };
            CtrMiniXna c = new CtrMiniXna { Dock = DockStyle.Fill };
            f.Controls.Add(c);
            // Shown fires after the form and its docked control have been created and displayed,
            // so the control's handle exists when the elements are added.
            f.Shown += delegate
            {
                c.XnaScenaAggiungi(new XnaEleIVBSferaColori(new G3dPunto(0, 0, 0), 1, Color.Red, Color.Orange, 16, 16, false, false, "sfera"));
                c.XnaScenaAggiungi(new XnaEleIVBCilindroColori(new G3dPunto(3, 0, 0), new G3dPunto(3, 0, 3), 0.5, 0.5, Color.Blue, Color.Green, 24, 1, true, false, "cilindro"));
                G3dPolilinea pol = new G3dPolilinea(3);
                pol[0] = new G3dPunto(-3, -3, 0); pol[1] = new G3dPunto(3, -3, 0); pol[2] = new G3dPunto(3, 3, 0);
                c.XnaScenaAggiungi(new XnaElePolilineaColore(pol, Color.Black, "polilinea"));
                c.XnaScenaAggiungi(new XnaEleTesto2D(new G3dPunto(0, 0, 1.5), "MideVan", 1f));
                // The XnaEleModello is added only when XnaModelloAggiungi returns true; the shared
                // string "modello" is what ties the element to the loaded model.
                if (args.Length > 0 && c.XnaModelloAggiungi("modello", new XnaModFileObj(args[0])))
                    c.XnaScenaAggiungi(new XnaEleModello("modello", new XnaTrFissa()));
                c.XnaVistaOttimizza();
            };
            Application.Run(f);
        }
    }
}
