/*
 * Checks DataModule's cycle arithmetic, its date checks and its file handling by driving its
 * public members directly and reading the "Tabelinha" table of its DatSet. Each test builds its
 * own DataModule, so no state passes from one test to another. The cycle figures follow one
 * pattern: a cycle runs from one menses day to the next, the expected menses day comes from the
 * mean of the last three cycles, and the fertile window runs from day +7 to day +18.
 */
using System;
using System.Data;
using System.IO;
using Xunit;

namespace TelveTix.Tabelinha.Tests
{
	/// <summary>
	/// The rules of the Standard Days Method that DataModule applies.
	/// </summary>
	public class DataModuleTests
	{
		/// <summary>
		/// Returns the newest entry, because AddEntry appends rows in date order.
		/// </summary>
		private static DataRow LastRow(DataModule core)
		{
			DataTable table = core.DatSet.Tables["Tabelinha"];
			return table.Rows[table.Rows.Count - 1];
		}

		[Fact]
		public void LaterRowsTakeDaysSinceLastRowAndAverageOfLastThreeCycles()
		{
			DataModule core = new DataModule();
			DateTime first = new DateTime(2026, 1, 1);
			core.AddEntry(first);
			// The second entry is 30 days after the first, so its CycleSize is 30.
			core.AddEntry(first.AddDays(30));
			Assert.Equal(30, LastRow(core)["CycleSize"]);
			// (28 + 28 + 30) / 3 = 28
			Assert.Equal(first.AddDays(30 + 28), LastRow(core)["MensesExpected"]);
			// Days 61 and 90 give cycles of 31 and 29 days.
			core.AddEntry(first.AddDays(61));
			core.AddEntry(first.AddDays(90));
			Assert.Equal(29, LastRow(core)["CycleSize"]);
			// (30 + 31 + 29) / 3 = 30
			Assert.Equal(first.AddDays(90 + 30), LastRow(core)["MensesExpected"]);
			// The fertile window runs from 90 + 7 = 97 to 90 + 18 = 108 days after the first
			// entry.
			Assert.Equal(first.AddDays(97), LastRow(core)["FertileFrom"]);
			Assert.Equal(first.AddDays(108), LastRow(core)["Until"]);
			Assert.True(core.FileChanged);
		}

		[Fact]
		public void WarnsOnlyOutside26To32Days()
		{
			DataModule core = new DataModule();
			DateTime day = new DateTime(2026, 1, 1);
			Assert.Null(core.AddEntry(day));
			// Gaps of 25 and 33 days fall outside the range and return a warning, while 26 and 32
			// return none, so both ends count as inside the range.
			Assert.NotNull(core.AddEntry(day = day.AddDays(25)));
			Assert.Null(core.AddEntry(day = day.AddDays(26)));
			Assert.Null(core.AddEntry(day = day.AddDays(32)));
			Assert.NotNull(core.AddEntry(day = day.AddDays(33)));
		}

		[Fact]
		public void RefusesDateNotLaterThanLastRow()
		{
			DataModule core = new DataModule();
			DateTime day = new DateTime(2026, 1, 1);
			core.AddEntry(day);
			// Throws<Exception> passes only when the type is exactly System.Exception, so an equal
			// date and an earlier date must both raise the base type.
			Assert.Throws<Exception>(() => core.AddEntry(day));
			Assert.Throws<Exception>(() => core.AddEntry(day.AddDays(-1)));
			Assert.Equal(1, core.DatSet.Tables["Tabelinha"].Rows.Count);
		}

		[Fact]
		public void SavedRowsComeBackThroughOpen()
		{
			DataModule core = new DataModule();
			core.AddEntry(new DateTime(2026, 1, 1));
			core.AddEntry(new DateTime(2026, 1, 31));
			core.fileName = Path.GetTempFileName();
			core.SaveFile();
			Assert.False(core.FileChanged);
			// The saved file carries an inline XML schema along with the rows.
			Assert.Contains("xs:schema", File.ReadAllText(core.fileName));

			DataModule opened = new DataModule();
			opened.fileName = core.fileName;
			// This row is added before OpenFile so the test can show that opening replaces the
			// table's rows instead of adding to them.
			opened.AddEntry(new DateTime(2020, 1, 1));
			opened.OpenFile();
			File.Delete(core.fileName);
			Assert.False(opened.FileChanged);
			Assert.Equal(2, opened.DatSet.Tables["Tabelinha"].Rows.Count);
			Assert.Equal(new DateTime(2026, 1, 31), LastRow(opened)["MensesDay"]);
			Assert.Equal(30, LastRow(opened)["CycleSize"]);
			// March 2 is 30 days after January 31, so the loaded last row is what the next cycle
			// is measured from.
			opened.AddEntry(new DateTime(2026, 3, 2));
			Assert.Equal(30, LastRow(opened)["CycleSize"]);
		}

		[Fact]
		public void OpenOfFileThatIsNoTableThrowsAndKeepsRows()
		{
			DataModule core = new DataModule();
			core.AddEntry(new DateTime(2026, 1, 1));
			core.fileName = Path.GetTempFileName();
			File.WriteAllText(core.fileName, "not a table");
			// ThrowsAny accepts any exception type here, unlike the exact match above.
			Assert.ThrowsAny<Exception>(() => core.OpenFile());
			File.Delete(core.fileName);
			Assert.Equal(1, core.DatSet.Tables["Tabelinha"].Rows.Count);
		}

		[Fact]
		public void NewFileEmptiesTableAndForgetsName()
		{
			DataModule core = new DataModule();
			core.AddEntry(new DateTime(2026, 1, 1));
			core.fileName = "old.tabelinha";
			core.NewFile();
			Assert.Null(core.fileName);
			Assert.False(core.FileChanged);
			Assert.Equal(0, core.DatSet.Tables["Tabelinha"].Rows.Count);
		}
	}
}
