// Stands in for the host program, which is not part of this project: it makes the exam's data,
// hands it to the control and shows the control's pages as tabs.
// Example.exe BIRTHDATE [N=LASTPERIOD ...], dates as yyyy-MM-dd.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Lormebex;
using Lormebex.Common;
using Lormebex.Ciaza.Ciaza11;

static class Program
{
	[STAThread]
	static void Main(string[] args)
	{
		Ciaza11DataModule data = new Ciaza11DataModule();
		((DaneOsoboweDataModule)data[MainDataModule.DANE_OSOBOWE_KEY])[DaneOsoboweDataModule.WIEK_KEY] = DateTime.Parse(args[0]);
		Ciaza11Control control = new Ciaza11Control();
		control.Page1.nrCiazy2DataMiesiaczki = new Hashtable();
		for(int i = 1; i < args.Length; i++)
		{
			string[] para = args[i].Split('=');
			control.Page1.nrCiazy2DataMiesiaczki[int.Parse(para[0])] = DateTime.Parse(para[1]);
		}
		control.ConnectData(data);

		TabControl tabs = new TabControl { Dock = DockStyle.Fill };
		Control[] pages = control.GetPages();
		for(int i = 0; i < pages.Length; i++)
		{
			pages[i].Dock = DockStyle.Fill;
			tabs.TabPages.Add(control.GetNames()[i]);
			tabs.TabPages[i].Controls.Add(pages[i]);
		}
		Form form = new Form { Text = "Ciąża 11–14 tyg.", Size = new Size(860, 640) };
		form.Controls.Add(tabs);
		Application.Run(form);
	}
}
