/*
 * Tests drive Ciaza11Control through its pages as a user would, then check the texts, positions
 * and lists they expect. Badanie does the host's part: it sets the birth date and the last period
 * for pregnancy 2, optionally adds embryos, and then calls ConnectData. Trisomia builds on it by
 * setting the exam date and age, clicking "Oblicz wiek", then typing CRL and NT. The last tests
 * call Util, FunHelp and Wykres directly.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Lormebex;
using Lormebex.Common;
using Lormebex.Statistics;
using Lormebex.Ciaza.Ciaza11;
using Xunit;

public class Ciaza11Tests
{
	/// <summary>
	/// xUnit makes a new class instance for each test, so every test starts from fresh data.
	/// </summary>
	Ciaza11DataModule data = new Ciaza11DataModule();

	// The host's part, as example/Program.cs does it: born 1991-06-01, pregnancy 2 began 2026-03-02.
	Ciaza11Control Badanie(int zarodki = 0)
	{
		((AbstractDataModule)data[MainDataModule.DANE_OSOBOWE_KEY])[DaneOsoboweDataModule.WIEK_KEY] = new DateTime(1991, 6, 1);
		// Embryos are added before ConnectData, so the selectors open on "1/n" and multiple
		// pregnancy starts checked.
		for(int i = 0; i < zarodki; i++) Lista(Ciaza11DataModule.ZARODKI_KEY).Add(new ZarodekDataModule());
		Ciaza11Control c = new Ciaza11Control();
		c.Page1.nrCiazy2DataMiesiaczki = new Hashtable { { 2, new DateTime(2026, 3, 2) } };
		c.ConnectData(data);
		return c;
	}

	// The exam: on 2026-06-01 at 12+0 weeks, CRL 60 mm.
	Ciaza11Control Trisomia(string nt)
	{
		Ciaza11Control c = Badanie();
		// The date and age are set before the click so the age is taken on the exam date: born
		// 1991-06-01, the mother is 35 on 2026-06-01.
		c.Page1.Opis.DataBadania.Value = new DateTime(2026, 6, 1);
		c.Page1.WiekCiazowy.Text = "12+0";
		Klik(c.Page1, "Oblicz wiek");
		c.Page3.CRL.Text = "60";
		c.Page3.NT.Text = nt;
		return c;
	}

	DataList Lista(string klucz)
	{
		return (DataList)data[klucz];
	}

	static void Klik(Control c, string tekst)
	{
		// Single throws unless exactly one direct child button has this text; an ItemSelector's
		// four buttons are its direct children.
		c.Controls.OfType<Button>().Single(b => b.Text == tekst).PerformClick();
	}

	static void Pozycje(string pozycja, Ciaza11Control c)
	{
		// The three embryo selectors form one ring, so all of them must show the same
		// "current/count".
		Assert.All(new[] { c.Page3.ZarodekSelector, c.Page5.Zarodek2Selector, c.Page7.ZarodekSelector },
			s => Assert.Equal(pozycja, s.CurrentItem + "/" + s.MaxItems));
	}

	static string Teksty(params TextBox[] pola)
	{
		// Empty boxes still add their separator, so three empty texts join to "  ".
		return string.Join(" ", pola.Select(t => t.Text));
	}

	[Fact]
	public void PagesAndTheirTitles()
	{
		Ciaza11Control c = Badanie();
		Assert.Equal(new[] { "Dane badania", "Budowa macicy", "Ocena zarodka", "Ocena serca", "Ocena przydatków i sz. m.", "Wykresy", "Trisomia", "Podsumowanie" }, c.GetNames());
		// Page5 comes before Page4 here, in the same order as the titles.
		Assert.Equal(new Control[] { c.Page1, c.Page2, c.Page3, c.Page5, c.Page4, c.Page6, c.Page7, c.PageSuma }, c.GetPages());
	}

	[Fact]
	public void ConnectShowsOneRecordAtATime()
	{
		Ciaza11Control c = Badanie(2);
		Assert.True(c.Page1.checkBoxCiazaMnoga.Checked);
		Pozycje("1/2", c);
		c.Page3.CRL.Text = "60";
		c.Page7.CheckBoxTrisWywiad.Checked = true;
		Klik(c.Page3.ZarodekSelector, ">");
		Assert.Equal("", c.Page3.CRL.Text);
		// CheckBoxTrisWywiad has no Name, so it is not a record field and stays checked when the
		// record changes, while CRL follows the record.
		Assert.True(c.Page7.CheckBoxTrisWywiad.Checked);
		c.Page3.CRL.Text = "45";
		Klik(c.Page3.ZarodekSelector, "<");
		Assert.Equal("60", c.Page3.CRL.Text);
		Assert.Equal("45", ((AbstractDataModule)Lista(Ciaza11DataModule.ZARODKI_KEY)[1])["CRL"]);
	}

	[Fact]
	public void EmptyDataGetsOneRecordInEachList()
	{
		Ciaza11Control c = Badanie();
		Assert.False(c.Page1.checkBoxCiazaMnoga.Checked);
		Assert.All(new[] { Ciaza11DataModule.ZARODKI_KEY, Ciaza11DataModule.KOSMOWKI_KEY, Ciaza11DataModule.PLODY_KEY }, k => Assert.Single(Lista(k)));
	}

	[Fact]
	public void SelectorRingMovesAllThreePages()
	{
		Ciaza11Control c = Badanie(2);
		c.Page3.CRL.Text = "1";
		// "+" adds record 3 and moves the whole ring to 3/3. Record 1 holds "1", and record 3 then
		// gets "3".
		Klik(c.Page5.Zarodek2Selector, "+");
		Pozycje("3/3", c);
		c.Page3.CRL.Text = "3";
		Klik(c.Page7.ZarodekSelector, "<");
		Pozycje("2/3", c);
		// "-" removes the blank record 2, leaving ["1", "3"]; the position becomes min(2, 2) = 2,
		// so record "3" is shown.
		Klik(c.Page7.ZarodekSelector, "-");
		Pozycje("2/2", c);
		Assert.Equal("3", c.Page3.CRL.Text);
		Assert.Equal(new object[] { "1", "3" }, Lista(Ciaza11DataModule.ZARODKI_KEY).Cast<Hashtable>().Select(z => z["CRL"]));
	}

	[Fact]
	public void SinglePregnancyKeepsOneEmbryoAndOneFetus()
	{
		Ciaza11Control c = Badanie(3);
		Klik(c.Page4.PrzeplywyPlodu.PrzeplywySelector, "+");
		c.Page1.checkBoxCiazaMnoga.Checked = false;
		Assert.Single(Lista(Ciaza11DataModule.ZARODKI_KEY));
		Assert.Single(Lista(Ciaza11DataModule.PLODY_KEY));
		Pozycje("1/1", c);
		Assert.False(c.Page3.ZarodekSelector.Visible || c.Page4.PrzeplywyPlodu.PrzeplywySelector.Visible);
		c.Page1.checkBoxCiazaMnoga.Checked = true;
		Assert.True(c.Page3.KosmowkaSelector.Visible && c.Page7.ZarodekSelector.Visible);
	}

	[Fact]
	public void MothersAgeOnTheExamDate()
	{
		Ciaza11Control c = Trisomia("");
		Assert.Equal(35, Math.Floor(c.wiekPacjent));
		Assert.StartsWith("Wiek matki = 35 lat\nWiek płodu = 12+0\nCRL = 60 mm", c.Page7.labelWe.Text);
	}

	[Fact]
	public void AgeRisksAndHistory()
	{
		Ciaza11Control c = Trisomia("");
		// For age 35 the live-birth formula gives about 353.6, shown as 1/354.
		Assert.Equal("1/247 1/354 1/990 1/2474", Teksty(c.Page7.textMAsn, c.Page7.textMAhh, c.Page7.textBoxMaTr18, c.Page7.textBoxMaTri13));
		c.Page7.CheckBoxTrisWywiad.Checked = true;
		Assert.Equal("1/87 1/97", Teksty(c.Page7.textMAsn, c.Page7.textMAhh));
	}

	[Fact]
	public void NuchalTranslucencyRisks()
	{
		Ciaza11Control c = Trisomia("3.5");
		Assert.Equal("1/15 1/7 1/9", Teksty(c.Page7.textBox1, c.Page7.textMANTsn, c.Page7.textMANThh));
		c.Page3.NT.Text = "1.5";
		Assert.Equal("1/839 1/1466 1/2095", Teksty(c.Page7.textBox1, c.Page7.textMANTsn, c.Page7.textMANThh));
		c.Page3.NT.Text = "1.5x";
		// NT that does not parse empties all three boxes, which join to two spaces.
		Assert.Equal("  ", Teksty(c.Page7.textBox1, c.Page7.textMANTsn, c.Page7.textMANThh));
	}

	[Fact]
	public void NasalBoneRisksByEthnicOrigin()
	{
		Ciaza11Control c = Trisomia("1.5");
		c.Page3.KoszNosowaCheck.Checked = true;
		Assert.Equal("1/6 1/47 1/15", Teksty(c.Page7.textBox2, c.Page7.textMANTNBsn, c.Page7.textMANTNBhh));
		c.Page7.comboBox1.SelectedIndex = 1;
		Assert.Equal("1/192", c.Page7.textMANTNBsn.Text);
		c.Page3.NT.Text = "";
		Assert.Equal("     ", Teksty(c.Page7.textBox1, c.Page7.textMANTsn, c.Page7.textMANThh, c.Page7.textBox2, c.Page7.textMANTNBsn, c.Page7.textMANTNBhh));
	}

	[Fact]
	public void UtilRules()
	{
		Assert.Equal(Util.calcMA11hh(40), Util.calcMA11sn(40, 0));
		Assert.Equal(new[] { 0.12, 5.6, 38, 69 }, new[] { 1.2, 2.5, 3.5, 6 }.Select(nt => Math.Round(Util.calcNT_FMF(60, nt, 0), nt < 2 ? 2 : nt < 3 ? 1 : 0)));
		// At CRL 84 the 95th centile is 2.7 mm; 2.7 is not above it, so the normal-range ratio
		// applies.
		Assert.Equal(0.282 / 0.956, Util.calcNT(84, 2.7));
		// At CRL 60 the centile is about 2.33 mm; 3.0 is above it and below 3.5, so the band is
		// 2.7, with the rate 0.05 of index 2.
		Assert.Equal(0.312 / (1 - 0.05 * 2.7 / 1.6), Util.calcNB(60, 3.0, true, 2), 9);
		// 5.5 is not below 5.5, so it falls into the top band, 15.
		Assert.Equal(0.688 / (0.022 * 15 / 1.6), Util.calcNB(60, 5.5, false, 0), 9);
	}

	[Fact]
	public void PregnancyNumberGivesLastPeriodAndNaegeleDate()
	{
		Ciaza11Control c = Badanie();
		Assert.Equal("", c.Page1.NaegelTermin.Text);
		c.Page1.CiazaNumer.Value = 2;
		Assert.Equal(new DateTime(2026, 3, 2), c.Page1.OstatniaMiesiaczka.Value);
		Assert.Equal(new DateTime(2026, 12, 7).ToShortDateString(), c.Page1.NaegelTermin.Text);
		c.Page1.CiazaNumer.Value = 3;
		// Pregnancy 3 has no entry in the table, so the last period keeps its value.
		Assert.Equal(new DateTime(2026, 3, 2), c.Page1.OstatniaMiesiaczka.Value);
	}

	[Fact]
	public void CrlDueDate()
	{
		Ciaza11Control c = Badanie();
		c.Page1.CiazaNumer.Value = 2;
		c.Page1.WiekCiazowy.Text = "12+0";
		c.Page3.CRL.Text = "60";
		Assert.Equal("12+2", c.Page3.CRLPanel.Controls[0].Text);
		// The expected date is the Naegele date moved earlier by CRL days minus the stated age: 86
		// − 84 = 2 days gives 2026-12-05, and 80 − 79 = 1 day gives 2026-12-06.
		Assert.Equal(new DateTime(2026, 12, 5).ToShortDateString(), c.Page3.TerminCRL.Text);
		c.Page1.WiekCiazowy.Text = "11+2";
		c.Page3.CRL.Text = "48.8";
		Assert.Equal(new DateTime(2026, 12, 6).ToShortDateString(), c.Page3.TerminCRL.Text);
		c.Page1.WiekCiazowy.Text = "";
		// With no stated age, the expected date is today + 266 − 80, where 80 is the CRL age in
		// days.
		Assert.Equal(DateTime.Now.AddDays(266 - 80).ToShortDateString(), c.Page3.TerminCRL.Text);
		c.Page3.CRL.Text = "";
		Assert.Equal("", c.Page3.TerminCRL.Text);
	}

	[Fact]
	public void WeeksAndDaysParsing()
	{
		Assert.Equal(new Point(11, 2), FunHelp.getWeekDayFromTextPlus("11+2"));
		Assert.Equal(new Point(12, 0), FunHelp.getWeekDayFromTextPlus("12"));
		Assert.Equal(-1, FunHelp.getWeekDayFromTextPlus("").X);
		Assert.Equal(-1, FunHelp.getWeekDayFromTextPlus("12+x").X);
		Panel panel = new Panel();
		panel.Controls.AddRange(new Control[] { new TextBox { Text = "11+2" }, new TextBox { Text = "12" }, new TextBox() });
		// 11+2 is 79 days and 12 is 84, making 163 over 2 boxes; the empty box is skipped.
		Assert.Equal(new Point(163, 2), FunHelp.sumaWeek(panel));
	}

	[Fact]
	public void CervixLengthMarksRiskOnChart()
	{
		Ciaza11Control c = Badanie();
		c.Page4.DlugoscSzyjki.Text = "15";
		Assert.Equal(new[] { new PointF(15, 4) }, c.Page6.WykresRisk.Punkty);
		c.Page4.DlugoscSzyjki.Text = "10";
		c.Page4.DlugoscSzyjki.Text = "";
		c.Page4.DlugoscSzyjki.Text = "1x";
		// getVal(10) lies halfway between (5, 78) and (15, 4), so it is 41. The "" and "1x"
		// entries that follow must leave that single point in place.
		Assert.Equal(new[] { new PointF(10, 41) }, c.Page6.WykresRisk.Punkty);
		Assert.Equal(new[] { "Ryzyko" }, c.Page6.WykresRisk.Opisy);
	}

	[Fact]
	public void CurveInterpolatesAndKeepsItsEnds()
	{
		Wykres w = new Page6().WykresRisk;
		// x 0 is clamped to the first value, 78; 32.5 lies halfway between (15, 4) and (50, 0.5),
		// giving 2.25; 90 is clamped to 0.5.
		Assert.Equal(new[] { 78, 2.25, 0.5 }, new[] { 0, 32.5, 90 }.Select(x => Math.Round(w.getVal(x), 2)));
	}
}
