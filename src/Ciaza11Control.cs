/*
 * A Windows Forms control that hosts the eight pages of an examination form. It wires their events
 * together, links the embryo selectors across pages, and binds those selectors to lists in the
 * data module. It also works out the risk figures shown on Page7 and a CRL-based date shown on
 * Page3. The risk methods share the Risk* fields. They must run in the order calcMAhh, calcMAsn,
 * calcMANT, calcMANTNB (which calls calcMANTNBhh), because each step reads fields the earlier ones
 * wrote.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Lormebex;
using Lormebex.Printing;
using Lormebex.Common;
using Lormebex.Statistics;
using Lormebex.Ciaza.Ciaza11;
using System.Globalization;

namespace Lormebex.Ciaza.Ciaza11
{
	#region Class Ciaza11Control
	/// <summary>
	/// Summary description for Ciaza11Control.
	/// </summary>
	public class Ciaza11Control : UserControl, IAbstractControl, IDataControl
	{
		private System.ComponentModel.Container components = null;
		public Page3 Page3;
		public Page2 Page2;
		public Page4 Page4;
		public Page5 Page5;
		public Page6 Page6;
		public Page1 Page1;
		public Page7 Page7;
		public Lormebex.Common.PageSuma PageSuma;
		
		private Ciaza11DataModule data;

		public double wiekPacjent;
		/// <summary>
		/// These fields hold probabilities, the reciprocal of the "1/N" denominators shown on
		/// Page7. The three MANT fields use -1 to mean no value could be computed.
		/// </summary>
		public double RiskMAsn;
		public double RiskMANTsn;
		public double RiskMANTNBsn;
		public double RiskMAhh;
		public double RiskMANThh;
		public double RiskMANTNBhh;

		/// <summary>
		/// Unlike the Risk* fields, oldNT holds a denominator. calcMANT writes it and calcMANTNB
		/// reads it back.
		/// </summary>
		private double oldNT;
		private double oldNB;
	
		public Ciaza11Control()
		{
			InitializeComponent();

			Page1 = new Page1();
			Page6 = new Page6();
			Page5 = new Page5();
			Page2 = new Page2();
			Page3 = new Page3();
			Page4 = new Page4();
			Page7 = new Page7();
			this.PageSuma = new PageSuma();
						
			// Many inputs are routed to CRL_TextChanged, so any of them recomputes the whole risk
			// chain and the CRL date.
			Page1.PlodIloscChanged += new PlodIloscChanged(Page1_PlodIloscChanged);
			Page1.CiazaNumerChanged += new CiazaNumerChanged(this.Page1_CiazaNumerChanged);
			
			
			
			Page4.DlugoscSzyjki.TextChanged += new EventHandler(DlugoscSzyjki_TextChanged);
			Page7.Load += new EventHandler(Page7_Load);
			
			Page3.CRL.TextChanged += new EventHandler(CRL_TextChanged);
			Page3.NT.TextChanged += new EventHandler(NT_TextChanged);
			Page3.radioButton4.CheckedChanged += new EventHandler(radioButton4_CheckedChanged);
			Page3.KoszNosowaCheck.CheckedChanged	 += new EventHandler(KoszNosowaCheck_CheckedChanged);
			Page7.CheckBoxTrisWywiad.CheckedChanged += new EventHandler(CheckBoxTrisWywiad_CheckedChanged);

			// The three embryo selectors form a cycle of NextSelector links: Page3 to Page5, Page5
			// to Page7, and Page7 back to Page3.
			Page3.ZarodekSelector.NextSelector = Page5.Zarodek2Selector;
			Page5.Zarodek2Selector.NextSelector = Page7.ZarodekSelector;
			Page7.ZarodekSelector.NextSelector = Page3.ZarodekSelector;
			
			// The Page7 combo box index is passed to the Util NT and nasal-bone calculations, so a
			// change reruns the full chain.
			Page7.comboBox1.SelectedIndexChanged += new EventHandler(CheckBoxTrisWywiad_CheckedChanged);

			Page1.WiekCiazowy.TextChanged +=new EventHandler(CRL_TextChanged);
			Page3.checkBox16.CheckedChanged +=new EventHandler(CRL_TextChanged);
			Page3.checkBox18.CheckedChanged +=new EventHandler(CRL_TextChanged);
			Page3.checkBox20.CheckedChanged +=new EventHandler(CRL_TextChanged);
			Page3.checkBox22.CheckedChanged +=new EventHandler(CRL_TextChanged);
			Page3.checkBox23.CheckedChanged +=new EventHandler(CRL_TextChanged);
			Page3.checkBox24.CheckedChanged +=new EventHandler(CRL_TextChanged);
			

			Page1.OnObliczWiek +=new OnObliczWiek(Page1_OnObliczWiek);
	        
	        Page1.groupBoxOpcjeBadania.Visible = true;
	     
		}
		
		private void Page1_PlodIloscChanged( Page1 page1 )
		{
			Page1_setMultiplikators(page1.checkBoxCiazaMnoga.Checked);
		}
		
		/// <summary>
		/// Pushes the multiple-pregnancy flag to every page except Page1 and Page2. For a single
		/// pregnancy it trims both the embryo selector and the flow selector by selecting the last
		/// item and pressing minus. Each loop ends only once MaxItems drops to 1 or less.
		/// </summary>
		public void Page1_setMultiplikators(bool ciazaMnoga) {
						
			ItemSelector zars = Page3.ZarodekSelector;
			Page3.CiazaMnoga = ciazaMnoga;
			Page4.CiazaMnoga = ciazaMnoga;
			Page5.CiazaMnoga = ciazaMnoga;
			Page6.CiazaMnoga = ciazaMnoga;
			Page7.CiazaMnoga = ciazaMnoga;
			
			while(zars.MaxItems > 1 && !ciazaMnoga) {
				zars.CurrentItem = zars.MaxItems;
				zars.MinusButton_Click(null, null);
			}
			
			zars = Page4.PrzeplywyPlodu.PrzeplywySelector;
			while(zars.MaxItems > 1 && !ciazaMnoga) {
				zars.CurrentItem = zars.MaxItems;
				zars.MinusButton_Click(null, null);
			}
			
		}
		

		
		
		
		private void Page1_OnObliczWiek( Page1 page1 )
		{
			setWiek();
			CRL_TextChanged(null, null);
		}
		
		/// <summary>
		/// Pages and names are parallel arrays of eight entries matched by index. Page5 comes
		/// before Page4 here, so "Ocena serca" labels Page5.
		/// </summary>
		public Control[] GetPages()
		{
			return new Control[]{ 
				Page1, 
				Page2,
				Page3,
				Page5,
				Page4,
				Page6,
				Page7,
				PageSuma
			};
		}
		
		public string[] GetNames()
		{
			return new string[]{ 
				"Dane badania",
				"Budowa macicy", 
				"Ocena zarodka",	 
				"Ocena serca",
				"Ocena przydatków i sz. m.",
				"Wykresy",
				"Trisomia", PageSuma.tytul
			};
		}
		
		public void ConnectData(AbstractDataModule data)
		{
			// Page3, Page5 and Page7 all bind to the same ZARODKI_KEY list, so they step through
			// the same embryo records.
			Page3.ZarodekSelector.Connect(Page3, typeof(ZarodekDataModule), data, (DataList)data[Ciaza11DataModule.ZARODKI_KEY]);
			Page3.KosmowkaSelector.Connect(Page3.Kosmowka, typeof(KosmowkaDataModule), data, (DataList)data[Ciaza11DataModule.KOSMOWKI_KEY]);
			Page4.PrzeplywyPlodu.PrzeplywySelector.Connect(Page4.PrzeplywyPlodu, typeof(PlodDataModule), data, (DataList)data[Ciaza11DataModule.PLODY_KEY]);
			Page5.Zarodek2Selector.Connect(Page5, typeof(ZarodekDataModule), data, (DataList)data[Ciaza11DataModule.ZARODKI_KEY]);
			Page7.ZarodekSelector.Connect(Page7, typeof(ZarodekDataModule), data, (DataList)data[Ciaza11DataModule.ZARODKI_KEY]);

			// The "as" cast leaves data null for any other module type, and setWiek later indexes
			// data.
			this.data = data as Ciaza11DataModule;
			// The multiple-pregnancy checkbox is derived from the stored data: more than one
			// embryo record means a multiple pregnancy.
			Page1.checkBoxCiazaMnoga.Checked = Page3.ZarodekSelector.MaxItems > 1;
			Page1_setMultiplikators(Page3.ZarodekSelector.MaxItems > 1);
			
		}

		/// <summary>
		/// Computes the patient's age in years at the exam date from the date stored under
		/// WIEK_KEY. If the two years differ by one or less, the age is forced to 1. Otherwise the
		/// day count is divided by 365.25, so 10957.5 days gives 30.0.
		/// </summary>
		public void setWiek()
		{
			//wiek matki
			DateTime dw = Convert.ToDateTime(((Lormebex.Common.DaneOsoboweDataModule)data[Lormebex.MainDataModule.DANE_OSOBOWE_KEY])[Common.DaneOsoboweDataModule.WIEK_KEY]);
			DateTime db = Page1.Opis.DataBadania.Value;
			if(db.Year-dw.Year <=1) {
				wiekPacjent = 1;
			} else {
				TimeSpan ts = db.Subtract(dw);
				wiekPacjent = ts.TotalDays/365.25;
			}
		}


		#region Component Designer generated code
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#endregion
		/// <summary>
		/// Restores the last-period date remembered for the chosen pregnancy number. An unknown
		/// number leaves the date picker unchanged.
		/// </summary>
		private void Page1_CiazaNumerChanged(Page1 page1)
		{
			if(page1.nrCiazy2DataMiesiaczki != null)
			{
				int NrCiazy = Convert.ToInt32(page1.CiazaNumer.Value);
				if(page1.nrCiazy2DataMiesiaczki.ContainsKey(NrCiazy))
				{
					page1.OstatniaMiesiaczka.Value = (DateTime)page1.nrCiazy2DataMiesiaczki[NrCiazy];
				}
			}
		}
		#region old code
		private void InitializeComponent()
		{
			// 
			// Ciaza11Control
			// 
			this.Name = "Ciaza11Control";
			this.Size = new System.Drawing.Size(664, 600);
		}
		#endregion
		/// <summary>
		/// Plots one point on the Page6 chart at the parsed cervix length, with its y value taken
		/// from the chart's own getVal. Old points are cleared first and the control is invalidated
		/// to redraw. Empty or unparsable text leaves the chart as it was.
		/// </summary>
		private void DlugoscSzyjki_TextChanged(object sender, EventArgs e)
		{
			string dlugoscSzyjki = Page4.DlugoscSzyjki.Text;
			double dlugoscSzyjkiVal;
			if(!dlugoscSzyjki.Equals("") && double.TryParse(dlugoscSzyjki, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dlugoscSzyjkiVal)) {
				double value =  Page6.WykresRisk.getVal(dlugoscSzyjkiVal);
		
		        Page6.WykresRisk.ClearPoints();
		        Page6.WykresRisk.InsertPoint(new PointF((float)dlugoscSzyjkiVal,(float)value),"Ryzyko",0);
		        Page6.wykresRiskControl.Invalidate();
			}
		}

		
		public double riskMAhh {
			get { return RiskMAhh;}
			set { RiskMAhh = value;}
		}
		public double riskMANThh {
			get { return RiskMANThh;}
			set { RiskMANThh = value;}
		}
		public double riskMANTNBhh {
			get { return RiskMANTNBhh;}
			set { RiskMANTNBhh = value;}
		}
		
		public double riskMAsn {
			get { return RiskMAsn;}
			set { RiskMAsn = value;}
		}
		public double riskMANTsn{
			get { return RiskMANTsn;}
			set { RiskMANTsn = value;}
		}
		public double riskMANTNBsn {
			get { return RiskMANTNBsn;}
			set { RiskMANTNBsn = value;}
		}
		
		
		/// <summary>
		/// Stores 1/riskMA as a probability and adds 0.0075 when the history box is checked, then
		/// shows the inverse. Example: riskMA 250 gives 0.004 plus 0.0075 = 0.0115, which displays
		/// as "1/87".
		/// </summary>
		public void calcMAsn() {
		 	double riskMA = Util.calcMA11sn(wiekPacjent,Page1.Weeks);
		 	riskMAsn = 1/riskMA;
		 	
			 if(Page7.CheckBoxTrisWywiad.Checked) {
		 		riskMAsn += 0.0075;
		 	}
		 	riskMA = 1/riskMAsn;
		 	Page7.textMAsn.Text = "1/" + Math.Round(riskMA,0);
		 	calcMA13();
		 	calcMA18();
		}
		
		public void calcMA13() {
		 	double riskMA = Util.calcMA11snTrisomia13(wiekPacjent,Page1.Weeks);
		 	Page7.textBoxMaTri13.Text = "1/" + Math.Round(riskMA,0);
		}
		
		public void calcMA18() {
		 	double riskMA = Util.calcMA11snTrisomia18(wiekPacjent,Page1.Weeks);
		 	Page7.textBoxMaTr18.Text = "1/" + Math.Round(riskMA,0);
		}
		
		
		/// <summary>
		/// Same as calcMAsn but uses the age-only Util curve. The shown denominator is clamped to
		/// at least 1, so a probability above 1 displays as "1/1".
		/// </summary>
		public void calcMAhh() 
		{
		 	double riskMA = Util.calcMA11hh(wiekPacjent);
		 	riskMAhh = 1/riskMA;
		 	
			if(Page7.CheckBoxTrisWywiad.Checked) {
		 		riskMAhh += 0.0075;
		 	}
		 	riskMA = 1/riskMAhh;
		 	if(riskMA<1) riskMA = 1;
		 	Page7.textMAhh.Text = "1/" + Math.Round(riskMA,0);
		}
		
		public void setLabelWe() {
			Page7.labelWe.Text = "Wiek matki = " + Math.Floor(wiekPacjent) +" lat\n" +
					"Wiek płodu = " + Page1.WiekCiazowy.Text + "\n" +
					"CRL = " + Page3.CRL.Text + " mm\n" +
					"NT = " + Page3.NT.Text + " mm\n";
			if(Page3.radioButton4.Checked) {
				Page7.labelWe.Text += "Kość nosowa: widoczna";
			}
			else {
				Page7.labelWe.Text += "Kość nosowa: niewidoczna";
			}
		}
		
		/// <summary>
		/// Needs both CRL and NT to parse with the invariant culture. riskMAhh and riskMAsn must
		/// already be current, because they are multiplied by the NT factor here. oldNT uses
		/// Util.calcNT, while the two stored fields use the FMF variant with the combo box index.
		/// </summary>
		public void calcMANT() {
			string crlText = Page3.CRL.Text;
			string ntText = Page3.NT.Text;
			double crl, nt;
			if(!ntText.Equals("") && !crlText.Equals("") && double.TryParse(crlText, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out crl) && double.TryParse(ntText, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out nt)) {
		 		double riskNT = Util.calcNT(crl, nt);
		 		
		 		oldNT = riskNT*riskMAsn;
		 		oldNT = 1/oldNT;
		 		Page7.textBox1.Text = "1/" + Math.Round(oldNT,0);
		 		
		 		riskNT = Util.calcNT_FMF(crl,nt, Page7.comboBox1.SelectedIndex);
		 		double riskMANT = riskNT*RiskMAhh;
		 		riskMANThh = riskMANT;
		 		riskMANT = 1/riskMANT;
		 		Page7.textMANThh.Text = "1/" + Math.Round(riskMANT,0);
		 		
		 		riskMANT = riskNT*RiskMAsn;
		 		riskMANTsn = riskMANT;
		 		riskMANT = 1/riskMANT;
		 		if(riskMANT<1) riskMANT = 1;
		 		Page7.textMANTsn.Text = "1/" + Math.Round(riskMANT,0);
		 		
			}
			else {
				// On missing or bad input the -1 sentinels make calcMANTNB and calcMANTNBhh blank
				// their outputs too.
				Page7.textBox1.Text = "";
		 		Page7.textMANTsn.Text = "";
		 		riskMANTsn = -1;
		 		Page7.textMANThh.Text = "";
		 		riskMANThh = -1;
			}
		}
		
		private void Page7_Load(object sender, EventArgs e)
		{
			calcMAhh();
			calcMAsn();
			calcMANT();
			calcMANTNB();
		}
		
		private void NT_TextChanged(object sender, EventArgs e)
		{
			calcMANT();
			calcMANTNB();
		}
		private void radioButton4_CheckedChanged(object sender, EventArgs e)
		{
			calcMANTNB();
		}
		
		/// <summary>
		/// Blanks the nasal-bone results when the nasal-bone box is off or RiskMANTsn is -1. A
		/// non-negative RiskMANTsn means calcMANT last parsed these same CRL and NT texts, which is
		/// what the double.Parse calls below rely on.
		/// </summary>
		public void calcMANTNB() {
			setLabelWe();
			bool noseBone = Page3.radioButton4.Checked;
			double riskMANT = RiskMANTsn;
			if( (!Page3.KoszNosowaCheck.Checked) ||
			    riskMANT <0) {
			    Page7.textMANTNBsn.Text = "";
			    Page7.textBox2.Text = "";
			    riskMANTNBsn = -1;
			    
			    calcMANTNBhh();
			    
				return;
			}
			string crlText = Page3.CRL.Text;
			string ntText = Page3.NT.Text;
			if(!ntText.Equals("") && !crlText.Equals("")) {
				double crl = double.Parse(crlText, CultureInfo.InvariantCulture);
				double nt = double.Parse(ntText, CultureInfo.InvariantCulture);
				double riskNB = Util.calcNB( crl, nt, noseBone, Page7.comboBox1.SelectedIndex);
				
				// The old figure turns the oldNT denominator back into a probability and scales it
				// by 0.47 if the bone is visible or 142 if not. Example: oldNT 300 with no bone
				// gives 142/300 = 0.473, shown as "1/2".
				oldNB = 1/oldNT;
				if(noseBone) oldNB *= 0.47;
				else	     oldNB *= 142;
				
				oldNB = 1/oldNB;
				Page7.textBox2.Text = "1/" + Math.Round(oldNB,0);
			
				riskMANT *= riskNB;
				
				riskMANTNBsn = riskMANT;
				riskMANT = 1/riskMANT;
				if(riskMANT<1) riskMANT = 1;
				Page7.textMANTNBsn.Text = "1/" + Math.Round(riskMANT,0);
				
				
				calcMANTNBhh();
			}
		}
		/// <summary>
		/// Scales the stored probability by the same fixed 0.47 or 142 factors, not by Util.calcNB.
		/// Example: 0.002 with the bone not visible gives 0.284, shown as "1/4".
		/// </summary>
		public void calcMANTNBhh() {

			bool noseBone = Page3.radioButton4.Checked;
			double riskMANT = RiskMANThh;
			if( (!Page3.KoszNosowaCheck.Checked) ||
			    riskMANT <0) {
			    Page7.textMANTNBhh.Text = "";
			    riskMANTNBhh = -1;
			    
				return;
			}
			if(noseBone) riskMANT *= 0.47;
			else	     riskMANT *= 142;
			
			riskMANTNBhh = riskMANT;
			riskMANT = 1/riskMANT;
			if(riskMANT<1) riskMANT = 1;
			Page7.textMANTNBhh.Text = "1/" + Math.Round(riskMANT,0);			
		}
		private void KoszNosowaCheck_CheckedChanged(object sender, EventArgs e)
		{
			calcMANTNB();
		}
		private void CheckBoxTrisWywiad_CheckedChanged(object sender, EventArgs e)
		{
			calcMAhh();
			calcMAsn();
			calcMANT();
			calcMANTNB();
		}

		

		
		/// <summary>
		/// Keeps Page7's current embryo aligned with Page3 and steps Page5's selector the same way.
		/// </summary>
		private void ZarodekSelector_AfterLeftClicked(int currentItem, int oldItem)
		{
			Page7.ZarodekSelector.CurrentItem = Page3.ZarodekSelector.CurrentItem;
			Page5.Zarodek2Selector.LeftButton_Click(null, null);
		}

		private void ZarodekSelector_AfterRightClicked(int currentItem, int oldItem)
		{
			Page7.ZarodekSelector.CurrentItem = Page3.ZarodekSelector.CurrentItem;
			Page5.Zarodek2Selector.RightButton_Click(null, null);
		}

		private void ZarodekSelector_AfterLeftClicked1(int currentItem, int oldItem)
		{
			Page3.ZarodekSelector.LeftButton_Click(null, null);
			Page5.Zarodek2Selector.LeftButton_Click(null, null);
		}

		private void ZarodekSelector_AfterRightClicked1(int currentItem, int oldItem)
		{
			Page3.ZarodekSelector.RightButton_Click(null, null);
			Page5.Zarodek2Selector.RightButton_Click(null, null);
		}

		private void ZarodekSelector_PlusClicked(int currentItem, int oldItem)
		{
			Page7.ZarodekSelector.MaxItems = Page3.ZarodekSelector.MaxItems;
			Page7.ZarodekSelector.CurrentItem = Page3.ZarodekSelector.CurrentItem;
		}

		/// <summary>
		/// After the risk chain, FunHelp.sumaWeek is used as X = day total and Y = entry count, so
		/// X/Y is an integer-divided average. A zero total blanks the date.
		/// </summary>
		private void CRL_TextChanged(object sender, EventArgs e)
		{
			calcMAhh();
			calcMAsn();
			calcMANT();
			calcMANTNB();
			
			
			Point crlSuma = FunHelp.sumaWeek(Page3.CRLPanel);
			int crlSumaII = crlSuma.X;
			if(crlSumaII==0) {
				Page3.TerminCRL.Text = "";
			} else {
				Point iloscTygodni = FunHelp.getWeekDayFromTextPlus(Page1.WiekCiazowy.Text);
				
				//brak wieku ciążowego -> 266 dni
				if(iloscTygodni.X < 0) {
					// Without a gestational age, the date is 266 days from today less the
					// CRL-based day count averaged over crlSuma.Y entries.
					DateTime termin = DateTime.Now.AddDays(266).AddDays(-crlSumaII/crlSuma.Y);
					Page3.TerminCRL.Text = termin.ToShortDateString();
				} else {
					
					// With a gestational age, the offset is the averaged CRL days minus the
					// entered age in days. The Naegele date is moved back by that offset. Example:
					// a 168/2 = 84 day average against 12 weeks 0 days (84 days) leaves the
					// Naegele date unchanged. An 88 day average moves it 4 days earlier.
					int iloscDniCrl = iloscTygodni.X*7+iloscTygodni.Y;
					iloscDniCrl = crlSumaII/crlSuma.Y - iloscDniCrl;
				
					if(Page1.NaegelTermin.Text=="") {
						Page3.TerminCRL.Text = "";
					} else {
						DateTime nt = Convert.ToDateTime(Page1.NaegelTermin.Text);
					
						Page3.TerminCRL.Text = nt.AddDays(-iloscDniCrl).ToShortDateString();
					}					
				}
			}
		}
		
	}
	#endregion
}
