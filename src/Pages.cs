/*
 * Holds the data model of the 11–14 week exam and the pages of its control. Ciaza11DataModule adds
 * three empty DataLists, under string keys, to the patient record made by MainDataModule. Each
 * page is a UserControl laid out by FunHelp.Dodaj, which stacks rows top to bottom in the order
 * they are added. Named TextBox, CheckBox and RadioButton controls act as record fields for an
 * ItemSelector, which stores each one's value under its Name. The CiazaMnoga members show or hide
 * the selectors; Page3 turns CRL into an age, and Page6 draws a Wykres curve.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Lormebex.Common;
using Lormebex.Statistics;

namespace Lormebex.Ciaza.Ciaza11
{
	/// <summary>
	/// Each of the three delegates passes the Page1 that raised it, so a handler reads that page's
	/// controls rather than event arguments.
	/// </summary>
	public delegate void PlodIloscChanged(Page1 page1);
	public delegate void CiazaNumerChanged(Page1 page1);
	public delegate void OnObliczWiek(Page1 page1);

	/// <summary>
	/// The exam's data: the patient and the lists of embryos, chorions and fetuses.
	/// </summary>
	public class Ciaza11DataModule : MainDataModule
	{
		/// <summary>
		/// The constructor stores each list under one of these keys; the tests look the lists up by
		/// the same keys.
		/// </summary>
		public const string ZARODKI_KEY = "Zarodki";
		public const string KOSMOWKI_KEY = "Kosmowki";
		public const string PLODY_KEY = "Plody";

		/// <summary>
		/// Each list starts empty; ItemSelector.Connect adds one record to an empty list, so every
		/// list has at least one record after connecting.
		/// </summary>
		public Ciaza11DataModule()
		{
			this[ZARODKI_KEY] = new DataList();
			this[KOSMOWKI_KEY] = new DataList();
			this[PLODY_KEY] = new DataList();
		}
	}

	/// <summary>
	/// The record types add nothing to Hashtable; ItemSelector creates them with
	/// Activator.CreateInstance, so each must keep a parameterless constructor.
	/// </summary>
	public class ZarodekDataModule : AbstractDataModule
	{
	}

	public class KosmowkaDataModule : AbstractDataModule
	{
	}

	public class PlodDataModule : AbstractDataModule
	{
	}

	public class Page1 : UserControl
	{
		public event PlodIloscChanged PlodIloscChanged;
		public event CiazaNumerChanged CiazaNumerChanged;
		public event OnObliczWiek OnObliczWiek;
		public OpisBadania Opis;
		public GroupBox groupBoxOpcjeBadania;
		public CheckBox checkBoxCiazaMnoga;
		public NumericUpDown CiazaNumer;
		public DateTimePicker OstatniaMiesiaczka;
		public TextBox NaegelTermin, WiekCiazowy;
		/// <summary>
		/// Maps a pregnancy number (int) to its last period date (DateTime); the constructor leaves
		/// it null, and the host fills it before ConnectData.
		/// </summary>
		public Hashtable nrCiazy2DataMiesiaczki;

		public Page1()
		{
			// With a null caption the row starts at x 8 with no label, and as the first child it
			// is placed at y 20.
			Opis = FunHelp.Dodaj(this, null, new OpisBadania());
			// The hidden group still takes its 80 pixels, because Dodaj places the next row under
			// the last control's Bottom whatever that control's visibility.
			groupBoxOpcjeBadania = FunHelp.Dodaj(this, null, new GroupBox { Text = "Opcje badania", Size = new Size(600, 80), Visible = false });
			// Rows added to the group are counted within the group, so its first row is at y 20
			// inside it.
			checkBoxCiazaMnoga = FunHelp.Dodaj(groupBoxOpcjeBadania, "Ciąża mnoga", new CheckBox());
			CiazaNumer = FunHelp.Dodaj(groupBoxOpcjeBadania, "Numer ciąży", new NumericUpDown { Minimum = 1 });
			OstatniaMiesiaczka = FunHelp.Dodaj(this, "Ostatnia miesiączka", new DateTimePicker { Format = DateTimePickerFormat.Short });
			NaegelTermin = FunHelp.Dodaj(this, "Termin porodu (Naegele)", new TextBox { ReadOnly = true });
			WiekCiazowy = FunHelp.Dodaj(this, "Wiek ciążowy [tyg+dni]", new TextBox());
			Button oblicz = FunHelp.Dodaj(this, "Wiek matki", new Button { Text = "Oblicz wiek", Width = 100 });

			// Each handler forwards to the page's event through ?.Invoke, so nothing runs when no
			// one has subscribed.
			checkBoxCiazaMnoga.CheckedChanged += (s, e) => PlodIloscChanged?.Invoke(this);
			CiazaNumer.ValueChanged += (s, e) => CiazaNumerChanged?.Invoke(this);
			oblicz.Click += (s, e) => OnObliczWiek?.Invoke(this);
			// The Naegele date is 280 days after the last period: 2026-03-02 gives 2026-12-07. It
			// is set only when the date changes, so the box stays empty until then.
			OstatniaMiesiaczka.ValueChanged += (s, e) => NaegelTermin.Text = OstatniaMiesiaczka.Value.AddDays(280).ToShortDateString();
		}

		// The gestational age in weeks, 0 when WiekCiazowy does not parse.
		public double Weeks
		{
			get
			{
				Point p = FunHelp.getWeekDayFromTextPlus(WiekCiazowy.Text);
				// "11+2" gives 11 + 2/7 ≈ 11.29 weeks.
				return p.X < 0 ? 0 : p.X + p.Y / 7.0;
			}
		}
	}

	public class Page2 : UserControl
	{
	}

	public class Page3 : UserControl
	{
		public ItemSelector ZarodekSelector, KosmowkaSelector;
		public TextBox CRL, NT, TerminCRL;
		public Panel CRLPanel;
		public CheckBox KoszNosowaCheck, checkBox16, checkBox18, checkBox20, checkBox22, checkBox23, checkBox24;
		public RadioButton radioButton4;
		public GroupBox Kosmowka;

		public Page3()
		{
			ZarodekSelector = FunHelp.Dodaj(this, null, new ItemSelector());
			// Its Name, "CRL", is the key ItemSelector uses in the embryo record; Connect skips
			// controls with an empty Name.
			CRL = FunHelp.Dodaj(this, "CRL [mm]", new TextBox { Name = "CRL" });
			CRLPanel = FunHelp.Dodaj(this, "Wiek wg CRL [tyg+dni]", new Panel { Height = 24 });
			// The computed age sits unnamed inside CRLPanel, so it is never stored in a record;
			// from outside it is read as CRLPanel.Controls[0].
			TextBox wiekCRL = new TextBox { ReadOnly = true };
			CRLPanel.Controls.Add(wiekCRL);
			TerminCRL = FunHelp.Dodaj(this, "Termin porodu wg CRL", new TextBox { ReadOnly = true });
			NT = FunHelp.Dodaj(this, "NT [mm]", new TextBox { Name = "NT" });
			KoszNosowaCheck = FunHelp.Dodaj(this, "Kość nosowa oceniona", new CheckBox { Name = "KoszNosowaCheck" });
			radioButton4 = FunHelp.Dodaj(this, "Kość nosowa", new RadioButton { Name = "radioButton4", Text = "widoczna" });
			// An empty caption, unlike null, still adds a label and aligns the control at x 260.
			// Both radio buttons sit in Page3, so checking one clears the other, while each keeps
			// its own record key.
			FunHelp.Dodaj(this, "", new RadioButton { Name = "radioButton5", Text = "niewidoczna" });
			checkBox16 = FunHelp.Dodaj(this, "Sklepienie czaszki prawidłowe", new CheckBox { Name = "checkBox16" });
			checkBox18 = FunHelp.Dodaj(this, "Sploty naczyniówkowe widoczne", new CheckBox { Name = "checkBox18" });
			checkBox20 = FunHelp.Dodaj(this, "Żołądek widoczny", new CheckBox { Name = "checkBox20" });
			checkBox22 = FunHelp.Dodaj(this, "Pęcherz moczowy widoczny", new CheckBox { Name = "checkBox22" });
			checkBox23 = FunHelp.Dodaj(this, "Powłoki brzuszne zamknięte", new CheckBox { Name = "checkBox23" });
			checkBox24 = FunHelp.Dodaj(this, "Cztery kończyny", new CheckBox { Name = "checkBox24" });
			// The group is its own container, so the chorion selector and the "Polozenie" field
			// are not among Page3's direct children.
			Kosmowka = FunHelp.Dodaj(this, null, new GroupBox { Text = "Kosmówka", Size = new Size(600, 80) });
			KosmowkaSelector = FunHelp.Dodaj(Kosmowka, null, new ItemSelector());
			FunHelp.Dodaj(Kosmowka, "Położenie kosmówki", new TextBox { Name = "Polozenie" });
			// Multiple pregnancy is off at the start, so the selectors start hidden.
			CiazaMnoga = false;

			// The age by CRL (Robinson): days = 8.052·√CRL + 23.73.
			CRL.TextChanged += (s, e) =>
			{
				double crl;
				// The box is cleared first, so text that does not parse leaves it empty.
				wiekCRL.Text = "";
				if(!double.TryParse(CRL.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out crl)) return;
				// CRL 60: 8.052·√60 + 23.73 ≈ 86.1, which rounds to 86 days and shows as "12+2".
				// InvariantCulture makes "48.8" parse with a dot in any locale.
				int dni = (int)Math.Round(8.052 * Math.Sqrt(crl) + 23.73);
				wiekCRL.Text = dni / 7 + "+" + dni % 7;
			};
		}

		public bool CiazaMnoga
		{
			// The property is set-only; one value shows or hides both the embryo and the chorion
			// selector.
			set { ZarodekSelector.Visible = KosmowkaSelector.Visible = value; }
		}
	}

	public class Page4 : UserControl
	{
		public TextBox DlugoscSzyjki;
		public PrzeplywyPloduControl PrzeplywyPlodu;

		public Page4()
		{
			DlugoscSzyjki = FunHelp.Dodaj(this, "Długość szyjki macicy [mm]", new TextBox());
			PrzeplywyPlodu = FunHelp.Dodaj(this, null, new PrzeplywyPloduControl());
			CiazaMnoga = false;
		}

		public bool CiazaMnoga
		{
			// Only the selector is hidden; the flow fields stay visible for the single fetus.
			set { PrzeplywyPlodu.PrzeplywySelector.Visible = value; }
		}
	}

	/// <summary>
	/// The flows of one fetus.
	/// </summary>
	public class PrzeplywyPloduControl : GroupBox
	{
		public ItemSelector PrzeplywySelector;

		public PrzeplywyPloduControl()
		{
			Text = "Przepływy płodu";
			Size = new Size(600, 80);
			PrzeplywySelector = FunHelp.Dodaj(this, null, new ItemSelector());
			FunHelp.Dodaj(this, "PI przewodu żylnego", new TextBox { Name = "PIDV" });
		}
	}

	public class Page5 : UserControl
	{
		public ItemSelector Zarodek2Selector;

		public Page5()
		{
			Zarodek2Selector = FunHelp.Dodaj(this, null, new ItemSelector());
			FunHelp.Dodaj(this, "Czynność serca [/min]", new TextBox { Name = "FHR" });
			CiazaMnoga = false;
		}

		public bool CiazaMnoga
		{
			set { Zarodek2Selector.Visible = value; }
		}
	}

	public class Page6 : UserControl
	{
		// Risk (%) of spontaneous delivery at or before 32 weeks by cervical length in mm (Heath et al. 1998).
		public Wykres WykresRisk = new Wykres(new PointF(5, 78), new PointF(15, 4), new PointF(50, 0.5f));
		public Panel wykresRiskControl = new Panel { Dock = DockStyle.Fill };
		/// <summary>
		/// This is a plain field, unlike the set-only CiazaMnoga of the other pages, so setting it
		/// changes nothing on screen.
		/// </summary>
		public bool CiazaMnoga;

		public Page6()
		{
			Controls.Add(wykresRiskControl);
			wykresRiskControl.Paint += (s, e) =>
			{
				Size r = wykresRiskControl.ClientSize;
				// x spans 0–50 mm and y 0–80 %, leaving margins of 40 and 30 pixels. In a 400×300
				// panel sx = 6.8 and sy = 3, so (15, 4) is drawn at (142, 258).
				float sx = (r.Width - 60) / 50f, sy = (r.Height - 60) / 80f;
				Func<PointF, PointF> xy = p => new PointF(40 + p.X * sx, r.Height - 30 - p.Y * sy);
				// One polyline draws both axes, from the top of the y axis through the origin to
				// the end of the x axis.
				e.Graphics.DrawLines(Pens.Black, new[] { new PointF(40, 10), xy(PointF.Empty), new PointF(r.Width - 10, r.Height - 30) });
				e.Graphics.DrawString("Ryzyko porodu ≤ 32 tyg. [%]", Font, Brushes.Black, 44, 4);
				e.Graphics.DrawString("Długość szyjki [mm]", Font, Brushes.Black, r.Width - 130, r.Height - 26);
				e.Graphics.DrawLines(Pens.Blue, WykresRisk.Krzywa.Select(xy).ToArray());
				// Punkty and Opisy are read by the same index; Wykres inserts into and clears both
				// together.
				for(int i = 0; i < WykresRisk.Punkty.Count; i++)
				{
					PointF p = xy(WykresRisk.Punkty[i]);
					e.Graphics.FillEllipse(Brushes.Red, p.X - 4, p.Y - 4, 8, 8);
					e.Graphics.DrawString(WykresRisk.Opisy[i] + " " + WykresRisk.Punkty[i].Y + "%", Font, Brushes.Red, p.X + 6, p.Y - 16);
				}
			};
		}
	}

	public class Page7 : UserControl
	{
		public ItemSelector ZarodekSelector;
		public CheckBox CheckBoxTrisWywiad;
		public ComboBox comboBox1;
		public TextBox textMAsn, textBoxMaTri13, textBoxMaTr18, textMAhh, textBox1, textMANTsn, textMANThh, textBox2, textMANTNBsn, textMANTNBhh;
		public Label labelWe;

		public Page7()
		{
			ZarodekSelector = FunHelp.Dodaj(this, null, new ItemSelector());
			CheckBoxTrisWywiad = FunHelp.Dodaj(this, "Trisomia w wywiadzie", new CheckBox());
			comboBox1 = FunHelp.Dodaj(this, "Pochodzenie etniczne", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 });
			comboBox1.Items.AddRange(new[] { "kaukaskie", "afrokaraibskie", "azjatyckie" });
			// Index 0 is selected from the start; the three items are in the same order as the
			// three rates calcNB looks up by index.
			comboBox1.SelectedIndex = 0;
			textMAsn = FunHelp.Dodaj(this, "T21, wiek, w badaniu", new TextBox());
			textMAhh = FunHelp.Dodaj(this, "T21, wiek, przy porodzie", new TextBox());
			textBoxMaTr18 = FunHelp.Dodaj(this, "T18, wiek, w badaniu", new TextBox());
			textBoxMaTri13 = FunHelp.Dodaj(this, "T13, wiek, w badaniu", new TextBox());
			textBox1 = FunHelp.Dodaj(this, "T21, wiek + NT (Snijders)", new TextBox());
			textMANTsn = FunHelp.Dodaj(this, "T21, wiek + NT (FMF), w badaniu", new TextBox());
			textMANThh = FunHelp.Dodaj(this, "T21, wiek + NT (FMF), przy porodzie", new TextBox());
			textBox2 = FunHelp.Dodaj(this, "T21, wiek + NT + kość nosowa (Snijders)", new TextBox());
			textMANTNBsn = FunHelp.Dodaj(this, "T21, wiek + NT + kość nosowa, w badaniu", new TextBox());
			textMANTNBhh = FunHelp.Dodaj(this, "T21, wiek + NT + kość nosowa, przy porodzie", new TextBox());
			labelWe = FunHelp.Dodaj(this, "Dane", new Label { Size = new Size(300, 80) });
			// This runs after every row is added, so each result TextBox on the page becomes
			// read-only; labelWe is a Label and is not affected.
			foreach(TextBox t in Controls.OfType<TextBox>()) t.ReadOnly = true;
			CiazaMnoga = false;
		}

		public bool CiazaMnoga
		{
			set { ZarodekSelector.Visible = value; }
		}
	}
}
