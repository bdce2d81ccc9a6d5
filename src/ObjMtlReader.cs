using System;
using System.Collections.Generic;
using System.Globalization;

namespace MideVan
{
    /// <summary>
    /// Reads the material statements of an MTL text stream into ObjMaterial objects, in file order.
    /// Each property statement applies to the most recently declared material.
    /// </summary>
    internal sealed class ObjMtlReader
    {
        #region Variabili riservate

        private System.IO.StreamReader m_sr;
        private string m_cl;
        /// <summary>
        /// Tokens of the line being processed. The keyword is at index 0.
        /// </summary>
        private string[] m_cd;
        private List<ObjMaterial> m_mtl;

        #endregion

        #region Costruttori

        internal ObjMtlReader()
            : this(null)
        {

        }

        /// <summary>
        /// Read needs a non-null reader. The parameterless constructor leaves it null. The stream
        /// is read from its current position and is not closed here.
        /// </summary>
        internal ObjMtlReader(System.IO.StreamReader sr)
        {
            this.m_sr = sr;
            this.m_cl = String.Empty;
            this.m_cd = null;
            this.m_mtl = null;
        }

        #endregion

        #region Metodi pubblici

        /// <summary>
        /// Every call starts a new list, so materials from an earlier call are not kept. A stream
        /// with no newmtl line gives an empty array.
        /// </summary>
        internal ObjMaterial[] Read()
        {
            /*
             * Resetto le variabili locali
             */
            this.m_cl = String.Empty;
            this.m_cd = null;
            // The reader must have a stream by this point.
            this.m_mtl = new List<ObjMaterial>();
            /*
             * Cicla fin quando ci sono righe
             */
            while (!this.m_sr.EndOfStream)
            {
                /*
                 * Leggi la riga corrente
                 */
                this.m_cl = this.m_sr.ReadLine();
                /*
                 * Se affetta da null, salta
                 */
                if (String.IsNullOrWhiteSpace(this.m_cl))
                {
                    continue;
                }
                /*
                 * Rimuovi gli spazi prefissi e postfissi
                 */
                this.m_cl = this.m_cl.Trim();
                /*
                 * Se l'elemento corrente è un commento, skippa
                 */
                if (this.m_cl.StartsWith("#"))
                {
                    continue;
                }
                /*
                 * Suddivido la riga corrente in singole stringhe, dove ogni stringa è separata da uno spazio
                 */
                this.m_cd = this.m_cl.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                /*
                 * A scopo di sicurezza, controllo l'array m_cd e la sua lunghezza
                 */
                if (ReferenceEquals(this.m_cd, null))
                {
                    // Only the space character separates tokens, so a tab stays inside a token.
                    continue;
                }
                // A keyword with no argument is skipped before the switch.
                if (this.m_cd.Length < 2)
                {
                    continue;
                }
                // The result is not used, so unknown keywords and malformed statements are skipped
                // without error.
                this.ProcessCurrentLine();
            }
            /*
             * Restituisci i materiali
             */
            return this.m_mtl.ToArray();
        }

        #endregion

        #region Metodi riservati

        /// <summary>
        /// Returns false when the line was not applied: an unknown keyword, no material declared
        /// yet, or the wrong number of tokens. Number parse errors are not caught here and pass up
        /// through Read.
        /// </summary>
        private bool ProcessCurrentLine()
        {
            switch (this.m_cd[0])
            {
                /*
                 * Ho trovato il tipo newmtl ( come new material ), che mi autorizza a creare un nuovo materiale nella m_mtl.
                 */
                case "newmtl":
                    {
                        /*
                         * Assicurati che la lunghezza di m_cd sia pari a due, come previsto dalla grammatica obbligatoria
                         */
                        if (this.m_cd.Length != 2)
                        {
                            // A name containing spaces splits into more tokens, so no material is
                            // created. The statements that follow then go to the previous
                            // material.
                            return false;
                        }
                        /*
                         * Ho il permesso di creare un nuova istanza del tipo ObjMaterial in m_mtl
                         */
                        this.m_mtl.Add(new ObjMaterial());
                        /*
                         * Ora il materiale corrente mi permette di salvare il nome {m_cd[1]}
                         */
                        this.m_mtl[this.m_mtl.Count - 1].Name = this.m_cd[1];
                        {
                            break;
                        }
                    }
                case "Ka":
                    {
                        // Statements that come before the first newmtl have no material to apply
                        // to and are ignored.
                        if (this.m_mtl.Count <= 0)
                        {
                            return false;
                        }
                        /*
                         * Assicurati che la lunghezza di m_cd sia pari a due e quindi del tipo:
                         * Ka { Rosso [ 0.0; 1.0]}
                         * oppure del tipo
                         * Ka { Rosso [ 0.0; 1.0]} { Verde [ 0.0; 1.0]} { Blu [ 0.0; 1.0]} 
                         * Se il tipo non è specificato, restituisci false
                         */
                        if (this.m_cd.Length == 2)
                        {
                            // A single value is used for all three channels, e.g. "Ka 0.2" gives
                            // (0.2, 0.2, 0.2). Numbers are read with the dot as decimal separator,
                            // whatever the current culture.
                            this.m_mtl[this.m_mtl.Count - 1].Ka.R = float.Parse(this.m_cd[1], CultureInfo.InvariantCulture);
                            this.m_mtl[this.m_mtl.Count - 1].Ka.G = this.m_mtl[this.m_mtl.Count - 1].Ka.R;
                            this.m_mtl[this.m_mtl.Count - 1].Ka.B = this.m_mtl[this.m_mtl.Count - 1].Ka.R;
                            break;
                        }
                        if (this.m_cd.Length == 4)
                        {
                            this.m_mtl[this.m_mtl.Count - 1].Ka.R = float.Parse(this.m_cd[1], CultureInfo.InvariantCulture);
                            this.m_mtl[this.m_mtl.Count - 1].Ka.G = float.Parse(this.m_cd[2], CultureInfo.InvariantCulture);
                            this.m_mtl[this.m_mtl.Count - 1].Ka.B = float.Parse(this.m_cd[3], CultureInfo.InvariantCulture);
                            break;
                        }
                        // Two values, or more than three, leave the colour unchanged.
                        return false;
                    }
                case "Kd":
                    {
                        if (this.m_mtl.Count <= 0)
                        {
                            return false;
                        }
                        /*
                         * Assicurati che la lunghezza di m_cd sia pari a due e quindi del tipo:
                         * Kd { Rosso [ 0.0; 1.0]}
                         * oppure del tipo
                         * Kd { Rosso [ 0.0; 1.0]} { Verde [ 0.0; 1.0]} { Blu [ 0.0; 1.0]} 
                         * Se il tipo non è specificato, restituisci false
                         */
                        if (this.m_cd.Length == 2)
                        {
                            this.m_mtl[this.m_mtl.Count - 1].Kd.R = float.Parse(this.m_cd[1], CultureInfo.InvariantCulture);
                            this.m_mtl[this.m_mtl.Count - 1].Kd.G = this.m_mtl[this.m_mtl.Count - 1].Kd.R;
                            this.m_mtl[this.m_mtl.Count - 1].Kd.B = this.m_mtl[this.m_mtl.Count - 1].Kd.R;
                            break;
                        }
                        if (this.m_cd.Length == 4)
                        {
                            this.m_mtl[this.m_mtl.Count - 1].Kd.R = float.Parse(this.m_cd[1], CultureInfo.InvariantCulture);
                            this.m_mtl[this.m_mtl.Count - 1].Kd.G = float.Parse(this.m_cd[2], CultureInfo.InvariantCulture);
                            this.m_mtl[this.m_mtl.Count - 1].Kd.B = float.Parse(this.m_cd[3], CultureInfo.InvariantCulture);
                            break;
                        }
                        return false;
                    }
                case "Ks":
                    {
                        if (this.m_mtl.Count <= 0)
                        {
                            return false;
                        }
                        /*
                         * Assicurati che la lunghezza di m_cd sia pari a due e quindi del tipo:
                         * Ks { Rosso [ 0.0; 1.0]}
                         * oppure del tipo
                         * Ks { Rosso [ 0.0; 1.0]} { Verde [ 0.0; 1.0]} { Blu [ 0.0; 1.0]} 
                         * Se il tipo non è specificato, restituisci false
                         */
                        if (this.m_cd.Length == 2)
                        {
                            this.m_mtl[this.m_mtl.Count - 1].Ks.R = float.Parse(this.m_cd[1], CultureInfo.InvariantCulture);
                            this.m_mtl[this.m_mtl.Count - 1].Ks.G = this.m_mtl[this.m_mtl.Count - 1].Ks.R;
                            this.m_mtl[this.m_mtl.Count - 1].Ks.B = this.m_mtl[this.m_mtl.Count - 1].Ks.R;
                            break;
                        }

                        if (this.m_cd.Length == 4)
                        {
                            this.m_mtl[this.m_mtl.Count - 1].Ks.R = float.Parse(this.m_cd[1], CultureInfo.InvariantCulture);
                            this.m_mtl[this.m_mtl.Count - 1].Ks.G = float.Parse(this.m_cd[2], CultureInfo.InvariantCulture);
                            this.m_mtl[this.m_mtl.Count - 1].Ks.B = float.Parse(this.m_cd[3], CultureInfo.InvariantCulture);
                            break;
                        }
                        return false;
                    }
                case "illum":
                    {
                        if (this.m_mtl.Count <= 0)
                        {
                            return false;
                        }
                        /*
                         * Assicurati che la lunghezza di m_cd sia pari a due e quindi del tipo:
                         * illum {  }
                         * Se il tipo non è specificato, restituisci false
                         */
                        if (this.m_cd.Length == 2)
                        {
                            // ushort.Parse throws for negative values or values above 65535.
                            this.m_mtl[this.m_mtl.Count - 1].Illumination = ushort.Parse(this.m_cd[1]);
                            break;
                        }
                        return false;
                    }
                case "d":
                    {
                        if (this.m_mtl.Count <= 0)
                        {
                            return false;
                        }
                        /*
                         * Assicurati che la lunghezza di m_cd sia pari a due e quindi del tipo:
                         * d {  }
                         * Se il tipo non è specificato, restituisci false
                         */
                        if (this.m_cd.Length == 2)
                        {
                            // A later d statement for the same material overwrites the earlier
                            // one.
                            this.m_mtl[this.m_mtl.Count - 1].D = float.Parse(this.m_cd[1], CultureInfo.InvariantCulture);
                            break;
                        }
                        return false;
                    }
                case "Ns":
                    {
                        if (this.m_mtl.Count <= 0)
                        {
                            return false;
                        }
                        /*
                         * Assicurati che la lunghezza di m_cd sia pari a due e quindi del tipo:
                         * Ns {  }
                         * Se il tipo non è specificato, restituisci false
                         */
                        if (this.m_cd.Length == 2)
                        {
                            this.m_mtl[this.m_mtl.Count - 1].Ns = float.Parse(this.m_cd[1], CultureInfo.InvariantCulture);
                            break;
                        }
                        return false;
                    }
                case "Ni":
                    {
                        if (this.m_mtl.Count <= 0)
                        {
                            return false;
                        }
                        /*
                         * Assicurati che la lunghezza di m_cd sia pari a due e quindi del tipo:
                         * Ni {  }
                         * Se il tipo non è specificato, restituisci false
                         */
                        if (this.m_cd.Length == 2)
                        {
                            this.m_mtl[this.m_mtl.Count - 1].Ni = float.Parse(this.m_cd[1], CultureInfo.InvariantCulture);
                            break;
                        }
                        return false;
                    }
                case "map_Ka":
                    {
                        if (this.m_mtl.Count <= 0)
                        {
                            return false;
                        }
                        /*
                         * Assicurati che la lunghezza di m_cd sia almeno pari a due
                         */
                        if (this.m_cd.Length < 2)
                        {
                            return false;
                        }
                        // The filename is always the last token, so a filename containing spaces
                        // keeps only its last part. For "map_Kd tex.png" no option tokens are left
                        // to decode.
                        this.m_mtl[this.m_mtl.Count - 1].MapKa.Filename = this.m_cd[this.m_cd.Length - 1];
                        this.DecodeTextureMapStatements(this.m_mtl[this.m_mtl.Count - 1].MapKa);
                        break;
                    }
                case "map_Kd":
                    {
                        if (this.m_mtl.Count <= 0)
                        {
                            return false;
                        }
                        /*
                         * Assicurati che la lunghezza di m_cd sia almeno pari a due
                         */
                        if (this.m_cd.Length < 2)
                        {
                            return false;
                        }
                        this.m_mtl[this.m_mtl.Count - 1].MapKd.Filename = this.m_cd[this.m_cd.Length - 1];
                        this.DecodeTextureMapStatements(this.m_mtl[this.m_mtl.Count - 1].MapKd);
                        break;
                    }
                case "map_Ks":
                    {
                        if (this.m_mtl.Count <= 0)
                        {
                            return false;
                        }
                        /*
                         * Assicurati che la lunghezza di m_cd sia almeno pari a due
                         */
                        if (this.m_cd.Length < 2)
                        {
                            return false;
                        }
                        this.m_mtl[this.m_mtl.Count - 1].MapKs.Filename = this.m_cd[this.m_cd.Length - 1];
                        this.DecodeTextureMapStatements(this.m_mtl[this.m_mtl.Count - 1].MapKs);
                        break;
                    }
                case "map_Ns":
                    {
                        if (this.m_mtl.Count <= 0)
                        {
                            return false;
                        }
                        /*
                         * Assicurati che la lunghezza di m_cd sia almeno pari a due
                         */
                        if (this.m_cd.Length < 2)
                        {
                            return false;
                        }
                        this.m_mtl[this.m_mtl.Count - 1].MapNs.Filename = this.m_cd[this.m_cd.Length - 1];
                        this.DecodeTextureMapStatements(this.m_mtl[this.m_mtl.Count - 1].MapNs);
                        break;
                    }
                case "map_d":
                    {
                        if (this.m_mtl.Count <= 0)
                        {
                            return false;
                        }
                        /*
                         * Assicurati che la lunghezza di m_cd sia almeno pari a due
                         */
                        if (this.m_cd.Length < 2)
                        {
                            return false;
                        }
                        this.m_mtl[this.m_mtl.Count - 1].MapD.Filename = this.m_cd[this.m_cd.Length - 1];
                        this.DecodeTextureMapStatements(this.m_mtl[this.m_mtl.Count - 1].MapD);
                        break;
                    }
                default:
                    {
                        return false;
                    }
            }
            return true;
        }

        private void DecodeTextureMapStatements(ObjMaterialTexture mt)
        {
            // The upper bound excludes the last token, so the filename is never taken as an option
            // or an option value.
            for (int i = 1; i < this.m_cd.Length - 1; i++)
            {
                switch (this.m_cd[i])
                {
                    case "-blendu":
                        {
                            /*
                                 * Verifica che il modificatore esista
                                 */
                            if (i + 1 >= (this.m_cd.Length - 1))
                            {
                                break;
                            }
                            /*
                                 * Se ON si attiva la funzione di blending
                                 */
                            if (String.Compare(this.m_cd[i + 1], "on", true) == 0)
                            {
                                /*
                                     * Attiva l'utilizzo delle funzioni di blend
                                     */
                                mt.BlendU = true;
                                /*
                                     * Dovendo processare un token extra, incremento
                                     */
                                i++;
                            }
                            /*
                                 * Se OFF si disattiva la funzione di blending
                                 */
                            else if (String.Compare(this.m_cd[i + 1], "off", true) == 0)
                            {
                                /*
                                     * Disattiva l'utilizzo delle funzioni di blend
                                     */
                                mt.BlendU = false;
                                /*
                                     * Dovendo processare un token extra, incremento
                                     */
                                i++;
                            }
                            // A value that is neither "on" nor "off" is not consumed. The next
                            // pass of the loop reads it as an option.
                            break;
                        }
                    case "-blendv":
                        {
                            /*
                                 * Verifica che il modificatore esista
                                 */
                            if (i + 1 >= (this.m_cd.Length - 1))
                            {
                                break;
                            }
                            /*
                                 * Se ON si attiva la funzione di blending
                                 */
                            if (String.Compare(this.m_cd[i + 1], "on", true) == 0)
                            {
                                /*
                                     * Attiva l'utilizzo delle funzioni di blend
                                     */
                                mt.BlendV = true;
                                /*
                                     * Dovendo processare un token extra, incremento
                                     */
                                i++;
                            }
                            /*
                                 * Se OFF si disattiva la funzione di blending
                                 */
                            else if (String.Compare(this.m_cd[i + 1], "off", true) == 0)
                            {
                                /*
                                     * Disattiva l'utilizzo delle funzioni di blend
                                     */
                                mt.BlendV = false;
                                /*
                                     * Dovendo processare un token extra, incremento
                                     */
                                i++;
                            }
                            break;
                        }
                    case "-clamp":
                        {
                            /*
                                 * Verifica che il modificatore esista
                                 */
                            if (i + 1 >= (this.m_cd.Length - 1))
                            {
                                break;
                            }
                            /*
                                 * Se ON si attiva il clamp
                                 */
                            if (String.Compare(this.m_cd[i + 1], "on", true) == 0)
                            {
                                /*
                                     * Attiva il clamp
                                     */
                                mt.Clamp = true;
                                /*
                                     * Dovendo processare un token extra, incremento
                                     */
                                i++;
                            }
                            /*
                                 * Se OFF si disattiva il clamp
                                 */
                            else if (String.Compare(this.m_cd[i + 1], "off", true) == 0)
                            {
                                /*
                                     * Disattiva il clamp
                                     */
                                mt.Clamp = false;
                                /*
                                     * Dovendo processare un token extra, incremento
                                     */
                                i++;
                            }
                            break;
                        }
                    case "-o":
                        {
                            // All three components are cleared first, so any component not given
                            // becomes 0. For "-s 2 -clamp on tex.png", Scale is (2, 0, 0).
                            mt.Offset.U = 0f;
                            mt.Offset.V = 0f;
                            mt.Offset.W = 0f;
                            /*
                                 * Verifica che il modificatore esista e che non cominci con il carattere
                                 * di dichiarazione di un nuovo modificatore
                                 */
                            if (i + 1 < (this.m_cd.Length - 1) && !this.m_cd[i + 1].StartsWith("-"))
                            {
                                // A value starting with "-", including a negative number, is taken
                                // as the next option, so its component stays 0.
                                mt.Offset.U = float.Parse(this.m_cd[i + 1], CultureInfo.InvariantCulture);
                                i++;
                            }
                            if (i + 1 < (this.m_cd.Length - 1) && !this.m_cd[i + 1].StartsWith("-"))
                            {
                                mt.Offset.V = float.Parse(this.m_cd[i + 1], CultureInfo.InvariantCulture);
                                i++;
                            }
                            if (i + 1 < (this.m_cd.Length - 1) && !this.m_cd[i + 1].StartsWith("-"))
                            {
                                mt.Offset.W = float.Parse(this.m_cd[i + 1], CultureInfo.InvariantCulture);
                                i++;
                            }
                            break;
                        }
                    case "-s":
                        {
                            // Same rules as -o: cleared to 0, then up to three values read.
                            mt.Scale.U = 0f;
                            mt.Scale.V = 0f;
                            mt.Scale.W = 0f;
                            /*
                                 * Verifica che il modificatore esista e che non cominci con il carattere
                                 * di dichiarazione di un nuovo modificatore
                                 */
                            if (i + 1 < (this.m_cd.Length - 1) && !this.m_cd[i + 1].StartsWith("-"))
                            {
                                mt.Scale.U = float.Parse(this.m_cd[i + 1], CultureInfo.InvariantCulture);
                                i++;
                            }
                            if (i + 1 < (this.m_cd.Length - 1) && !this.m_cd[i + 1].StartsWith("-"))
                            {
                                mt.Scale.V = float.Parse(this.m_cd[i + 1], CultureInfo.InvariantCulture);
                                i++;
                            }
                            if (i + 1 < (this.m_cd.Length - 1) && !this.m_cd[i + 1].StartsWith("-"))
                            {
                                mt.Scale.W = float.Parse(this.m_cd[i + 1], CultureInfo.InvariantCulture);
                                i++;
                            }
                            break;
                        }
                    case "-t":
                        {
                            // Same rules as -o: cleared to 0, then up to three values read.
                            mt.Turbulence.U = 0f;
                            mt.Turbulence.V = 0f;
                            mt.Turbulence.W = 0f;
                            /*
                                 * Verifica che il modificatore esista e che non cominci con il carattere
                                 * di dichiarazione di un nuovo modificatore
                                 */
                            if (i + 1 < (this.m_cd.Length - 1) && !this.m_cd[i + 1].StartsWith("-"))
                            {
                                mt.Turbulence.U = float.Parse(this.m_cd[i + 1], CultureInfo.InvariantCulture);
                                i++;
                            }
                            if (i + 1 < (this.m_cd.Length - 1) && !this.m_cd[i + 1].StartsWith("-"))
                            {
                                mt.Turbulence.V = float.Parse(this.m_cd[i + 1], CultureInfo.InvariantCulture);
                                i++;
                            }
                            if (i + 1 < (this.m_cd.Length - 1) && !this.m_cd[i + 1].StartsWith("-"))
                            {
                                mt.Turbulence.W = float.Parse(this.m_cd[i + 1], CultureInfo.InvariantCulture);
                                i++;
                            }
                            break;
                        }
                    // Unknown options and their arguments are skipped one token at a time.
                    default:
                        {
                            break;
                        }
                }
            }
        }

        #endregion
    }
}
