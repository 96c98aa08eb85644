using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Lormebex.Common
{
	/// <summary>
	/// The patient; WIEK_KEY holds the birth date.
	/// </summary>
	public class DaneOsoboweDataModule : AbstractDataModule
	{
		public const string WIEK_KEY = "DataUrodzenia";
	}

	/// <summary>
	/// The records of one item type (embryos, chorions, fetuses).
	/// </summary>
	public class DataList : ArrayList
	{
	}

	/// <summary>
	/// Shows one record of a DataList at a time in a container's named TextBox, CheckBox and
	/// RadioButton controls; a change there is written into that record at once.
	/// </summary>
	public class ItemSelector : UserControl
	{
		public ItemSelector NextSelector;
		public int MaxItems { get; set; }
		private int currentItem;
		private Label label = new Label { Left = 120, Top = 5 };
		private List<Control> pola = new List<Control>();
		private Type recordType;
		private DataList list;

		public ItemSelector()
		{
			Size = new Size(200, 26);
			string[] teksty = { "<", ">", "+", "-" };
			EventHandler[] akcje = { LeftButton_Click, RightButton_Click, PlusButton_Click, MinusButton_Click };
			for(int i = 0; i < 4; i++)
			{
				Button b = new Button { Text = teksty[i], Left = i * 30, Width = 28 };
				b.Click += akcje[i];
				Controls.Add(b);
			}
			Controls.Add(label);
		}

		public int CurrentItem
		{
			get { return currentItem; }
			set
			{
				currentItem = value;
				label.Text = value + "/" + MaxItems;
				foreach(Control c in pola)
				{
					object v = Rekord[c.Name];
					if(c is TextBox) c.Text = "" + v;
					if(c is CheckBox) ((CheckBox)c).Checked = true.Equals(v);
					if(c is RadioButton) ((RadioButton)c).Checked = true.Equals(v);
				}
			}
		}

		private AbstractDataModule Rekord
		{
			get { return (AbstractDataModule)list[currentItem - 1]; }
		}

		public void Connect(Control container, Type recordType, AbstractDataModule data, DataList list)
		{
			this.recordType = recordType;
			this.list = list;
			if(list.Count == 0) list.Add(Activator.CreateInstance(recordType));
			foreach(Control c in container.Controls)
			{
				if(c.Name == "") continue;
				pola.Add(c);
				EventHandler zapisz = (s, e) => Rekord[c.Name] = c is TextBox ? c.Text : (object)(c is CheckBox ? ((CheckBox)c).Checked : ((RadioButton)c).Checked);
				if(c is TextBox) c.TextChanged += zapisz;
				if(c is CheckBox) ((CheckBox)c).CheckedChanged += zapisz;
				if(c is RadioButton) ((RadioButton)c).CheckedChanged += zapisz;
			}
			MaxItems = list.Count;
			CurrentItem = 1;
		}

		public void LeftButton_Click(object sender, EventArgs e)
		{
			if(currentItem > 1) CurrentItem = currentItem - 1;
			Przekaz();
		}

		public void RightButton_Click(object sender, EventArgs e)
		{
			if(currentItem < MaxItems) CurrentItem = currentItem + 1;
			Przekaz();
		}

		private void PlusButton_Click(object sender, EventArgs e)
		{
			list.Add(Activator.CreateInstance(recordType));
			MaxItems = list.Count;
			CurrentItem = MaxItems;
			Przekaz();
		}

		public void MinusButton_Click(object sender, EventArgs e)
		{
			if(MaxItems > 1)
			{
				list.RemoveAt(currentItem - 1);
				MaxItems = list.Count;
				CurrentItem = Math.Min(currentItem, MaxItems);
			}
			Przekaz();
		}

		// Each next selector of the ring takes the list's size and this item, up to this one.
		private void Przekaz()
		{
			for(ItemSelector s = NextSelector; s != null && s != this; s = s.NextSelector)
			{
				s.MaxItems = s.list.Count;
				s.CurrentItem = currentItem;
			}
		}
	}

	public class FunHelp
	{
		/// <summary>
		/// "11+2" → (11, 2), "12" → (12, 0); X is -1 when the text does not parse.
		/// </summary>
		public static Point getWeekDayFromTextPlus(string tekst)
		{
			string[] czesci = tekst.Split('+');
			int tygodnie, dni = 0;
			if(czesci.Length > 2 || !int.TryParse(czesci[0], out tygodnie) || czesci.Length == 2 && !int.TryParse(czesci[1], out dni))
				return new Point(-1, 0);
			return new Point(tygodnie, dni);
		}

		/// <summary>
		/// X: the days (weeks·7 + days) summed over the panel's controls whose text parses; Y: how many.
		/// </summary>
		public static Point sumaWeek(Control panel)
		{
			Point suma = new Point();
			foreach(Control c in panel.Controls)
			{
				Point p = getWeekDayFromTextPlus(c.Text);
				if(p.X >= 0)
				{
					suma.X += p.X * 7 + p.Y;
					suma.Y++;
				}
			}
			return suma;
		}

		/// <summary>
		/// Lays out the pages: adds a row below the last one, the caption (none when null) and the control.
		/// </summary>
		public static T Dodaj<T>(Control gdzie, string opis, T c) where T : Control
		{
			int n = gdzie.Controls.Count;
			c.Location = new Point(opis == null ? 8 : 260, n == 0 ? 20 : gdzie.Controls[n - 1].Bottom + 4);
			if(opis != null) gdzie.Controls.Add(new Label { Text = opis, Location = new Point(8, c.Top + 3), Width = 250 });
			gdzie.Controls.Add(c);
			return c;
		}
	}

	/// <summary>
	/// The description of the exam; DataBadania is its date.
	/// </summary>
	public class OpisBadania : GroupBox
	{
		public DateTimePicker DataBadania;

		public OpisBadania()
		{
			Text = "Opis badania";
			Size = new Size(600, 56);
			DataBadania = FunHelp.Dodaj(this, "Data badania", new DateTimePicker { Format = DateTimePickerFormat.Short });
		}
	}

	public class PageSuma : UserControl
	{
		public string tytul = "Podsumowanie";
	}
}
