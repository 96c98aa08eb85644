using System.Collections;
using System.Windows.Forms;

namespace Lormebex
{
	/// <summary>
	/// A record of the program's data: key → value, null when the key is unset.
	/// </summary>
	public abstract class AbstractDataModule : Hashtable
	{
	}

	/// <summary>
	/// The data of one exam, with the patient stored under DANE_OSOBOWE_KEY.
	/// </summary>
	public class MainDataModule : AbstractDataModule
	{
		public const string DANE_OSOBOWE_KEY = "DaneOsobowe";

		public MainDataModule()
		{
			this[DANE_OSOBOWE_KEY] = new Common.DaneOsoboweDataModule();
		}
	}

	public interface IDataControl
	{
		void ConnectData(AbstractDataModule data);
	}
}

namespace Lormebex.Printing
{
	public interface IAbstractControl
	{
		Control[] GetPages();
		string[] GetNames();
	}
}
