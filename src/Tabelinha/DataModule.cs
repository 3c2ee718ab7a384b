using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace TelveTix.Tabelinha
{
	/// <summary>
	/// Model behind our simple GUI application.
	/// </summary>
	public class DataModule
	{
		public const string FILEFILTERS = "tabelinha files (*.tabelinha)|*.tabelinha|All files (*.*)|*.*";
		public const string WARNING = "Dear user, you MUST study the risks involved in using this method.";
		
		public string fileName;
		public DataSet DatSet;
	    private bool filechanged = false;
		private Hashtable sites = new Hashtable();

		/// <summary>
		/// Gets a value indicating whether the file changed since last Save operation
		/// </summary>
		public bool FileChanged
		{
			get
			{
				return filechanged;
			}
		}

		/// <summary>Gets the websites offered in the help menu</summary>
		public Hashtable Sites
		{
			get 
			{
				return sites;
			}
		}

		/// <summary>Gets the address of one of the websites by its name</summary>
		public string GetSite(string SiteName)
		{
			// An unknown name gives a null entry from the Hashtable, so ToString throws
			// NullReferenceException.
			return sites[SiteName].ToString();
		}
    
    #region constructor and destructor ===========================================
        /// <summary>Constructor</summary>
		public DataModule()
		{
			sites.Add("Tabelinha", "http://articles.example/n/content.php?article.14");
			sites.Add("Tabelinha at SourceForge", "http://sourceforge.net/projects/tabelinha/");
			sites.Add("Natural contraceptive methods", "http://www.gfmer.ch/Endo/Course2003/Natural_contraceptive_methods.htm");
			sites.Add("Quiz", "http://www.reproline.jhu.edu/video/sdm/English/index.htm");
			sites.Add("Natural family planning", "http://www.irh.org/nfp.html");
			sites.Add("Original research (PDF)", "http://irh.org/pdf/contraception.pdf");
			sites.Add("Standard days method", "http://www.irh.org/sdm.html");
			this.NewFile();
		}
		#endregion
		
		/// <summary>Prepares a new file to be saved</summary>
		public void NewFile()
		{
			this.fileName = null;
			filechanged = false;
			// AddEntry, DeleteLastRow and the grid find the table by this name, and OpenFile
			// rejects files without it.
			DataTable table = new DataTable("Tabelinha");
			DataColumn column;
			// Create new DataColumn, set DataType, ColumnName.
			column = table.Columns.Add("CycleSize", typeof(int));
			column.Caption = "Cycle size";
			// Create second column.
			column = new DataColumn("MensesDay", typeof(System.DateTime));
			// MensesDay must be unique and non-null; AddEntry rejects equal or earlier dates first
			// with its own message.
			column.Unique = true;
			column.AllowDBNull = false;
			column.Caption = "Menses start";
			table.Columns.Add(column);
			column = new DataColumn("FertileFrom", typeof(System.DateTime));
			column.Caption = "Fertile from";
			table.Columns.Add(column);
			column = table.Columns.Add("Until", typeof(System.DateTime));

			column = table.Columns.Add("MensesExpected", typeof(System.DateTime));
			column.Caption = "Menses expected";

			// Create a DataSet and put the DataTable in it.
			DatSet = new DataSet("TabelinhaDataSet");
			DatSet.Tables.Add(table);
		}

		#region Add Entry
		/// <summary>
		/// Creates a new row to add to the Menses DataTable object
		/// </summary>
		/// <param name="MensesDay">The date that the menses started</param>
		public string AddEntry (DateTime MensesDay)
		{
			//** Handle Date Math and Other Calculations
			//*---
			DateTime FertileFrom = MensesDay.AddDays(7);
			DateTime Until = MensesDay.AddDays(18);

			DataTable mytable = DatSet.Tables["Tabelinha"];
			int[] cycleHistory = new int[] {28, 28, 28};
			// Only the last row is compared, so rows stay in ascending date order because every
			// entry must be later than the one before it.
			if (mytable.Rows.Count > 0) {
				// compare: did we go back in time?
				DataRow myrow = mytable.Rows[mytable.Rows.Count-1];
				DateTime past = (DateTime)myrow["MensesDay"];
				if (MensesDay.CompareTo(past) <= 0) // a negative because it is earlier
					throw new Exception("Menses date must be later than last entry");
				// the difference (latest cycle) explains Cycle Size
				TimeSpan diff = MensesDay.Subtract(past);
				// Whole days between the two starts; the form passes dates without a time part, so
				// this is the calendar gap.
				cycleHistory[2] = diff.Days;
				cycleHistory[1] = (int)mytable.Rows[mytable.Rows.Count-1]["CycleSize"];
			}
			if (mytable.Rows.Count > 1)
				cycleHistory[0] = (int)mytable.Rows[mytable.Rows.Count-2]["CycleSize"];

			// Integer average of the new gap and the two previous cycle sizes, with 28 filling
			// missing history. E.g. previous sizes 28 and 28 and a 30-day gap give 86 / 3 = 28.
			int CycSizeAvg = (cycleHistory[2] + cycleHistory[1] + cycleHistory[0]) /3;
			// -- Set next expected menses
			DateTime nextdate = MensesDay.AddDays(CycSizeAvg);
			//* -- Handle DataTable ... Add New Row

			DataRow row = mytable.NewRow();
			row["MensesDay"] = MensesDay;
			// The first entry has no gap, so it stores 28 and never triggers the warning below.
			row["CycleSize"] = cycleHistory[2];
			row["FertileFrom"] = FertileFrom;
			row["Until"] = Until;
			row["MensesExpected"] = nextdate;
			mytable.Rows.Add(row);

			// mark file as changed
			filechanged = true;

			if ((cycleHistory[2] >= 26) && (cycleHistory[2] <= 32)) {
				return null;
			} else {
				return "Please note: This system is less effective for women " +
					"who consistently have cycles shorter than 26 days or " +
					"longer than 32 days. For more information please read " +
					"about the Standard Days Method.";
			}
		}
		#endregion

		/// <summary>Deletes a row from the Menses table</summary>
		public bool DeleteLastRow ()
		{
			DataTable mytable = DatSet.Tables["Tabelinha"];
			if (mytable.Rows.Count > 0)
			{
				mytable.Rows.RemoveAt(mytable.Rows.Count-1);
				filechanged = true;
				return true;
			}
			else
				return false;
		}

		#region SaveFile
		/// <summary>Writes the contents of the Menses table into disk</summary>
		public void SaveFile()
		{
			// The schema is written so that ReadSchema restores the int and DateTime column types
			// that AddEntry casts to. The changed flag is cleared only after the write returns.
			DatSet.WriteXml(fileName, XmlWriteMode.WriteSchema);
			filechanged = false;
		}
		#endregion

		#region OpenFile
		/// <summary>Opens and reads the XML file that contains previous menses</summary>
		public void OpenFile()
		{
			// Populate a new data set from the file.
			DataSet newSet = new DataSet();
			XmlReaderSettings settings = new XmlReaderSettings();
			// DTDs are refused and no external resources are resolved while reading the file.
			settings.DtdProcessing = DtdProcessing.Prohibit;
			settings.XmlResolver = null;
			using (XmlReader reader = XmlReader.Create(fileName, settings))
			{
				newSet.ReadXml(reader, XmlReadMode.ReadSchema);
			}
			if (newSet.Tables["Tabelinha"] == null)
				throw new Exception("File holds no Tabelinha table");
			// The current data is replaced only after a successful read that contains the table,
			// so a failed open leaves it untouched.
			DatSet = newSet;
			filechanged = false;
		}
		#endregion
	}
}
