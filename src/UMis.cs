using System;
using System.Globalization;

namespace MideVan
{
    /// <summary>
    /// Unità di misura e scrittura dei numeri con la loro unità.
    /// </summary>
    public static class UMis
    {
        [Serializable]
        public enum Dimensione
        {
            forza,
            momento,
        }

        [Serializable]
        public enum TipoDimensione
        {
            spostamento,
        }

        /// <summary>
        /// I simboli delle unità di ogni dimensione, per indice.
        /// </summary>
        private static readonly string[][] s_sim = {
            new string[] { "N", "kN", "daN" },
            new string[] { "N·m", "kN·m", "daN·m" },
        };

        /// <summary>
        /// Opzioni di scrittura di un numero.
        /// </summary>
        [Serializable]
        public sealed class OpzTestoNumero
        {
            [Serializable]
            public enum MetodoArrotondamento
            {
                Nessuno,
                Significative,
            }

            public static OpzTestoNumero Predefinito { get { return new OpzTestoNumero(); } }

            public OpzTestoNumero()
            {
                this.Arrotondamento = MetodoArrotondamento.Nessuno;
                this.CifreSignificative = 4;
            }

            public MetodoArrotondamento Arrotondamento { get; set; }
            public int CifreSignificative { get; set; }
        }

        /// <summary>
        /// Il valore per il fattore, scritto come dicono le opzioni, con il simbolo dell'unità di
        /// indice ind della dimensione.
        /// </summary>
        public static string TestoNumeroDaIndice(double val, Dimensione dim, TipoDimensione tipo, double fat, int ind, OpzTestoNumero opz)
        {
            double v = val * fat;
            if (opz.Arrotondamento == OpzTestoNumero.MetodoArrotondamento.Significative && v != 0.0 && opz.CifreSignificative > 0)
            {
                double sc = Math.Pow(10.0, opz.CifreSignificative - 1 - Math.Floor(Math.Log10(Math.Abs(v))));
                v = Math.Round(v * sc) / sc;
            }
            return string.Format(CultureInfo.CurrentCulture, "{0} {1}", v.ToString("G15", CultureInfo.CurrentCulture), s_sim[(int)dim][ind]);
        }
    }

    /// <summary>
    /// Funzioni matematiche.
    /// </summary>
    public static class Mat
    {
        /// <summary>
        /// I fattori che portano il valore minimo (se negativo) e il massimo (se positivo) all'altezza
        /// h del diagramma; un fattore di un segno senza valori resta com'è. Per i momenti un solo
        /// fattore, quello del valore più grande in modulo, vale per i due segni.
        /// </summary>
        public static void FattoriScala(double min, double max, double h, bool mom, ref double neg, ref double pos)
        {
            double m = Math.Max(-min, max);
            if (min < 0.0)
                neg = h / (mom ? m : -min);
            if (max > 0.0)
                pos = h / (mom ? m : max);
        }
    }
}
