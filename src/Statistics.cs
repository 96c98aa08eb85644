using System;
using System.Collections.Generic;
using System.Drawing;

namespace Lormebex.Statistics
{
	/// <summary>
	/// Trisomy risks of the 11–14 week exam: a risk is returned as N of "1/N", a ratio as a
	/// likelihood ratio.
	/// </summary>
	public static class Util
	{
		// Trisomy 21 at live birth by the mother's age (Morris et al. 2002).
		public static double calcMA11hh(double age)
		{
			return 1 + Math.Exp(7.330 - 4.211 / (1 + Math.Exp(-0.282 * (age - 37.23))));
		}

		// Trisomy 21 at the exam's gestation (Snijders et al. 1999).
		public static double calcMA11sn(double age, double weeks)
		{
			double l = Math.Log10(weeks);
			return weeks <= 0 ? calcMA11hh(age) : calcMA11hh(age) / Math.Pow(10, 0.2718 * l * l - 1.023 * l + 0.9425);
		}

		public static double calcMA11snTrisomia18(double age, double weeks)
		{
			return 4 * calcMA11sn(age, weeks);
		}

		public static double calcMA11snTrisomia13(double age, double weeks)
		{
			return 10 * calcMA11sn(age, weeks);
		}

		// NT median and 95th centile for CRL: 1.2 and 2.1 mm at CRL 45 mm, 1.9 and 2.7 mm at 84 mm.
		private static double medianaNT(double crl)
		{
			return 1.2 + 0.7 * (crl - 45) / 39;
		}

		private static double centyl95NT(double crl)
		{
			return 2.1 + 0.6 * (crl - 45) / 39;
		}

		// NT above the 95th centile in 71.8% of trisomy 21 and 4.4% of normal fetuses (Snijders et al. 1998).
		public static double calcNT(double crl, double nt)
		{
			return nt > centyl95NT(crl) ? 0.718 / 0.044 : 0.282 / 0.956;
		}

		private static double normalny(double x, double mediana, double sigma)
		{
			return Math.Exp(-(x - mediana) * (x - mediana) / (2 * sigma * sigma)) / sigma;
		}

		private static double logNormalny(double x, double mediana, double sigma)
		{
			return normalny(Math.Log10(x), Math.Log10(mediana), sigma) / (x * Math.Log(10));
		}

		// The FMF mixture model (Wright et al. 2008): a CRL-dependent part in 95% of normal and 5%
		// of trisomy 21 fetuses, a CRL-independent part otherwise.
		public static double calcNT_FMF(double crl, double nt, int index)
		{
			double zalezny = normalny(nt, medianaNT(crl), 0.4);
			return (0.05 * zalezny + 0.95 * logNormalny(nt, 3.4, 0.20)) / (0.95 * zalezny + 0.05 * logNormalny(nt, 2.0, 0.25));
		}

		// Nasal bone absent in 68.8% of trisomy 21 and, in normal fetuses, at the rate of the
		// ethnic origin (index) times that of the NT band (Cicero et al. 2004).
		public static double calcNB(double crl, double nt, bool noseBone, int index)
		{
			double pasmo = nt <= centyl95NT(crl) ? 1.6 : nt < 3.5 ? 2.7 : nt < 4.5 ? 5.4 : nt < 5.5 ? 6 : 15;
			double q = new[] { 0.022, 0.090, 0.050 }[index] * pasmo / 1.6;
			return noseBone ? 0.312 / (1 - q) : 0.688 / q;
		}
	}

	/// <summary>
	/// A curve of points joined by lines, and marked points with their captions.
	/// </summary>
	public class Wykres
	{
		public PointF[] Krzywa;
		public List<PointF> Punkty = new List<PointF>();
		public List<string> Opisy = new List<string>();

		public Wykres(params PointF[] krzywa)
		{
			Krzywa = krzywa;
		}

		// The curve's value at x, linear between its points and its end values outside them.
		public double getVal(double x)
		{
			int i = 1;
			while(i < Krzywa.Length - 1 && x > Krzywa[i].X) i++;
			PointF a = Krzywa[i - 1], b = Krzywa[i];
			double t = Math.Max(0, Math.Min(1, (x - a.X) / (b.X - a.X)));
			return a.Y + (b.Y - a.Y) * t;
		}

		public void ClearPoints()
		{
			Punkty.Clear();
			Opisy.Clear();
		}

		public void InsertPoint(PointF p, string caption, int index)
		{
			Punkty.Insert(index, p);
			Opisy.Insert(index, caption);
		}
	}
}
