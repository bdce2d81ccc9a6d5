using System;
using System.Collections.Generic;
using System.Text;

namespace MideVan
{
    using Color = Microsoft.Xna.Framework.Color;

    /// <summary>
    /// Opzioni per il disegno di un modello.
    /// </summary>
    [Serializable]
    public sealed class Fs3DisegnoCad
    {
        private bool m_dis_nno;
        private bool m_dis_ncn;
        private bool m_dis_nel;
        private bool m_dis_nce;
        private bool m_dis_nde;
        private bool m_dis_nso;
        private bool m_dis_nre;
        private double m_dim_nod;
        private double m_dim_cco;
        private double m_dim_cdi;
        private double m_dim_cde;
        private double m_dim_pde;
        private double m_dim_dso;
        private bool m_dim_gso;
        private double m_dim_pso;
        private Color m_car_cof;
        private Color m_car_coc;
        private Color m_car_cod;
        private double m_car_tal;
        private Color m_car_tct;
        private Color m_car_tcs;
        private Color m_sol_lbe;
        private Color m_sol_sfe;
        private Color m_sol_conp;
        private Color m_sol_conn;
        private Color m_sol_covp;
        private Color m_sol_covn;
        private Color m_sol_comp;
        private Color m_sol_comn;
        private Color m_sol_cotp;
        private Color m_sol_cotn;
        private Color m_sol_def;
        private double m_sol_tal;
        private Color m_sol_tct;
        private Color m_sol_tcs;
        private double m_sol_pre;
        private UMis.OpzTestoNumero m_sol_opt;
        private Color m_rev_cof;
        private Color m_rev_coc;
        private double m_rev_tal;
        private Color m_rev_tct;
        private Color m_rev_tcs;
        private OpzNodo m_opp_nod;
        private List<OpzNodo> m_opc_nod;
        private OpzEleMolla m_opp_emo;
        private List<OpzEleMolla> m_opc_emo;
        private OpzEleAsta m_opp_eas;
        private List<OpzEleAsta> m_opc_eas;
        private OpzEleTrave m_opp_etr;
        private List<OpzEleTrave> m_opc_etr;
        private OpzEleTraveWinkler m_opp_etw;
        private List<OpzEleTraveWinkler> m_opc_etw;
        private SdcSestettoSol m_cal_smin;
        private SdcSestettoSol m_cal_smax;
        private double m_cal_cvn_nx;
        private double m_cal_cvp_nx;
        private double m_cal_cvn_ny;
        private double m_cal_cvp_ny;
        private double m_cal_cvn_nz;
        private double m_cal_cvp_nz;
        private double m_cal_cvn_mx;
        private double m_cal_cvp_mx;
        private double m_cal_cvn_my;
        private double m_cal_cvp_my;
        private double m_cal_cvn_mz;
        private double m_cal_cvp_mz;

        /// <summary>
        /// Il costruttore.
        /// </summary>
        public Fs3DisegnoCad()
            : base()
        {
            this.m_dis_nno = false;
            this.m_dis_ncn = false;
            this.m_dis_nel = false;
            this.m_dis_nce = false;
            this.m_dis_nde = false;
            this.m_dis_nso = false;
            this.m_dis_nre = false;
            this.m_dim_nod = 10.0;
            this.m_dim_cco = 20.0;
            this.m_dim_cdi = 20.0;
            // The default deformed-shape scale of 10000 makes small displacements visible, as
            // shown where it is applied.
            this.m_dim_cde = 10000.0;
            this.m_dim_pde = 5.0;
            this.m_dim_dso = 40.0;
            this.m_dim_gso = true;
            this.m_dim_pso = 5.0;
            this.m_car_cof = Color.Blue;
            this.m_car_coc = Color.Red;
            this.m_car_cod = Color.Orange;
            this.m_car_tal = 1.0;
            this.m_car_tct = Color.Black;
            // The text background is LemonChiffon scaled by 0.6, which is the same value used for
            // all text backgrounds here.
            this.m_car_tcs = Color.Multiply(Color.LemonChiffon, 0.6f);
            this.m_sol_lbe = Color.Black;
            this.m_sol_conp = Color.Purple;
            this.m_sol_conn = Color.Purple;
            this.m_sol_covp = Color.Blue;
            this.m_sol_covn = Color.Blue;
            this.m_sol_comp = Color.Red;
            this.m_sol_comn = Color.Red;
            this.m_sol_cotp = Color.Brown;
            this.m_sol_cotn = Color.Brown;
            this.m_sol_def = Color.Green;
            this.m_sol_sfe = Color.WhiteSmoke;
            this.m_sol_tal = 1.0;
            this.m_sol_tct = Color.Black;
            this.m_sol_tcs = Color.Multiply(Color.LemonChiffon, 0.6f);
            // Values with an absolute size at or below this threshold are treated as zero in every
            // diagram and every min/max range.
            this.m_sol_pre = 0.00000001;
            this.m_sol_opt = new UMis.OpzTestoNumero();
            // Diagram numbers are rounded to four significant figures.
            this.m_sol_opt.Arrotondamento = UMis.OpzTestoNumero.MetodoArrotondamento.Significative;
            this.m_sol_opt.CifreSignificative = 4;
            this.m_rev_cof = Color.Blue;
            this.m_rev_coc = Color.Red;
            this.m_rev_tal = 1.0;
            this.m_rev_tct = Color.Black;
            this.m_rev_tcs = Color.Multiply(Color.LemonChiffon, 0.6f);
            this.m_opp_nod = new OpzNodo();
            this.m_opc_nod = new List<OpzNodo>();
            this.m_opp_emo = new OpzEleMolla();
            this.m_opc_emo = new List<OpzEleMolla>();
            this.m_opp_eas = new OpzEleAsta();
            this.m_opc_eas = new List<OpzEleAsta>();
            this.m_opp_etr = new OpzEleTrave();
            this.m_opc_etr = new List<OpzEleTrave>();
            this.m_opp_etw = new OpzEleTraveWinkler();
            this.m_opc_etw = new List<OpzEleTraveWinkler>();
            this.m_cal_smin = new SdcSestettoSol();
            this.m_cal_smax = new SdcSestettoSol();
            this.m_cal_cvn_nx = 0.0;
            this.m_cal_cvp_nx = 0.0;
            this.m_cal_cvn_ny = 0.0;
            this.m_cal_cvp_ny = 0.0;
            this.m_cal_cvn_nz = 0.0;
            this.m_cal_cvp_nz = 0.0;
            this.m_cal_cvn_mx = 0.0;
            this.m_cal_cvp_mx = 0.0;
            this.m_cal_cvn_my = 0.0;
            this.m_cal_cvp_my = 0.0;
            this.m_cal_cvn_mz = 0.0;
            this.m_cal_cvp_mz = 0.0;
        }

        /// <summary>
        /// Decide se non disegnare i nodi.
        /// </summary>
        public bool NascondiNodi
        {
            get { return this.m_dis_nno; }
            set { this.m_dis_nno = value; }
        }

        /// <summary>
        /// Decide se non disegnare le azioni concentrate nei nodi.
        /// </summary>
        public bool NascondiAzioniNodali
        {
            get { return this.m_dis_ncn; }
            set { this.m_dis_ncn = value; }
        }

        /// <summary>
        /// Decide se non disegnare gli elementi.
        /// </summary>
        public bool NascondiElementi
        {
            get { return this.m_dis_nel; }
            set { this.m_dis_nel = value; }
        }

        /// <summary>
        /// Decide se non disegnare le azioni sugli elementi.
        /// </summary>
        public bool NascondiAzioniElementi
        {
            get { return this.m_dis_nce; }
            set { this.m_dis_nce = value; }
        }

        /// <summary>
        /// Decide se non disegnare la deformata.
        /// </summary>
        public bool NascondiDeformata
        {
            get { return this.m_dis_nde; }
            set { this.m_dis_nde = value; }
        }

        /// <summary>
        /// Decide se non disegnare i diagrammi delle sollecitazioni.
        /// </summary>
        public bool NascondiSollecitazioni
        {
            get { return this.m_dis_nso; }
            set { this.m_dis_nso = value; }
        }

        /// <summary>
        /// Decide se non disegnare le reazioni vincolari.
        /// </summary>
        public bool NascondiReazioniVincolari
        {
            get { return this.m_dis_nre; }
            set { this.m_dis_nre = value; }
        }

        /// <summary>
        /// Le dimensioni dei nodi.
        /// </summary>
        public double DimensioniNodi
        {
            get { return this.m_dim_nod; }
            set { this.m_dim_nod = value; }
        }

        /// <summary>
        /// Il massimo valore riferito alle azioni concentrate.
        /// </summary>
        public double DimensioniAzioniConcentrate
        {
            get { return this.m_dim_cco; }
            set { this.m_dim_cco = value; }
        }

        /// <summary>
        /// Il massimo valore riferito alle azioni distribuite.
        /// </summary>
        public double DimensioniAzioniDistribuite
        {
            get { return this.m_dim_cdi; }
            set { this.m_dim_cdi = value; }
        }

        /// <summary>
        /// Il coefficiente da moltiplicare alla deformata.
        /// </summary>
        public double CoefficienteDeformata
        {
            get { return this.m_dim_cde; }
            set { this.m_dim_cde = value; }
        }

        /// <summary>
        /// Il passo per la discretizzazine della deformata.
        /// </summary>
        public double PassoDeformata
        {
            get { return this.m_dim_pde; }
            set { this.m_dim_pde = value; }
        }

        /// <summary>
        /// La lunga dei diagrammi delle sollecitazioni.
        /// </summary>
        public double DimensioniDiagrammiSollecitazione
        {
            get { return this.m_dim_dso; }
            set { this.m_dim_dso = value; }
        }

        /// <summary>
        /// Decide se tenere in considerazione le sollecitazioni massime e minime per mantenere le proporzioni.
        /// </summary>
        public bool MantieniProporzioneSollecitazioni
        {
            get { return this.m_dim_gso; }
            set { this.m_dim_gso = value; }
        }

        /// <summary>
        /// Il passo per la discretizzazione dei diagrammi delle sollecitazioni.
        /// </summary>
        public double PassoDiagrammiSollecitazione
        {
            get { return this.m_dim_pso; }
            set { this.m_dim_pso = value; }
        }

        /// <summary>
        /// Il colore delle leaccie di forza.
        /// </summary>
        public Color AzioniColoreForze
        {
            get { return this.m_car_cof; }
            set { this.m_car_cof = value; }
        }

        /// <summary>
        /// Il colore delle leaccie di coppia.
        /// </summary>
        public Color AzioniColoreCoppie
        {
            get { return this.m_car_coc; }
            set { this.m_car_coc = value; }
        }

        /// <summary>
        /// Il colore delle azioni distribuite.
        /// </summary>
        public Color AzioniColoreDistribuiti
        {
            get { return this.m_car_cod; }
            set { this.m_car_cod = value; }
        }

        /// <summary>
        /// L'altezza del testo.
        /// </summary>
        public double AzioniTestoAltezza
        {
            get { return this.m_car_tal; }
            set { this.m_car_tal = value; }
        }

        /// <summary>
        /// Il colore del testo.
        /// </summary>
        public Color AzioniTestoColore
        {
            get { return this.m_car_tct; }
            set { this.m_car_tct = value; }
        }

        /// <summary>
        /// Il colore dello sfondo del testo.
        /// </summary>
        public Color AzioniTestoColoreSfondo
        {
            get { return this.m_car_tcs; }
            set { this.m_car_tcs = value; }
        }

        /// <summary>
        /// Il colore del tratto da evidenziare.
        /// </summary>
        public Color SollecitazioniColoreTratti
        {
            get { return this.m_sol_lbe; }
            set { this.m_sol_lbe = value; }
        }

        /// <summary>
        /// Il colore di riempimento dei diagrammi delle sollecitazioni.
        /// </summary>
        public Color SollecitazioniColoreSfondo
        {
            get { return this.m_sol_sfe; }
            set { this.m_sol_sfe = value; }
        }

        /// <summary>
        /// Il colore dello sforzo normale positivo.
        /// </summary>
        public Color SollecitazioniColoreNPos
        {
            get { return this.m_sol_conp; }
            set { this.m_sol_conp = value; }
        }

        /// <summary>
        /// Il colore dello sforzo normale negativo.
        /// </summary>
        public Color SollecitazioniColoreNNeg
        {
            get { return this.m_sol_conn; }
            set { this.m_sol_conn = value; }
        }

        /// <summary>
        /// Il colore del taglio positivo.
        /// </summary>
        public Color SollecitazioniColoreVPos
        {
            get { return this.m_sol_covp; }
            set { this.m_sol_covp = value; }
        }

        /// <summary>
        /// Il colore del taglio negativo.
        /// </summary>
        public Color SollecitazioniColoreVNeg
        {
            get { return this.m_sol_covn; }
            set { this.m_sol_covn = value; }
        }

        /// <summary>
        /// Il colore del momento positivo.
        /// </summary>
        public Color SollecitazioniColoreMPos
        {
            get { return this.m_sol_comp; }
            set { this.m_sol_comp = value; }
        }

        /// <summary>
        /// Il colore del momento negativo.
        /// </summary>
        public Color SollecitazioniColoreMNeg
        {
            get { return this.m_sol_comn; }
            set { this.m_sol_comn = value; }
        }

        /// <summary>
        /// Il colore del taglio positivo.
        /// </summary>
        public Color SollecitazioniColoreTPos
        {
            get { return this.m_sol_cotp; }
            set { this.m_sol_cotp = value; }
        }

        /// <summary>
        /// Il colore del taglio negativo.
        /// </summary>
        public Color SollecitazioniColoreTNeg
        {
            get { return this.m_sol_cotn; }
            set { this.m_sol_cotn = value; }
        }

        /// <summary>
        /// Il colore della deformata nei diagrammi.
        /// </summary>
        public Color SollecitazioniColoreDefo
        {
            get { return this.m_sol_def; }
            set { this.m_sol_def = value; }
        }

        /// <summary>
        /// L'altezza del testo.
        /// </summary>
        public double SollecitazioniTestoAltezza
        {
            get { return this.m_sol_tal; }
            set { this.m_sol_tal = value; }
        }

        /// <summary>
        /// Il colore del testo.
        /// </summary>
        public Color SollecitazioniTestoColore
        {
            get { return this.m_sol_tct; }
            set { this.m_sol_tct = value; }
        }

        /// <summary>
        /// Il colore dello sfondo del testo.
        /// </summary>
        public Color SollecitazioniTestoColoreSfondo
        {
            get { return this.m_sol_tcs; }
            set { this.m_sol_tcs = value; }
        }

        /// <summary>
        /// La precisione con cui approssimare un numero a zero.
        /// </summary>
        public double SollecitazioniPrecisione
        {
            get { return this.m_sol_pre; }
            set { this.m_sol_pre = value; }
        }

        /// <summary>
        /// Le opzioni con cui visualizzare i numeri per le sollecitazioni.
        /// </summary>
        public UMis.OpzTestoNumero SollecitazioniTestoOpzioni
        {
            get { return this.m_sol_opt; }
            set { this.m_sol_opt = value; }
        }

        /// <summary>
        /// Il colore delle leaccie di forza.
        /// </summary>
        public Color ReazioniColoreForze
        {
            get { return this.m_rev_cof; }
            set { this.m_rev_cof = value; }
        }

        /// <summary>
        /// Il colore delle leaccie di coppia.
        /// </summary>
        public Color ReazioniColoreCoppie
        {
            get { return this.m_rev_coc; }
            set { this.m_rev_coc = value; }
        }

        /// <summary>
        /// L'altezza del testo.
        /// </summary>
        public double ReazioniTestoAltezza
        {
            get { return this.m_rev_tal; }
            set { this.m_rev_tal = value; }
        }

        /// <summary>
        /// Il colore del testo.
        /// </summary>
        public Color ReazioniTestoColore
        {
            get { return this.m_rev_tct; }
            set { this.m_rev_tct = value; }
        }

        /// <summary>
        /// Il colore dello sfondo del testo.
        /// </summary>
        public Color ReazioniTestoColoreSfondo
        {
            get { return this.m_rev_tcs; }
            set { this.m_rev_tcs = value; }
        }

        /// <summary>
        /// Le opzioni per il nodo di base.
        /// </summary>
        public OpzNodo OpzioniNodoBase
        {
            get { return this.m_opp_nod; }
            set { this.m_opp_nod = value; }
        }

        /// <summary>
        /// Le opzioni specifiche per i nodi.
        /// </summary>
        public List<OpzNodo> OpzioniNodo
        {
            get { return this.m_opc_nod; }
            set { this.m_opc_nod = value; }
        }

        /// <summary>
        /// Le opzioni per il molla di base.
        /// </summary>
        public OpzEleMolla OpzioniEleMollaBase
        {
            get { return this.m_opp_emo; }
            set { this.m_opp_emo = value; }
        }

        /// <summary>
        /// Le opzioni specifiche per le molle.
        /// </summary>
        public List<OpzEleMolla> OpzioniEleMolla
        {
            get { return this.m_opc_emo; }
            set { this.m_opc_emo = value; }
        }

        /// <summary>
        /// Le opzioni per il asta di base.
        /// </summary>
        public OpzEleAsta OpzioniEleAstaBase
        {
            get { return this.m_opp_eas; }
            set { this.m_opp_eas = value; }
        }

        /// <summary>
        /// Le opzioni specifiche per le aste.
        /// </summary>
        public List<OpzEleAsta> OpzioniEleAsta
        {
            get { return this.m_opc_eas; }
            set { this.m_opc_eas = value; }
        }

        /// <summary>
        /// Le opzioni per il trave di base.
        /// </summary>
        public OpzEleTrave OpzioniEleTraveBase
        {
            get { return this.m_opp_etr; }
            set { this.m_opp_etr = value; }
        }

        /// <summary>
        /// Le opzioni specifiche per le travi.
        /// </summary>
        public List<OpzEleTrave> OpzioniEleTrave
        {
            get { return this.m_opc_etr; }
            set { this.m_opc_etr = value; }
        }

        /// <summary>
        /// Le opzioni per il trave winkler di base.
        /// </summary>
        public OpzEleTraveWinkler OpzioniEleTraveWinklerBase
        {
            get { return this.m_opp_etw; }
            set { this.m_opp_etw = value; }
        }

        /// <summary>
        /// Le opzioni specifiche per le travi winkler.
        /// </summary>
        public List<OpzEleTraveWinkler> OpzioniEleTraveWinkler
        {
            get { return this.m_opc_etw; }
            set { this.m_opc_etw = value; }
        }

        /// <summary>
        /// Crea gli elementi grafici del modello.
        /// </summary>
        /// <param name="m">Il modello.</param>
        /// <returns>Gli elementi grafici.</returns>
        public XnaElemento[] Disegna(Fs3Modello m)
        {
            List<XnaElemento> dis = new List<XnaElemento>();

            // The draw order sets the order of the returned list: nodes, elements, element loads,
            // node loads, deformed shape, then diagrams.
            if (!this.m_dis_nno) {
                for (int i = 0; i < m.NumeroNodi; i++) {
                    this.Disegna(m.get_Nodo(i), dis);
                }
            }

            // Springs are drawn here but have no deformed shape and no diagram pass.
            if (!this.m_dis_nel) {
                for (int i = 0; i < m.NumeroEleMolla; i++) {
                    this.Disegna(m.get_EleMolla(i), dis);
                }

                for (int i = 0; i < m.NumeroEleAsta; i++) {
                    this.Disegna(m.get_EleAsta(i), dis);
                }

                for (int i = 0; i < m.NumeroEleTrave; i++) {
                    this.Disegna(m.get_EleTrave(i), dis);
                }

                for (int i = 0; i < m.NumeroEleTraveWinkler; i++) {
                    this.Disegna(m.get_EleTraveWinkler(i), dis);
                }
            }

            // Distributed loads are handled only for beams and elastic-foundation beams. Bars and
            // springs have no such pass.
            if (!this.m_dis_nce) {
                for (int i = 0; i < m.NumeroEleTrave; i++) {
                    this.DisegnaAzioni(m.get_EleTrave(i), dis);
                }

                for (int i = 0; i < m.NumeroEleTraveWinkler; i++) {
                    this.DisegnaAzioni(m.get_EleTraveWinkler(i), dis);
                }
            }

            if (!this.m_dis_ncn) {
                for (int i = 0; i < m.NumeroNodi; i++) {
                    this.DisegnaAzioni(m.get_Nodo(i), dis);
                }
            }

            // The deformed shape covers nodes, bars and both kinds of beam, but not springs.
            if (!this.m_dis_nde) {
                for (int i = 0; i < m.NumeroNodi; i++) {
                    this.DisegnaDeformata(m.get_Nodo(i), dis);
                }

                for (int i = 0; i < m.NumeroEleAsta; i++) {
                    this.DisegnaDeformata(m.get_EleAsta(i), dis);
                }

                for (int i = 0; i < m.NumeroEleTrave; i++) {
                    this.DisegnaDeformata(m.get_EleTrave(i), dis);
                }

                for (int i = 0; i < m.NumeroEleTraveWinkler; i++) {
                    this.DisegnaDeformata(m.get_EleTraveWinkler(i), dis);
                }
            }

            if (!this.m_dis_nso) {
                // The global minimum and maximum are recomputed on every draw, only when
                // MantieniProporzioneSollecitazioni is set, and before any diagram is built.
                // Passing true leaves out the diagrams that are hidden.
                if (this.m_dim_gso) this.CalcolaSollecitazioniMinMax(m, true);

                for (int i = 0; i < m.NumeroEleAsta; i++) {
                    this.DisegnaSollecitazioni(m.get_EleAsta(i), dis);
                }

                for (int i = 0; i < m.NumeroEleTrave; i++) {
                    this.DisegnaSollecitazioni(m.get_EleTrave(i), dis);
                }

                for (int i = 0; i < m.NumeroEleTraveWinkler; i++) {
                    this.DisegnaSollecitazioni(m.get_EleTraveWinkler(i), dis);
                }
            }

            return dis.ToArray();
        }

        /// <summary>
        /// Restituisce le opzioni per disegnare un nodo.
        /// </summary>
        /// <param name="n">Il nodo.</param>
        /// <param name="opz">Le opzioni da applicare.</param>
        /// <param name="ind">L'indice dell'opzione.</param>
        private void Opzioni(Fs3Nodo n, out OpzNodo opz, out int ind)
        {
            // The first override in list order whose Condizione is not null and is met wins. Later
            // overrides are never looked at, so the list order sets the priority. An override with
            // a null Condizione never applies.
            for (int i = 0; i < this.m_opc_nod.Count; i++) {
                if (this.m_opc_nod[i].Condizione != null && this.m_opc_nod[i].Condizione.Verifica(n)) {
                    ind = i;
                    opz = this.m_opc_nod[i];
                    return;
                }
            }

            // When no override matches, the shared base options are used and the index is -1.
            ind = -1;
            opz = this.m_opp_nod;
        }

        /// <summary>
        /// Restituisce le opzioni per disegnare un elemento molla.
        /// </summary>
        /// <param name="e">L'elemento.</param>
        /// <param name="opz">Le opzioni da applicare.</param>
        /// <param name="ind">L'indice dell'opzione.</param>
        private void Opzioni(Fs3EleMolla e, out OpzEleMolla opz, out int ind)
        {
            // This follows the same first-match rule as the node overload. If nothing matches, the
            // base spring options are used with index -1.
            for (int i = 0; i < this.m_opc_emo.Count; i++) {
                if (this.m_opc_emo[i].Condizione != null && this.m_opc_emo[i].Condizione.Verifica(e)) {
                    ind = i;
                    opz = this.m_opc_emo[i];
                    return;
                }
            }

            ind = -1;
            opz = this.m_opp_emo;
        }

        /// <summary>
        /// Restituisce le opzioni per disegnare un elemento asta.
        /// </summary>
        /// <param name="e">L'elemento.</param>
        /// <param name="opz">Le opzioni da applicare.</param>
        /// <param name="ind">L'indice dell'opzione.</param>
        private void Opzioni(Fs3EleAsta e, out OpzEleAsta opz, out int ind)
        {
            // This follows the same first-match rule. If nothing matches, the base bar options are
            // used with index -1.
            for (int i = 0; i < this.m_opc_eas.Count; i++) {
                if (this.m_opc_eas[i].Condizione != null && this.m_opc_eas[i].Condizione.Verifica(e)) {
                    ind = i;
                    opz = this.m_opc_eas[i];
                    return;
                }
            }

            ind = -1;
            opz = this.m_opp_eas;
        }

        /// <summary>
        /// Restituisce le opzioni per disegnare un elemento trave.
        /// </summary>
        /// <param name="e">L'elemento.</param>
        /// <param name="opz">Le opzioni da applicare.</param>
        /// <param name="ind">L'indice dell'opzione.</param>
        private void Opzioni(Fs3EleTrave e, out OpzEleTrave opz, out int ind)
        {
            // This follows the same first-match rule. If nothing matches, the base beam options
            // are used with index -1.
            for (int i = 0; i < this.m_opc_etr.Count; i++) {
                if (this.m_opc_etr[i].Condizione != null && this.m_opc_etr[i].Condizione.Verifica(e)) {
                    ind = i;
                    opz = this.m_opc_etr[i];
                    return;
                }
            }

            ind = -1;
            opz = this.m_opp_etr;
        }

        /// <summary>
        /// Restituisce le opzioni per disegnare un elemento trave winkler.
        /// </summary>
        /// <param name="e">L'elemento.</param>
        /// <param name="opz">Le opzioni da applicare.</param>
        /// <param name="ind">L'indice dell'opzione.</param>
        private void Opzioni(Fs3EleTraveWinkler e, out OpzEleTraveWinkler opz, out int ind)
        {
            // This follows the same first-match rule. If nothing matches, the base
            // elastic-foundation beam options are used with index -1.
            for (int i = 0; i < this.m_opc_etw.Count; i++) {
                if (this.m_opc_etw[i].Condizione != null && this.m_opc_etw[i].Condizione.Verifica(e)) {
                    ind = i;
                    opz = this.m_opc_etw[i];
                    return;
                }
            }

            ind = -1;
            opz = this.m_opp_etw;
        }

        /// <summary>
        /// Disegna il nodo.
        /// </summary>
        /// <param name="n">Il nodo.</param>
        /// <param name="dis">Gli elementi da disegnare.</param>
        private void Disegna(Fs3Nodo n, List<XnaElemento> dis)
        {
            OpzNodo opz = this.m_opp_nod;
            int ind = -1;
            this.Opzioni(n, out opz, out ind);

            // The node sphere uses the override's colour for both colour arguments. The arguments
            // 4 and 8 are passed unchanged wherever a sphere is drawn in this file.
            dis.Add(new XnaEleIVBSferaColori(n.Coordinate, this.m_dim_nod, opz.TrattoColore, opz.TrattoColore, 4, 8, opz.EvidenziaBordi, opz.AttivaTrasparenza));

            if (!opz.NascondiInformazioni) {
                StringBuilder b = new StringBuilder();
                b.AppendLine("Nodo");
                b.AppendFormat("Id: {0}{1}", n.Id, Environment.NewLine);

                // The name line is added only for a non-empty name. A null Nome would throw here.
                if (n.Nome.Length > 0) {
                    b.AppendFormat("Nome: {0}{1}", n.Nome, Environment.NewLine);
                }

                // Coordinates are formatted with N2, so they use two decimals and the thread
                // culture's separators.
                b.AppendFormat("x: {0:N2}|y: {1:N2}|z: {2:N2}", n.Coordinate.x, n.Coordinate.y, n.Coordinate.z);
                dis.Add(new XnaEleTesto2D(n.Coordinate, b.ToString(), G2d.Allineamento.SopraDestra, Convert.ToSingle(opz.TestoAltezza), opz.TestoColore, opz.TestoColoreSfondo));
            }
        }

        /// <summary>
        /// Disegna l'elemento.
        /// </summary>
        /// <param name="e">L'elemento.</param>
        /// <param name="dis">Gli elementi da disegnare.</param>
        private void Disegna(Fs3EleMolla e, List<XnaElemento> dis)
        {
            // A spring needs only its first node, so only that node is tested for null.
            if (e.get_Nodo(0) == null) {
                return;
            }

            OpzEleMolla opz = this.m_opp_emo;
            int ind = -1;
            this.Opzioni(e, out opz, out ind);

            // The spring size follows the node size. With DimensioniNodi = 10: d = 15, the spring
            // length r = 7.5, and the end sphere radius s = 3.75.
            double d = 1.5 * this.m_dim_nod;
            double r = 0.5 * d;
            double s = 0.5 * r;

            // There are eight vertices running straight down along -z from the node. Vertices 2 to
            // 5 zig-zag ±0.15·r in x, which is ±1.125 for r = 7.5. Vertex 7 sits at depth r and
            // carries the end sphere and the label.
            G3dPolilinea pol = new G3dPolilinea(8);
            pol.set_Vertice(0, e.get_Nodo(0).Coordinate);
            pol.set_Vertice(1, new G3dPunto(pol.get_Vertice(0).x, pol.get_Vertice(0).y, pol.get_Vertice(0).z - r * 0.2));
            pol.set_Vertice(2, new G3dPunto(pol.get_Vertice(0).x + r * 0.15, pol.get_Vertice(0).y, pol.get_Vertice(0).z - r * 0.32));
            pol.set_Vertice(3, new G3dPunto(pol.get_Vertice(0).x - r * 0.15, pol.get_Vertice(0).y, pol.get_Vertice(0).z - r * 0.44));
            pol.set_Vertice(4, new G3dPunto(pol.get_Vertice(0).x + r * 0.15, pol.get_Vertice(0).y, pol.get_Vertice(0).z - r * 0.56));
            pol.set_Vertice(5, new G3dPunto(pol.get_Vertice(0).x - r * 0.15, pol.get_Vertice(0).y, pol.get_Vertice(0).z - r * 0.68));
            pol.set_Vertice(6, new G3dPunto(pol.get_Vertice(0).x, pol.get_Vertice(0).y, pol.get_Vertice(0).z - r * 0.8));
            pol.set_Vertice(7, new G3dPunto(pol.get_Vertice(0).x, pol.get_Vertice(0).y, pol.get_Vertice(0).z - r));

            dis.Add(new XnaEleIVBSferaColori(pol.get_Vertice(7), s, opz.TrattoColoreBase, opz.TrattoColoreBase, 4, 8, opz.EvidenziaBordi, opz.AttivaTrasparenza));
            dis.Add(new XnaElePolilineaColore(pol, opz.TrattoColoreBase));

            if (!opz.NascondiInformazioni) {
                StringBuilder b = new StringBuilder();
                b.AppendLine("Molla");
                b.AppendFormat("Id: {0}{1}", e.Id, Environment.NewLine);

                if (e.Nome.Length > 0) {
                    b.AppendFormat("Nome: {0}{1}", e.Nome, Environment.NewLine);
                }

                b.AppendFormat("Ktx: {0:N2}|Kty: {1:N2}|Ktz: {2:N2}{3}", e.RigidezzaKtX, e.RigidezzaKtY, e.RigidezzaKtZ, Environment.NewLine);
                b.AppendFormat("Krx: {0:N2}|Kry: {1:N2}|Krz: {2:N2}", e.RigidezzaKrX, e.RigidezzaKrY, e.RigidezzaKrZ);

                dis.Add(new XnaEleTesto2D(pol.get_Vertice(7), b.ToString(), G2d.Allineamento.SottoDestra, Convert.ToSingle(opz.TestoAltezzaBase), opz.TestoColoreBase, opz.TestoColoreSfondoBase));
            }
        }

        /// <summary>
        /// Disegna l'elemento.
        /// </summary>
        /// <param name="e">L'elemento.</param>
        /// <param name="dis">Gli elementi da disegnare.</param>
        private void Disegna(Fs3EleAsta e, List<XnaElemento> dis)
        {
            if (e.get_Nodo(0) == null || e.get_Nodo(1) == null) {
                return;
            }

            OpzEleAsta opz = this.m_opp_eas;
            int ind = -1;
            this.Opzioni(e, out opz, out ind);

            // The element is drawn as a straight line between its two end nodes, and the label
            // sits at the midpoint, parameter 0.5.
            G3dPolilinea pol = new G3dPolilinea(2);
            pol.set_Vertice(0, e.get_Nodo(0).Coordinate);
            pol.set_Vertice(1, e.get_Nodo(1).Coordinate);

            dis.Add(new XnaElePolilineaColore(pol, opz.TrattoColoreBase));

            if (!opz.NascondiInformazioni) {
                StringBuilder b = new StringBuilder();
                b.AppendLine("Asta");
                b.AppendFormat("Id: {0}{1}", e.Id, Environment.NewLine);

                if (e.Nome.Length > 0) {
                    b.AppendFormat("Nome: {0}{1}", e.Nome, Environment.NewLine);
                }

                b.AppendFormat("A: {0:N2}|L: {1:N2}|E: {2:N2}", e.Area, e.Lunghezza(), e.ModEl);

                G3dPunto pm = G3d.PuntoMedio(pol.get_Vertice(0), pol.get_Vertice(1), 0.5);
                dis.Add(new XnaEleTesto2D(pm, b.ToString(), G2d.Allineamento.SottoCentro, Convert.ToSingle(opz.TestoAltezzaBase), opz.TestoColoreBase, opz.TestoColoreSfondoBase));
            }
        }

        /// <summary>
        /// Disegna l'elemento.
        /// </summary>
        /// <param name="e">L'elemento.</param>
        /// <param name="dis">Gli elementi da disegnare.</param>
        private void Disegna(Fs3EleTrave e, List<XnaElemento> dis)
        {
            if (e.get_Nodo(0) == null || e.get_Nodo(1) == null) {
                return;
            }

            OpzEleTrave opz = this.m_opp_etr;
            int ind = -1;
            this.Opzioni(e, out opz, out ind);

            G3dPolilinea pol = new G3dPolilinea(2);
            pol.set_Vertice(0, e.get_Nodo(0).Coordinate);
            pol.set_Vertice(1, e.get_Nodo(1).Coordinate);

            dis.Add(new XnaElePolilineaColore(pol, opz.TrattoColoreBase));

            if (!opz.NascondiInformazioni) {
                StringBuilder b = new StringBuilder();
                b.AppendLine("Trave");
                b.AppendFormat("Id: {0}{1}", e.Id, Environment.NewLine);

                if (e.Nome.Length > 0) {
                    b.AppendFormat("Nome: {0}{1}", e.Nome, Environment.NewLine);
                }

                b.AppendFormat("A: {0:N2}|L: {1:N2}|E: {2:N2}|G: {3:N2}{4}", e.Area, e.Lunghezza(), e.ModEl, e.ModG, Environment.NewLine);
                b.AppendFormat("Jz: {0:N2}|Jy: {1:N2}|Jx: {2:N2}", e.MomJz, e.MomJy, e.MomJx);

                G3dPunto pm = G3d.PuntoMedio(pol.get_Vertice(0), pol.get_Vertice(1), 0.5);
                dis.Add(new XnaEleTesto2D(pm, b.ToString(), G2d.Allineamento.SottoCentro, Convert.ToSingle(opz.TestoAltezzaBase), opz.TestoColoreBase, opz.TestoColoreSfondoBase));
            }
        }

        /// <summary>
        /// Disegna l'elemento.
        /// </summary>
        /// <param name="e">L'elemento.</param>
        /// <param name="dis">Gli elementi da disegnare.</param>
        private void Disegna(Fs3EleTraveWinkler e, List<XnaElemento> dis)
        {
            if (e.get_Nodo(0) == null || e.get_Nodo(1) == null) {
                return;
            }

            OpzEleTraveWinkler opz = this.m_opp_etw;
            int ind = -1;
            this.Opzioni(e, out opz, out ind);

            G3dPolilinea pol = new G3dPolilinea(2);
            pol.set_Vertice(0, e.get_Nodo(0).Coordinate);
            pol.set_Vertice(1, e.get_Nodo(1).Coordinate);

            dis.Add(new XnaElePolilineaColore(pol, opz.TrattoColoreBase));

            if (!opz.NascondiInformazioni) {
                StringBuilder b = new StringBuilder();
                // Elastic-foundation beams are labelled "Trave" like ordinary beams. The extra kx,
                // ky and kz line is the only difference in the label.
                b.AppendLine("Trave");
                b.AppendFormat("Id: {0}{1}", e.Id, Environment.NewLine);

                if (e.Nome.Length > 0) {
                    b.AppendFormat("Nome: {0}{1}", e.Nome, Environment.NewLine);
                }

                b.AppendFormat("A: {0:N2}|L: {1:N2}|E: {2:N2}|G: {3:N2}{4}", e.Area, e.Lunghezza(), e.ModEl, e.ModG, Environment.NewLine);
                b.AppendFormat("Jz: {0:N2}|Jy: {1:N2}|Jx: {2:N2}{3}", e.MomJz, e.MomJy, e.MomJx, Environment.NewLine);
                b.AppendFormat("kx: {0:N2}|ky: {1:N2}|kz: {2:N2}", e.ModKx, e.ModKy, e.ModKz);

                G3dPunto pm = G3d.PuntoMedio(pol.get_Vertice(0), pol.get_Vertice(1), 0.5);
                dis.Add(new XnaEleTesto2D(pm, b.ToString(), G2d.Allineamento.SottoCentro, Convert.ToSingle(opz.TestoAltezzaBase), opz.TestoColoreBase, opz.TestoColoreSfondoBase));
            }
        }

        /// <summary>
        /// Disegna le azioni concentrate del nodo.
        /// </summary>
        /// <param name="n">Il nodo.</param>
        /// <param name="dis">Gli elementi da disegnare.</param>
        private void DisegnaAzioni(Fs3Nodo n, List<XnaElemento> dis)
        {
            // Nodes with no applied loads return before any override lookup is done.
            if (n.NumeroForze <= 0) {
                return;
            }

            OpzNodo opz = this.m_opp_nod;
            int ind = -1;
            this.Opzioni(n, out opz, out ind);

            if (!opz.NascondiAzioniForze) {
                G3dPunto pl = n.Coordinate;

                for (int i = 0; i < n.NumeroForze; i++) {
                    // All-zero loads are skipped. Without this check, md = 0 and the scaling below
                    // would divide by zero.
                    if (n.get_Forze(i).ForzaX != 0.0 || n.get_Forze(i).ForzaY != 0.0 || n.get_Forze(i).ForzaZ != 0.0) {
                        G3dVettore sv = new G3dVettore(n.get_Forze(i).ForzaX, n.get_Forze(i).ForzaY, n.get_Forze(i).ForzaZ);
                        double md = sv.Modulo;
                        // Each arrow is normalised to length DimensioniAzioniConcentrate whatever
                        // its magnitude, and the true value appears only in the label. With the
                        // default 20, forces of 5 and 500 both draw 20 long.
                        sv *= this.m_dim_cco / md;

                        // The cylinder runs from pl - sv to pl, so the arrow ends on the current
                        // point. The two radius arguments differ (cco/10 and cco/2), which gives
                        // the force arrow its tapered shape.
                        dis.Add(new XnaEleIVBCilindroColori(pl, pl - sv, this.m_dim_cco / 10.0, this.m_dim_cco / 2.0, this.m_car_cof, this.m_car_cof, 3, 1, opz.EvidenziaBordi, opz.AttivaTrasparenza));

                        if (!opz.NascondiInformazioni) {
                            string t = UMis.TestoNumeroDaIndice(md, UMis.Dimensione.forza, UMis.TipoDimensione.spostamento, 1.0, 0, UMis.OpzTestoNumero.Predefinito);
                            dis.Add(new XnaEleTesto2D(pl - 0.5 * sv, t, G2d.Allineamento.Centrato, Convert.ToSingle(this.m_car_tal), this.m_car_tct, this.m_car_tcs));
                        }

                        // Moving pl back by sv chains successive forces end to end away from the
                        // node, so several loads on one node do not overlap.
                        pl -= sv;
                    }
                }
            }

            if (!opz.NascondiAzioniCoppie) {
                // Couples restart from the node, so their chain is independent of the force chain.
                G3dPunto pl = n.Coordinate;

                for (int i = 0; i < n.NumeroForze; i++) {
                    if (n.get_Forze(i).CoppiaX != 0.0 || n.get_Forze(i).CoppiaY != 0.0 || n.get_Forze(i).CoppiaZ != 0.0) {
                        G3dVettore sv = new G3dVettore(n.get_Forze(i).CoppiaX, n.get_Forze(i).CoppiaY, n.get_Forze(i).CoppiaZ);
                        double md = sv.Modulo;
                        sv *= this.m_dim_cco / md;

                        // Both radius arguments here are cco/4, which gives couples a straight
                        // cylinder drawn in a different colour from forces.
                        dis.Add(new XnaEleIVBCilindroColori(pl, pl - sv, this.m_dim_cco / 4.0, this.m_dim_cco / 4.0, this.m_car_coc, this.m_car_coc, 3, 1, opz.EvidenziaBordi, opz.AttivaTrasparenza));

                        if (!opz.NascondiInformazioni) {
                            string t = UMis.TestoNumeroDaIndice(md, UMis.Dimensione.momento, UMis.TipoDimensione.spostamento, 1.0, 0, UMis.OpzTestoNumero.Predefinito);
                            dis.Add(new XnaEleTesto2D(pl - 0.5 * sv, t, G2d.Allineamento.Centrato, Convert.ToSingle(this.m_car_tal), this.m_car_tct, this.m_car_tcs));
                        }

                        // Successive couples on the same node are chained the same way as forces.
                        pl -= sv;
                    }
                }
            }
        }

        /// <summary>
        /// Disegna le azioni concentrate e distribuite del trave.
        /// </summary>
        /// <param name="e">L'elemento.</param>
        /// <param name="dis">Gli elementi da disegnare.</param>
        private void DisegnaAzioni(Fs3EleTrave e, List<XnaElemento> dis)
        {
            // Elements with no trapezoidal loads in any direction return first. After that, only
            // both end nodes being present is required.
            if (e.NumeroCarichiTrapeziX <= 0 && e.NumeroCarichiTrapeziPianoXY <= 0 && e.NumeroCarichiTrapeziPianoXZ <= 0) {
                return;
            }

            if (e.get_Nodo(0) == null || e.get_Nodo(1) == null) {
                return;
            }

            OpzEleTrave opz = this.m_opp_etr;
            int ind = -1;
            this.Opzioni(e, out opz, out ind);
        }

        /// <summary>
        /// Disegna le azioni concentrate e distribuite del trave.
        /// </summary>
        /// <param name="e">L'elemento.</param>
        /// <param name="dis">Gli elementi da disegnare.</param>
        private void DisegnaAzioni(Fs3EleTraveWinkler e, List<XnaElemento> dis)
        {
            // This uses the same early-exit rule as the beam overload.
            if (e.NumeroCarichiTrapeziX <= 0 && e.NumeroCarichiTrapeziPianoXY <= 0 && e.NumeroCarichiTrapeziPianoXZ <= 0) {
                return;
            }

            if (e.get_Nodo(0) == null || e.get_Nodo(1) == null) {
                return;
            }

            OpzEleTraveWinkler opz = this.m_opp_etw;
            int ind = -1;
            this.Opzioni(e, out opz, out ind);
        }

        /// <summary>
        /// Disegna la posizione deformata del nodo.
        /// </summary>
        /// <param name="n">Il nodo.</param>
        /// <param name="dis">Gli elementi da disegnare.</param>
        private void DisegnaDeformata(Fs3Nodo n, List<XnaElemento> dis)
        {
            OpzNodo opz = this.m_opp_nod;
            int ind = -1;
            this.Opzioni(n, out opz, out ind);

            G3dPunto pl = n.Coordinate;
            // Displacements are multiplied by CoefficienteDeformata so that small movements can be
            // seen. With the default 10000, a displacement of 0.001 moves the sphere by 10.
            pl.x += n.SpostamentoX * this.m_dim_cde;
            pl.y += n.SpostamentoY * this.m_dim_cde;
            pl.z += n.SpostamentoZ * this.m_dim_cde;

            // The deformed node uses the deformed-shape colour, not the node's own colour. Only
            // the edge and transparency flags come from the override.
            dis.Add(new XnaEleIVBSferaColori(pl, this.m_dim_nod, this.m_sol_def, this.m_sol_def, 4, 8, opz.EvidenziaBordi, opz.AttivaTrasparenza));
        }

        /// <summary>
        /// Disegna la deformata dell'elemento.
        /// </summary>
        /// <param name="e">L'elemento.</param>
        /// <param name="dis">Gli elementi da disegnare.</param>
        private void DisegnaDeformata(Fs3EleAsta e, List<XnaElemento> dis)
        {
            if (e.get_Nodo(0) == null || e.get_Nodo(1) == null) {
                return;
            }

            OpzEleAsta opz = this.m_opp_eas;
            int ind = -1;
            this.Opzioni(e, out opz, out ind);

            G3dPunto pi = e.get_Nodo(0).Coordinate;
            G3dPunto pf = e.get_Nodo(1).Coordinate;
            G3dVettore asse = pf - pi;
            double jm = asse.Modulo;
            int num = 2;

            // The axis is split into num points, and num never drops below 2, so both ends are
            // always sampled. IEEERemainder rounds the quotient to the nearest integer, so r can
            // be negative. With step 5: jm = 12 gives d = 2.4, r = 2, so num = 3 at 0, 6, 12. jm =
            // 10 gives r = 0, so num = 3 at 0, 5, 10. jm = 14 gives d = 2.8, r = -1, so num =
            // Convert.ToInt32(2.8) + 1 = 4.
            if (jm > this.m_dim_pde) {
                double d = jm / this.m_dim_pde;
                double r = Math.IEEERemainder(jm, this.m_dim_pde);

                if (r > 0.0) {
                    num = Convert.ToInt32(Math.Ceiling(d));
                }
                else {
                    num = Convert.ToInt32(d) + 1;
                }
            }

            G3dPolilinea pol = new G3dPolilinea(num);
            // The first and last points are placed exactly at 0 and jm rather than computed, so
            // the curve always starts and ends on the displaced end nodes. The loop fills only the
            // interior points.
            pol.set_Vertice(0, e.PuntoSuAsta(0.0, this.m_dim_cde));

            for (int i = 1; i < num - 1; i++) {
                // The spacing is jm / (num - 1), so it is uniform. With jm = 12 and num = 3 the
                // interior point is at 6.
                pol.set_Vertice(i, e.PuntoSuAsta(i * jm / (num - 1), this.m_dim_cde));
            }

            pol.set_Vertice(num - 1, e.PuntoSuAsta(jm, this.m_dim_cde));

            dis.Add(new XnaElePolilineaColore(pol, this.m_sol_def));
        }

        /// <summary>
        /// Disegna la deformata dell'elemento.
        /// </summary>
        /// <param name="e">L'elemento.</param>
        /// <param name="dis">Gli elementi da disegnare.</param>
        private void DisegnaDeformata(Fs3EleTrave e, List<XnaElemento> dis)
        {
            if (e.get_Nodo(0) == null || e.get_Nodo(1) == null) {
                return;
            }

            OpzEleTrave opz = this.m_opp_etr;
            int ind = -1;
            this.Opzioni(e, out opz, out ind);

            G3dPunto pi = e.get_Nodo(0).Coordinate;
            G3dPunto pf = e.get_Nodo(1).Coordinate;
            G3dVettore asse = pf - pi;
            double jm = asse.Modulo;
            int num = 2;

            // This is the same point-count rule as for the bar, applied to the beam and using the
            // deformed-shape step.
            if (jm > this.m_dim_pde) {
                double d = jm / this.m_dim_pde;
                double r = Math.IEEERemainder(jm, this.m_dim_pde);

                if (r > 0.0) {
                    num = Convert.ToInt32(Math.Ceiling(d));
                }
                else {
                    num = Convert.ToInt32(d) + 1;
                }
            }

            G3dPolilinea pol = new G3dPolilinea(num);
            pol.set_Vertice(0, e.PuntoSuTrave(0.0, this.m_dim_cde));

            for (int i = 1; i < num - 1; i++) {
                pol.set_Vertice(i, e.PuntoSuTrave(i * jm / (num - 1), this.m_dim_cde));
            }

            pol.set_Vertice(num - 1, e.PuntoSuTrave(jm, this.m_dim_cde));

            dis.Add(new XnaElePolilineaColore(pol, this.m_sol_def));
        }

        /// <summary>
        /// Disegna la deformata dell'elemento.
        /// </summary>
        /// <param name="e">L'elemento.</param>
        /// <param name="dis">Gli elementi da disegnare.</param>
        private void DisegnaDeformata(Fs3EleTraveWinkler e, List<XnaElemento> dis)
        {
            if (e.get_Nodo(0) == null || e.get_Nodo(1) == null) {
                return;
            }

            OpzEleTraveWinkler opz = this.m_opp_etw;
            int ind = -1;
            this.Opzioni(e, out opz, out ind);

            G3dPunto pi = e.get_Nodo(0).Coordinate;
            G3dPunto pf = e.get_Nodo(1).Coordinate;
            G3dVettore asse = pf - pi;
            double jm = asse.Modulo;
            int num = 2;

            // This is the same point-count rule as for the bar, applied to the elastic-foundation
            // beam.
            if (jm > this.m_dim_pde) {
                double d = jm / this.m_dim_pde;
                double r = Math.IEEERemainder(jm, this.m_dim_pde);

                if (r > 0.0) {
                    num = Convert.ToInt32(Math.Ceiling(d));
                }
                else {
                    num = Convert.ToInt32(d) + 1;
                }
            }

            G3dPolilinea pol = new G3dPolilinea(num);
            pol.set_Vertice(0, e.PuntoSuTrave(0.0, this.m_dim_cde));

            for (int i = 1; i < num - 1; i++) {
                pol.set_Vertice(i, e.PuntoSuTrave(i * jm / (num - 1), this.m_dim_cde));
            }

            pol.set_Vertice(num - 1, e.PuntoSuTrave(jm, this.m_dim_cde));

            dis.Add(new XnaElePolilineaColore(pol, this.m_sol_def));
        }

        /// <summary>
        /// Disegna le sollecitazioni dell'elemento.
        /// </summary>
        /// <param name="e">L'elemento.</param>
        /// <param name="dis">Gli elementi da disegnare.</param>
        private void DisegnaSollecitazioni(Fs3EleAsta e, List<XnaElemento> dis)
        {
            if (e.get_Nodo(0) == null || e.get_Nodo(1) == null) {
                return;
            }

            // A diagram height of zero or less disables every diagram for the element before any
            // sampling is done.
            if (this.m_dim_dso <= 0.0) {
                return;
            }

            OpzEleAsta opz = this.m_opp_eas;
            int ind = -1;
            this.Opzioni(e, out opz, out ind);

            // A bar has only axial force, so hiding N hides everything for that bar.
            if (opz.NascondiSollecitazioniN) {
                return;
            }

            G3dPunto pi = e.get_Nodo(0).Coordinate;
            G3dPunto pf = e.get_Nodo(1).Coordinate;
            double jm = G3d.DistanzaPuntoPunto(pi, pf);

            G3dVettore sax = e.VersoreAsseX();
            G3dVettore saz = e.VersoreAsseZ(sax);
            G3dVettore say = e.VersoreAsseY(sax, saz);

            // sforzo normale.
            G3dVettore dx = sax * jm;
            G3dVettore dy = say * this.m_dim_dso;
            double[] pun = new double[2];
            double[] val = new double[2];

            pun[0] = 0.0;
            pun[1] = jm;

            // A bar is sampled only at its two ends. Values within SollecitazioniPrecisione of
            // zero are set to exactly 0, so numerical noise does not draw a diagram or change its
            // sign colour.
            val[0] = e.Sollecitazione(pun[0]);
            if (Math.Abs(val[0]) <= this.m_sol_pre) val[0] = 0.0;
            val[1] = e.Sollecitazione(pun[1]);
            if (Math.Abs(val[1]) <= this.m_sol_pre) val[1] = 0.0;

            // The diagram base is moved 0.1 of the diagram height off the axis, so the fill does
            // not cover the element line.
            G3dPunto pa = pi + 0.1 * dy;
            dis.Add(this.Grafico(pa, dx, dy, pun, val, this.m_cal_cvn_nx, this.m_cal_cvp_nx, this.m_sol_conp, this.m_sol_conn, opz.AttivaTrasparenza));
        }

        /// <summary>
        /// Disegna le sollecitazioni dell'elemento.
        /// </summary>
        /// <param name="e">L'elemento.</param>
        /// <param name="dis">Gli elementi da disegnare.</param>
        private void DisegnaSollecitazioni(Fs3EleTrave e, List<XnaElemento> dis)
        {
            if (e.get_Nodo(0) == null || e.get_Nodo(1) == null) {
                return;
            }

            if (this.m_dim_dso <= 0.0) {
                return;
            }

            OpzEleTrave opz = this.m_opp_etr;
            int ind = -1;
            this.Opzioni(e, out opz, out ind);

            // The beam returns only when all three families are hidden. Each diagram is then
            // tested again on its own below.
            if (opz.NascondiSollecitazioniN && opz.NascondiSollecitazioniT && opz.NascondiSollecitazioniM) {
                return;
            }

            G3dPunto pi = e.get_Nodo(0).Coordinate;
            G3dPunto pf = e.get_Nodo(1).Coordinate;
            double jm = G3d.DistanzaPuntoPunto(pi, pf);

            G3dVettore sax = e.VersoreAsseX();
            G3dVettore saz = e.VersoreAsseZ(sax);
            G3dVettore say = e.VersoreAsseY(sax, saz);

            int num = 2;
            // This is the same point-count rule as the deformed shape, but using the diagram step
            // PassoDiagrammiSollecitazione. With the default 5 and jm = 12, samples fall at 0, 6
            // and 12.
            if (jm > this.m_dim_pso) {
                double d = jm / this.m_dim_pso;
                double r = Math.IEEERemainder(jm, this.m_dim_pso);

                if (r > 0.0) {
                    num = Convert.ToInt32(Math.Ceiling(d));
                }
                else {
                    num = Convert.ToInt32(d) + 1;
                }
            }

            double[] pun = new double[num];
            double[] vx = new double[num];
            bool b_vx = true;
            double[] vy = new double[num];
            bool b_vy = true;
            double[] vz = new double[num];
            bool b_vz = true;

            double[] mx = new double[num];
            bool b_mx = true;
            double[] my = new double[num];
            bool b_my = true;
            double[] mz = new double[num];
            bool b_mz = true;

            // Every component is snapped to 0 within the precision. Its b_ flag stays true only if
            // all samples are zero, and an all-zero component draws no diagram.
            for (int i = 0; i < num; i++) {
                pun[i] = i * jm / (num - 1);
                SdcSestettoSol s = e.Sollecitazioni(pun[i]);

                vx[i] = Math.Abs(s.NorX) <= this.m_sol_pre ? 0.0 : s.NorX;
                if (vx[i] != 0.0) b_vx = false;

                vy[i] = Math.Abs(s.NorY) <= this.m_sol_pre ? 0.0 : s.NorY;
                if (vy[i] != 0.0) b_vy = false;

                vz[i] = Math.Abs(s.NorZ) <= this.m_sol_pre ? 0.0 : s.NorZ;
                if (vz[i] != 0.0) b_vz = false;

                mx[i] = Math.Abs(s.MomX) <= this.m_sol_pre ? 0.0 : s.MomX;
                if (mx[i] != 0.0) b_mx = false;

                my[i] = Math.Abs(s.MomY) <= this.m_sol_pre ? 0.0 : s.MomY;
                if (my[i] != 0.0) b_my = false;

                mz[i] = Math.Abs(s.MomZ) <= this.m_sol_pre ? 0.0 : s.MomZ;
                if (mz[i] != 0.0) b_mz = false;
            }

            // momento z e taglio y
            G3dVettore dx = sax * jm;
            G3dVettore dy = say * this.m_dim_dso;

            // Mz and Vy share the local y direction. Each drawn diagram moves pa forward by 0.1·dy
            // as a gap plus dy for its own height, so the second diagram stacks beyond the first.
            // If the first is skipped, the second starts in the first slot.
            G3dPunto pa = pi;
            if (!b_mz && !opz.NascondiSollecitazioniM) {
                pa += 0.1 * dy;
                dis.Add(this.Grafico(pa, dx, dy, pun, mz, this.m_cal_cvn_mz, this.m_cal_cvp_mz, this.m_sol_comp, this.m_sol_comn, opz.AttivaTrasparenza));
                pa += dy;
            }

            if (!b_vy && !opz.NascondiSollecitazioniT) {
                pa += 0.1 * dy;
                dis.Add(this.Grafico(pa, dx, dy, pun, vy, this.m_cal_cvn_ny, this.m_cal_cvp_ny, this.m_sol_covp, this.m_sol_covn, opz.AttivaTrasparenza));
                pa += dy;
            }

            // momento y e taglio z
            dx = sax * jm;
            dy = saz * this.m_dim_dso;

            // pa is reset to the start node, so the My and Vz stack in the local z direction
            // starts from the axis again.
            pa = pi;
            if (!b_my && !opz.NascondiSollecitazioniM) {
                pa += 0.1 * dy;
                dis.Add(this.Grafico(pa, dx, dy, pun, my, this.m_cal_cvn_my, this.m_cal_cvp_my, this.m_sol_comp, this.m_sol_comn, opz.AttivaTrasparenza));
                pa += dy;
            }

            if (!b_vz && !opz.NascondiSollecitazioniT) {
                pa += 0.1 * dy;
                dis.Add(this.Grafico(pa, dx, dy, pun, vz, this.m_cal_cvn_nz, this.m_cal_cvp_nz, this.m_sol_covp, this.m_sol_covn, opz.AttivaTrasparenza));
                pa += dy;
            }

            // sforzo normale
            dx = sax * jm;
            // N and Mx are drawn along -(y + z) with its length set to the diagram height. This
            // diagonal direction keeps them clear of the two stacks above.
            dy = -1.0 * (saz + say);
            dy.Modulo = this.m_dim_dso;

            pa = pi;
            if (!b_vx && !opz.NascondiSollecitazioniN) {
                pa += 0.1 * dy;
                dis.Add(this.Grafico(pa, dx, dy, pun, vx, this.m_cal_cvn_nx, this.m_cal_cvp_nx, this.m_sol_conp, this.m_sol_conn, opz.AttivaTrasparenza));
                pa += dy;
            }

            if (!b_mx && !opz.NascondiSollecitazioniM) {
                pa += 0.1 * dy;
                dis.Add(this.Grafico(pa, dx, dy, pun, mx, this.m_cal_cvn_mx, this.m_cal_cvp_mx, this.m_sol_comp, this.m_sol_comn, opz.AttivaTrasparenza));
                pa += dy;
            }
        }

        /// <summary>
        /// Disegna le sollecitazioni dell'elemento.
        /// </summary>
        /// <param name="e">L'elemento.</param>
        /// <param name="dis">Gli elementi da disegnare.</param>
        private void DisegnaSollecitazioni(Fs3EleTraveWinkler e, List<XnaElemento> dis)
        {
            if (e.get_Nodo(0) == null || e.get_Nodo(1) == null) {
                return;
            }

            if (this.m_dim_dso <= 0.0) {
                return;
            }

            OpzEleTraveWinkler opz = this.m_opp_etw;
            int ind = -1;
            this.Opzioni(e, out opz, out ind);

            // This uses the same all-hidden early exit as the beam overload.
            if (opz.NascondiSollecitazioniN && opz.NascondiSollecitazioniT && opz.NascondiSollecitazioniM) {
                return;
            }

            G3dPunto pi = e.get_Nodo(0).Coordinate;
            G3dPunto pf = e.get_Nodo(1).Coordinate;
            double jm = G3d.DistanzaPuntoPunto(pi, pf);

            G3dVettore sax = e.VersoreAsseX();
            G3dVettore saz = e.VersoreAsseZ(sax);
            G3dVettore say = e.VersoreAsseY(sax, saz);

            int num = 2;
            // This uses the same point-count rule as the beam.
            if (jm > this.m_dim_pso) {
                double d = jm / this.m_dim_pso;
                double r = Math.IEEERemainder(jm, this.m_dim_pso);

                if (r > 0.0) {
                    num = Convert.ToInt32(Math.Ceiling(d));
                }
                else {
                    num = Convert.ToInt32(d) + 1;
                }
            }

            double[] pun = new double[num];
            double[] vx = new double[num];
            bool b_vx = true;
            double[] vy = new double[num];
            bool b_vy = true;
            double[] vz = new double[num];
            bool b_vz = true;

            double[] mx = new double[num];
            bool b_mx = true;
            double[] my = new double[num];
            bool b_my = true;
            double[] mz = new double[num];
            bool b_mz = true;

            // This uses the same snapping to zero and all-zero flags as the beam.
            for (int i = 0; i < num; i++) {
                pun[i] = i * jm / (num - 1);
                SdcSestettoSol s = e.Sollecitazioni(pun[i]);

                vx[i] = Math.Abs(s.NorX) <= this.m_sol_pre ? 0.0 : s.NorX;
                if (vx[i] != 0.0) b_vx = false;

                vy[i] = Math.Abs(s.NorY) <= this.m_sol_pre ? 0.0 : s.NorY;
                if (vy[i] != 0.0) b_vy = false;

                vz[i] = Math.Abs(s.NorZ) <= this.m_sol_pre ? 0.0 : s.NorZ;
                if (vz[i] != 0.0) b_vz = false;

                mx[i] = Math.Abs(s.MomX) <= this.m_sol_pre ? 0.0 : s.MomX;
                if (mx[i] != 0.0) b_mx = false;

                my[i] = Math.Abs(s.MomY) <= this.m_sol_pre ? 0.0 : s.MomY;
                if (my[i] != 0.0) b_my = false;

                mz[i] = Math.Abs(s.MomZ) <= this.m_sol_pre ? 0.0 : s.MomZ;
                if (mz[i] != 0.0) b_mz = false;
            }

            // momento z e taglio y
            G3dVettore dx = sax * jm;
            G3dVettore dy = say * this.m_dim_dso;

            // This uses the same stacking as the beam: Mz then Vy along local y, My then Vz along
            // local z, and N then Mx along -(y + z).
            G3dPunto pa = pi;
            if (!b_mz && !opz.NascondiSollecitazioniM) {
                pa += 0.1 * dy;
                dis.Add(this.Grafico(pa, dx, dy, pun, mz, this.m_cal_cvn_mz, this.m_cal_cvp_mz, this.m_sol_comp, this.m_sol_comn, opz.AttivaTrasparenza));
                pa += dy;
            }

            if (!b_vy && !opz.NascondiSollecitazioniT) {
                pa += 0.1 * dy;
                dis.Add(this.Grafico(pa, dx, dy, pun, vy, this.m_cal_cvn_ny, this.m_cal_cvp_ny, this.m_sol_covp, this.m_sol_covn, opz.AttivaTrasparenza));
                pa += dy;
            }

            // momento y e taglio z
            dx = sax * jm;
            dy = saz * this.m_dim_dso;

            pa = pi;
            if (!b_my && !opz.NascondiSollecitazioniM) {
                pa += 0.1 * dy;
                dis.Add(this.Grafico(pa, dx, dy, pun, my, this.m_cal_cvn_my, this.m_cal_cvp_my, this.m_sol_comp, this.m_sol_comn, opz.AttivaTrasparenza));
                pa += dy;
            }

            if (!b_vz && !opz.NascondiSollecitazioniT) {
                pa += 0.1 * dy;
                dis.Add(this.Grafico(pa, dx, dy, pun, vz, this.m_cal_cvn_nz, this.m_cal_cvp_nz, this.m_sol_covp, this.m_sol_covn, opz.AttivaTrasparenza));
                pa += dy;
            }

            // sforzo normale
            dx = sax * jm;
            dy = -1.0 * (saz + say);
            dy.Modulo = this.m_dim_dso;

            pa = pi;
            if (!b_vx && !opz.NascondiSollecitazioniN) {
                pa += 0.1 * dy;
                dis.Add(this.Grafico(pa, dx, dy, pun, vx, this.m_cal_cvn_nx, this.m_cal_cvp_nx, this.m_sol_conp, this.m_sol_conn, opz.AttivaTrasparenza));
                pa += dy;
            }

            if (!b_mx && !opz.NascondiSollecitazioniM) {
                pa += 0.1 * dy;
                dis.Add(this.Grafico(pa, dx, dy, pun, mx, this.m_cal_cvn_mx, this.m_cal_cvp_mx, this.m_sol_comp, this.m_sol_comn, opz.AttivaTrasparenza));
                pa += dy;
            }
        }

        /// <summary>
        /// Crea il diagramma di una sollecitazione.
        /// </summary>
        /// <param name="cvn">Il fattore di scala dei valori negativi.</param>
        /// <param name="cvp">Il fattore di scala dei valori positivi.</param>
        private XnaEleGraficoAreaColori Grafico(G3dPunto pa, G3dVettore dx, G3dVettore dy, double[] pun, double[] val, double cvn, double cvp, Color colp, Color coln, bool ab)
        {
            // Without proportions each diagram fills the height with its own range; with them every
            // diagram of a component spans the range that its scale factors give. An all-zero
            // diagram keeps its own empty range, and so draws nothing, as before.
            if (!this.m_dim_gso || Array.TrueForAll(val, v => v == 0.0)) {
                return new XnaEleGraficoAreaColori(pa, dx, dy, pun, val, colp, Color.White, coln, true, this.m_sol_sfe, true, ab);
            }

            double min = cvn > 0.0 ? -this.m_dim_dso / cvn : 0.0;
            double max = cvp > 0.0 ? this.m_dim_dso / cvp : 0.0;
            return new XnaEleGraficoAreaColori(pa, dx, dy, pun, val, min, 0.0, max, colp, Color.White, coln, true, this.m_sol_sfe, true, ab);
        }

        /// <summary>
        /// Calcola i fatto di scala.
        /// </summary>
        /// <param name="m">Il modello.</param>
        /// <param name="solovis">I diagrammi visibili.</param>
        private void CalcolaSollecitazioniMinMax(Fs3Modello m, bool solovis)
        {
            // Both accumulators are reset first, so values from a previous model or draw cannot
            // widen the range. Min and max then grow from the reset state.
            this.m_cal_smin.Azzera();
            this.m_cal_smax.Azzera();

            for (int i = 0; i < m.NumeroEleAsta; i++) {
                this.CalcolaSollecitazioniMinMax(m.get_EleAsta(i), solovis);
            }

            for (int i = 0; i < m.NumeroEleTrave; i++) {
                this.CalcolaSollecitazioniMinMax(m.get_EleTrave(i), solovis);
            }

            for (int i = 0; i < m.NumeroEleTraveWinkler; i++) {
                this.CalcolaSollecitazioniMinMax(m.get_EleTraveWinkler(i), solovis);
            }

            // The scale factors are cleared before FattoriScala writes them, so a component whose
            // call leaves a factor untouched reads 0.
            this.m_cal_cvn_nx = 0.0;
            this.m_cal_cvp_nx = 0.0;
            this.m_cal_cvn_ny = 0.0;
            this.m_cal_cvp_ny = 0.0;
            this.m_cal_cvn_nz = 0.0;
            this.m_cal_cvp_nz = 0.0;

            this.m_cal_cvn_mx = 0.0;
            this.m_cal_cvp_mx = 0.0;
            this.m_cal_cvn_my = 0.0;
            this.m_cal_cvp_my = 0.0;
            this.m_cal_cvn_mz = 0.0;
            this.m_cal_cvp_mz = 0.0;

            // The min and max of each component are scaled against the diagram height. The fourth
            // argument is false for N and V and true for the moments M.
            Mat.FattoriScala(this.m_cal_smin.NorX, this.m_cal_smax.NorX, this.m_dim_dso, false, ref this.m_cal_cvn_nx, ref this.m_cal_cvp_nx);
            Mat.FattoriScala(this.m_cal_smin.NorY, this.m_cal_smax.NorY, this.m_dim_dso, false, ref this.m_cal_cvn_ny, ref this.m_cal_cvp_ny);
            Mat.FattoriScala(this.m_cal_smin.NorZ, this.m_cal_smax.NorZ, this.m_dim_dso, false, ref this.m_cal_cvn_nz, ref this.m_cal_cvp_nz);

            Mat.FattoriScala(this.m_cal_smin.MomX, this.m_cal_smax.MomX, this.m_dim_dso, true, ref this.m_cal_cvn_mx, ref this.m_cal_cvp_mx);
            Mat.FattoriScala(this.m_cal_smin.MomY, this.m_cal_smax.MomY, this.m_dim_dso, true, ref this.m_cal_cvn_my, ref this.m_cal_cvp_my);
            Mat.FattoriScala(this.m_cal_smin.MomZ, this.m_cal_smax.MomZ, this.m_dim_dso, true, ref this.m_cal_cvn_mz, ref this.m_cal_cvp_mz);
        }

        /// <summary>
        /// Aggiorna le sollecitazioni minime e massime con quelle dell'elemento.
        /// </summary>
        /// <param name="e">L'elemento.</param>
        /// <param name="solovis">I diagrammi visibili.</param>
        private void CalcolaSollecitazioniMinMax(Fs3EleAsta e, bool solovis)
        {
            if (e.get_Nodo(0) == null || e.get_Nodo(1) == null) {
                return;
            }

            OpzEleAsta opz = this.m_opp_eas;
            int ind = -1;
            this.Opzioni(e, out opz, out ind);

            // When solovis is true, bars whose N is hidden do not affect the global range.
            if (solovis && opz.NascondiSollecitazioniN) {
                return;
            }

            G3dPunto pi = e.get_Nodo(0).Coordinate;
            G3dPunto pf = e.get_Nodo(1).Coordinate;
            G3dVettore asse = pf - pi;
            double jm = asse.Modulo;

            // A bar adds only its two end values of N to the NorX range.
            double vi = e.Sollecitazione(0.0);
            if (Math.Abs(vi) <= this.m_sol_pre) vi = 0.0;
            double vf = e.Sollecitazione(jm);
            if (Math.Abs(vf) <= this.m_sol_pre) vf = 0.0;

            this.m_cal_smin.NorX = Math.Min(this.m_cal_smin.NorX, vi);
            this.m_cal_smax.NorX = Math.Max(this.m_cal_smax.NorX, vi);

            this.m_cal_smin.NorX = Math.Min(this.m_cal_smin.NorX, vf);
            this.m_cal_smax.NorX = Math.Max(this.m_cal_smax.NorX, vf);
        }

        /// <summary>
        /// Aggiorna le sollecitazioni minime e massime con quelle dell'elemento.
        /// </summary>
        /// <param name="e">L'elemento.</param>
        /// <param name="solovis">I diagrammi visibili.</param>
        private void CalcolaSollecitazioniMinMax(Fs3EleTrave e, bool solovis)
        {
            if (e.get_Nodo(0) == null || e.get_Nodo(1) == null) {
                return;
            }

            OpzEleTrave opz = this.m_opp_etr;
            int ind = -1;
            this.Opzioni(e, out opz, out ind);

            // When solovis is true, a beam with all three families hidden is skipped. Otherwise
            // each family adds to the range only if it is visible.
            if (solovis && opz.NascondiSollecitazioniN && opz.NascondiSollecitazioniT && opz.NascondiSollecitazioniM) {
                return;
            }

            G3dPunto pi = e.get_Nodo(0).Coordinate;
            G3dPunto pf = e.get_Nodo(1).Coordinate;
            G3dVettore asse = pf - pi;
            double jm = asse.Modulo;

            int num = 2;
            if (jm > this.m_dim_pso) {
                double d = jm / this.m_dim_pso;
                double r = Math.IEEERemainder(jm, this.m_dim_pso);

                if (r > 0.0) {
                    num = Convert.ToInt32(Math.Ceiling(d));
                }
                else {
                    num = Convert.ToInt32(d) + 1;
                }
            }

            // The sampling here uses the same points as DisegnaSollecitazioni, so the range covers
            // exactly the values that get drawn.
            for (int i = 0; i < num; i++) {
                double pu = i * jm / (num - 1);
                SdcSestettoSol s = e.Sollecitazioni(pu);

                // M covers all three moments, MomX, MomY and MomZ, so hiding M leaves out the
                // torsion Mx as well.
                if (!solovis || !opz.NascondiSollecitazioniM) {
                    double v = s.MomZ;
                    if (Math.Abs(v) <= this.m_sol_pre) v = 0.0;

                    this.m_cal_smin.MomZ = Math.Min(this.m_cal_smin.MomZ, v);
                    this.m_cal_smax.MomZ = Math.Max(this.m_cal_smax.MomZ, v);

                    v = s.MomY;
                    if (Math.Abs(v) <= this.m_sol_pre) v = 0.0;

                    this.m_cal_smin.MomY = Math.Min(this.m_cal_smin.MomY, v);
                    this.m_cal_smax.MomY = Math.Max(this.m_cal_smax.MomY, v);

                    v = s.MomX;
                    if (Math.Abs(v) <= this.m_sol_pre) v = 0.0;

                    this.m_cal_smin.MomX = Math.Min(this.m_cal_smin.MomX, v);
                    this.m_cal_smax.MomX = Math.Max(this.m_cal_smax.MomX, v);
                }

                // T covers the two shears NorY and NorZ. NorX is axial and is handled under N.
                if (!solovis || !opz.NascondiSollecitazioniT) {
                    double v = s.NorY;
                    if (Math.Abs(v) <= this.m_sol_pre) v = 0.0;

                    this.m_cal_smin.NorY = Math.Min(this.m_cal_smin.NorY, v);
                    this.m_cal_smax.NorY = Math.Max(this.m_cal_smax.NorY, v);

                    v = s.NorZ;
                    if (Math.Abs(v) <= this.m_sol_pre) v = 0.0;

                    this.m_cal_smin.NorZ = Math.Min(this.m_cal_smin.NorZ, v);
                    this.m_cal_smax.NorZ = Math.Max(this.m_cal_smax.NorZ, v);
                }

                if (!solovis || !opz.NascondiSollecitazioniN) {
                    double v = s.NorX;
                    if (Math.Abs(v) <= this.m_sol_pre) v = 0.0;

                    this.m_cal_smin.NorX = Math.Min(this.m_cal_smin.NorX, v);
                    this.m_cal_smax.NorX = Math.Max(this.m_cal_smax.NorX, v);
                }
            }
        }

        /// <summary>
        /// Aggiorna le sollecitazioni minime e massime con quelle dell'elemento.
        /// </summary>
        /// <param name="e">L'elemento.</param>
        /// <param name="solovis">I diagrammi visibili.</param>
        private void CalcolaSollecitazioniMinMax(Fs3EleTraveWinkler e, bool solovis)
        {
            if (e.get_Nodo(0) == null || e.get_Nodo(1) == null) {
                return;
            }

            OpzEleTraveWinkler opz = this.m_opp_etw;
            int ind = -1;
            this.Opzioni(e, out opz, out ind);

            // This uses the same visibility rules as the beam overload.
            if (solovis && opz.NascondiSollecitazioniN && opz.NascondiSollecitazioniT && opz.NascondiSollecitazioniM) {
                return;
            }

            G3dPunto pi = e.get_Nodo(0).Coordinate;
            G3dPunto pf = e.get_Nodo(1).Coordinate;
            G3dVettore asse = pf - pi;
            double jm = asse.Modulo;

            int num = 2;
            if (jm > this.m_dim_pso) {
                double d = jm / this.m_dim_pso;
                double r = Math.IEEERemainder(jm, this.m_dim_pso);

                if (r > 0.0) {
                    num = Convert.ToInt32(Math.Ceiling(d));
                }
                else {
                    num = Convert.ToInt32(d) + 1;
                }
            }

            // This uses the same sampling and per-family accumulation as the beam.
            for (int i = 0; i < num; i++) {
                double pu = i * jm / (num - 1);
                SdcSestettoSol s = e.Sollecitazioni(pu);

                if (!solovis || !opz.NascondiSollecitazioniM) {
                    double v = s.MomZ;
                    if (Math.Abs(v) <= this.m_sol_pre) v = 0.0;

                    this.m_cal_smin.MomZ = Math.Min(this.m_cal_smin.MomZ, v);
                    this.m_cal_smax.MomZ = Math.Max(this.m_cal_smax.MomZ, v);

                    v = s.MomY;
                    if (Math.Abs(v) <= this.m_sol_pre) v = 0.0;

                    this.m_cal_smin.MomY = Math.Min(this.m_cal_smin.MomY, v);
                    this.m_cal_smax.MomY = Math.Max(this.m_cal_smax.MomY, v);

                    v = s.MomX;
                    if (Math.Abs(v) <= this.m_sol_pre) v = 0.0;

                    this.m_cal_smin.MomX = Math.Min(this.m_cal_smin.MomX, v);
                    this.m_cal_smax.MomX = Math.Max(this.m_cal_smax.MomX, v);
                }

                if (!solovis || !opz.NascondiSollecitazioniT) {
                    double v = s.NorY;
                    if (Math.Abs(v) <= this.m_sol_pre) v = 0.0;

                    this.m_cal_smin.NorY = Math.Min(this.m_cal_smin.NorY, v);
                    this.m_cal_smax.NorY = Math.Max(this.m_cal_smax.NorY, v);

                    v = s.NorZ;
                    if (Math.Abs(v) <= this.m_sol_pre) v = 0.0;

                    this.m_cal_smin.NorZ = Math.Min(this.m_cal_smin.NorZ, v);
                    this.m_cal_smax.NorZ = Math.Max(this.m_cal_smax.NorZ, v);
                }

                if (!solovis || !opz.NascondiSollecitazioniN) {
                    double v = s.NorX;
                    if (Math.Abs(v) <= this.m_sol_pre) v = 0.0;

                    this.m_cal_smin.NorX = Math.Min(this.m_cal_smin.NorX, v);
                    this.m_cal_smax.NorX = Math.Max(this.m_cal_smax.NorX, v);
                }
            }
        }

        /// <summary>
        /// I tipi di condizione per l'analisi di un elemento o un nodo.
        /// </summary>
        [Serializable]
        [Flags]
        public enum TipoCondizione : byte
        {
            /// <summary>
            /// Nessuna condizione.
            /// </summary>
            Nessuna = 0,

            /// <summary>
            /// Verifica l'uguaglianza dell'id.
            /// </summary>
            IdUguale = 1,

            /// <summary>
            /// Verifica l'uguaglianza del nome.
            /// </summary>
            NomeUguale = 2,

            /// <summary>
            /// Verifica che il nome contenga la stringa.
            /// </summary>
            NomeContiene = 4,
        }

        /// <summary>
        /// I dati per la condizione di analisi di un elemento o un nodo.
        /// </summary>
        [Serializable]
        public sealed class DatiCondizione
        {
            /// <summary>
            /// Crea i dati per la condizione di analisi di id uguale a un valore intero.
            /// </summary>
            /// <param name="id">L'id.</param>
            /// <returns>La condizione.</returns>
            public static DatiCondizione CreaPerIdUguale(int id)
            {
                // Every factory below fills only the fields its test reads: -1 for the id when the
                // name is tested, and an empty string for the name when the id is tested. The last
                // argument, when true, turns the test into its negation.
                return new DatiCondizione(TipoCondizione.IdUguale, id, string.Empty, false);
            }

            /// <summary>
            /// Crea i dati per la condizione di analisi di nome uguale a una stringa.
            /// </summary>
            /// <param name="n">Il nome.</param>
            /// <returns>La condizione.</returns>
            public static DatiCondizione CreaPerNomeUguale(string n)
            {
                return new DatiCondizione(TipoCondizione.NomeUguale, -1, n, false);
            }

            /// <summary>
            /// Crea i dati per la condizione di analisi di nome contenente una stringa.
            /// </summary>
            /// <param name="t">Il nome.</param>
            /// <returns>La condizione.</returns>
            public static DatiCondizione CreaPerNomeContiene(string t)
            {
                return new DatiCondizione(TipoCondizione.NomeContiene, -1, t, false);
            }

            /// <summary>
            /// Crea i dati per la condizione di analisi di id diversa a un valore intero.
            /// </summary>
            /// <param name="id">L'id.</param>
            /// <returns>La condizione.</returns>
            public static DatiCondizione CreaPerIdNonUguale(int id)
            {
                return new DatiCondizione(TipoCondizione.IdUguale, id, string.Empty, true);
            }

            /// <summary>
            /// Crea i dati per la condizione di analisi di nome diverso a una stringa.
            /// </summary>
            /// <param name="n">Il nome.</param>
            /// <returns>La condizione.</returns>
            public static DatiCondizione CreaPerNomeNonUguale(string n)
            {
                return new DatiCondizione(TipoCondizione.NomeUguale, -1, n, true);
            }

            /// <summary>
            /// Crea i dati per la condizione di analisi di nome non contenente una stringa.
            /// </summary>
            /// <param name="t">Il nome.</param>
            /// <returns>La condizione.</returns>
            public static DatiCondizione CreaPerNomeNonContiene(string t)
            {
                return new DatiCondizione(TipoCondizione.NomeContiene, -1, t, true);
            }

            /// <summary>
            /// Crea i dati per una condizione vuota.
            /// </summary>
            public DatiCondizione()
                : this(TipoCondizione.Nessuna, -1, string.Empty, false)
            {

            }

            /// <summary>
            /// Crea i dati per la condizione di analisi.
            /// </summary>
            /// <param name="t">Il tipo.</param>
            /// <param name="id">L'id.</param>
            /// <param name="nt">Il nome da verificare.</param>
            /// <param name="inv">Se invertire la condizione.</param>
            public DatiCondizione(TipoCondizione t, int id, string nt, bool inv)
            {
                // Nome can be the empty string from the factories. A null Nome makes a
                // NomeContiene test throw.
                this.Tipo = t;
                this.Id = id;
                this.Nome = nt;
                this.Inversa = inv;
            }

            /// <summary>
            /// Il tipo di condizione.
            /// </summary>
            public TipoCondizione Tipo { get; set; }

            /// <summary>
            /// L'id da verificare
            /// </summary>
            public int Id { get; set; }

            /// <summary>
            /// La verita' della condizione sul nome.
            /// </summary>
            public string Nome { get; set; }

            /// <summary>
            /// Decide se invertire la verifica.
            /// </summary>
            public bool Inversa { get; set; }

            /// <summary>
            /// Verifica se l'elemento soddisfa la condizione.
            /// </summary>
            /// <param name="e">L'elemento.</param>
            /// <returns>True se la condizione è rispettata.</returns>
            internal bool Verifica(Fs3Elemento e)
            {
                // The flag tests run in order: id, then exact name, then name contained. The first
                // flag that is set and matches returns !Inversa. If none matches, the result is
                // Inversa. With more than one flag set, the plain test is an OR and the inverse
                // test is the negation of that OR. With Tipo == Nessuna nothing can match, so the
                // result is just Inversa.
                if ((this.Tipo & TipoCondizione.IdUguale) == TipoCondizione.IdUguale && e.Id == this.Id) {
                    return !this.Inversa;
                }

                if ((this.Tipo & TipoCondizione.NomeUguale) == TipoCondizione.NomeUguale && e.Nome == this.Nome) {
                    return !this.Inversa;
                }

                // String.Contains throws ArgumentNullException when Nome is null. Any condition
                // that sets NomeContiene needs a non-null Nome.
                if ((this.Tipo & TipoCondizione.NomeContiene) == TipoCondizione.NomeContiene && e.Nome.Contains(this.Nome)) {
                    return !this.Inversa;
                }

                // This line is reached only when no flag that is set matched.
                return this.Inversa;
            }

            /// <summary>
            /// Verifica se il nodo soddisfa la condizione.
            /// </summary>
            /// <param name="e">Il nodo.</param>
            /// <returns>True se la condizione è rispettata.</returns>
            internal bool Verifica(Fs3Nodo e)
            {
                // This is the same rule as the element overload: the first flag that is set and
                // matches returns !Inversa, otherwise the result is Inversa.
                if ((this.Tipo & TipoCondizione.IdUguale) == TipoCondizione.IdUguale && e.Id == this.Id) {
                    return !this.Inversa;
                }

                if ((this.Tipo & TipoCondizione.NomeUguale) == TipoCondizione.NomeUguale && e.Nome == this.Nome) {
                    return !this.Inversa;
                }

                if ((this.Tipo & TipoCondizione.NomeContiene) == TipoCondizione.NomeContiene && e.Nome.Contains(this.Nome)) {
                    return !this.Inversa;
                }

                return this.Inversa;
            }
        }

        /// <summary>
        /// Opzioni per disegnare un nodo.
        /// </summary>
        [Serializable]
        public sealed class OpzNodo
        {
            /// <summary>
            /// Crea le opzioni per disegnare un nodo.
            /// </summary>
            public OpzNodo()
                : base()
            {
                this.Condizione = null;
                this.TrattoColore = Color.Black;
                this.RetinoColore = Color.Red;
                this.TestoAltezza = 1.0;
                this.TestoColore = Color.Black;
                this.TestoColoreSfondo = Color.Multiply(Color.LemonChiffon, 0.6f);
                this.EvidenziaBordi = false;
                this.AttivaTrasparenza = false;
                this.NascondiAzioniForze = false;
                this.NascondiAzioniCoppie = false;
                this.NascondiReazioniForze = false;
                this.NascondiReazioniCoppie = false;
                this.NascondiInformazioni = false;
            }

            /// <summary>
            /// La condizione di applicazione delle opzioni.
            /// </summary>
            public DatiCondizione Condizione { get; set; }

            /// <summary>
            /// Colore di evidenziamento del nodo.
            /// </summary>
            public Color TrattoColore { get; set; }

            /// <summary>
            /// Colore del retino se il nodo è disattivato.
            /// </summary>
            public Color RetinoColore { get; set; }

            /// <summary>
            /// L'altezza del testo informativo.
            /// </summary>
            public double TestoAltezza { get; set; }

            /// <summary>
            /// Il colore del testo informativo.
            /// </summary>
            public Color TestoColore { get; set; }

            /// <summary>
            /// Il colore dello sfondo del testo informativo.
            /// </summary>
            public Color TestoColoreSfondo { get; set; }

            /// <summary>
            /// Se evidenziare i bordi dei nodi.
            /// </summary>
            public bool EvidenziaBordi { get; set; }

            /// <summary>
            /// Decide se attivare la trasparenza nella mappa.
            /// </summary>
            public bool AttivaTrasparenza { get; set; }

            /// <summary>
            /// Decide se non disegnare le forze applicate.
            /// </summary>
            public bool NascondiAzioniForze { get; set; }

            /// <summary>
            /// Decide se non disegnare le coppie applicate.
            /// </summary>
            public bool NascondiAzioniCoppie { get; set; }

            /// <summary>
            /// Decide se non disegnare le forze vincolari.
            /// </summary>
            public bool NascondiReazioniForze { get; set; }

            /// <summary>
            /// Decide se non disegnare le coppie vincolari.
            /// </summary>
            public bool NascondiReazioniCoppie { get; set; }

            /// <summary>
            /// Decide se non disegnare le informazioni sul nodo.
            /// </summary>
            public bool NascondiInformazioni { get; set; }
        }

        /// <summary>
        /// Opzioni per disegnare un elemento.
        /// </summary>
        [Serializable]
        public class OpzElemento
        {
            /// <summary>
            /// Crea le opzioni per disegnare un elemento.
            /// </summary>
            public OpzElemento()
                : base()
            {
                this.Condizione = null;
                this.TrattoColoreBase = Color.Black;
                this.TestoAltezzaBase = 1.0;
                this.TestoColoreBase = Color.Black;
                this.TestoColoreSfondoBase = Color.Multiply(Color.LemonChiffon, 0.6f);
                this.EvidenziaBordi = false;
                this.AttivaTrasparenza = false;
                this.NascondiInformazioni = false;
            }

            /// <summary>
            /// La condizione di applicazione delle opzioni.
            /// </summary>
            public DatiCondizione Condizione { get; set; }

            /// <summary>
            /// Colore del tratto quando l'elemento è attivato.
            /// </summary>
            public Color TrattoColoreBase { get; set; }

            /// <summary>
            /// L'altezza del testo informativo quando l'elemento è attivato.
            /// </summary>
            public double TestoAltezzaBase { get; set; }

            /// <summary>
            /// Il colore del testo informativo quando l'elemento è attivato.
            /// </summary>
            public Color TestoColoreBase { get; set; }

            /// <summary>
            /// Il colore dello sfondo del testo informativo quando l'elemento è attivato.
            /// </summary>
            public Color TestoColoreSfondoBase { get; set; }

            /// <summary>
            /// Se evidenziare i bordi dei nodi.
            /// </summary>
            public bool EvidenziaBordi { get; set; }

            /// <summary>
            /// Decide se attivare la trasparenza nella mappa.
            /// </summary>
            public bool AttivaTrasparenza { get; set; }

            /// <summary>
            /// Decide se non disegnare le informazioni sull'elemento.
            /// </summary>
            public bool NascondiInformazioni { get; set; }
        }

        /// <summary>
        /// Opzioni per disegnare un elemento.
        /// </summary>
        [Serializable]
        public class OpzEleMolla : OpzElemento
        {
            /// <summary>
            /// Crea le opzioni per disegnare un elemento molla.
            /// </summary>
            public OpzEleMolla()
                : base()
            {
                this.RetinoColore = Color.Blue;
            }

            /// <summary>
            /// Colore del retino se l'elemento è disattivato.
            /// </summary>
            public Color RetinoColore { get; set; }
        }

        /// <summary>
        /// Opzioni per disegnare un elemento.
        /// </summary>
        [Serializable]
        public class OpzEleAsta : OpzElemento
        {
            /// <summary>
            /// Crea le opzioni per disegnare un elemento asta.
            /// </summary>
            public OpzEleAsta()
                : base()
            {
                this.NascondiSollecitazioniN = false;
            }

            /// <summary>
            /// Decide se non disegnare lo sforzo normale.
            /// </summary>
            public bool NascondiSollecitazioniN { get; set; }
        }

        /// <summary>
        /// Opzioni per disegnare un elemento.
        /// </summary>
        [Serializable]
        public class OpzEleTrave : OpzElemento
        {
            /// <summary>
            /// Crea le opzioni per disegnare un elemento trave.
            /// </summary>
            public OpzEleTrave()
                : base()
            {
                this.NascondiAzioniDistribuite = false;
                this.NascondiSollecitazioniN = false;
                this.NascondiSollecitazioniT = false;
                this.NascondiSollecitazioniM = false;
            }

            /// <summary>
            /// Decide se non disegnare le forze e le coppie applicate distribuite.
            /// </summary>
            public bool NascondiAzioniDistribuite { get; set; }

            /// <summary>
            /// Decide se non disegnare lo sforzo normale.
            /// </summary>
            public bool NascondiSollecitazioniN { get; set; }

            /// <summary>
            /// Decide se non disegnare il taglio.
            /// </summary>
            public bool NascondiSollecitazioniT { get; set; }

            /// <summary>
            /// Decide se non disegnare il momento flettente.
            /// </summary>
            public bool NascondiSollecitazioniM { get; set; }
        }

        /// <summary>
        /// Opzioni per disegnare un elemento.
        /// </summary>
        [Serializable]
        public class OpzEleTraveWinkler : OpzElemento
        {
            /// <summary>
            /// Crea le opzioni per disegnare un elemento trave winkler.
            /// </summary>
            public OpzEleTraveWinkler()
                : base()
            {
                this.NascondiAzioniDistribuite = false;
                this.NascondiSollecitazioniN = false;
                this.NascondiSollecitazioniT = false;
                this.NascondiSollecitazioniM = false;
            }

            /// <summary>
            /// Decide se non disegnare le forze e le coppie applicate distribuite.
            /// </summary>
            public bool NascondiAzioniDistribuite { get; set; }

            /// <summary>
            /// Decide se non disegnare lo sforzo normale.
            /// </summary>
            public bool NascondiSollecitazioniN { get; set; }

            /// <summary>
            /// Decide se non disegnare il taglio.
            /// </summary>
            public bool NascondiSollecitazioniT { get; set; }

            /// <summary>
            /// Decide se non disegnare il momento flettente.
            /// </summary>
            public bool NascondiSollecitazioniM { get; set; }
        }
    }
}
