using System;
using System.Data;
using Xunit;

namespace TelveTix.Tabelinha.Tests
{
	/// <summary>
	/// The rules of the Standard Days Method that DataModule applies.
	/// </summary>
	public class DataModuleTests
	{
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
			core.AddEntry(first.AddDays(30));
			Assert.Equal(30, LastRow(core)["CycleSize"]);
			// (28 + 28 + 30) / 3 = 28
			Assert.Equal(first.AddDays(30 + 28), LastRow(core)["MensesExpected"]);
			core.AddEntry(first.AddDays(61));
			core.AddEntry(first.AddDays(90));
			Assert.Equal(29, LastRow(core)["CycleSize"]);
			// (30 + 31 + 29) / 3 = 30
			Assert.Equal(first.AddDays(90 + 30), LastRow(core)["MensesExpected"]);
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
			Assert.Throws<Exception>(() => core.AddEntry(day));
			Assert.Throws<Exception>(() => core.AddEntry(day.AddDays(-1)));
			Assert.Equal(1, core.DatSet.Tables["Tabelinha"].Rows.Count);
		}
	}
}
