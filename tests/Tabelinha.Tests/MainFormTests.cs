/*
 * Drives MainForm the way a user would, by filling its picker, clicking its button and menu items,
 * and reading the grid, the status bar and the title. Modal dialogs would block a test, so each
 * step that opens one runs inside a using block for a timer from Answer. That timer ticks on the
 * UI thread while the dialog's message loop runs, and it presses the buttons the step expects.
 * Menus are reached by index, and the status bar texts show what each index does: the first menu
 * holds Open at 1, Save at 2, Save As at 3 and Exit at 5, and the third menu holds Delete Last Row
 * at 0.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace TelveTix.Tabelinha.Tests
{
	/// <summary>
	/// The jobs of the window, run through its own controls and menus.
	/// </summary>
	public class MainFormTests
	{
		/// <summary>
		/// Finds the grid by its control name and casts it, so renaming the control breaks every
		/// grid check.
		/// </summary>
		private static DataGrid Grid(MainForm form)
		{
			return (DataGrid)form.Controls["dataGrid1"];
		}

		/// <summary>
		/// Setting the picker's value and then calling PerformClick runs the same handler as a real
		/// click on Add.
		/// </summary>
		private static void Add(MainForm form, DateTime day)
		{
			((DateTimePicker)form.Controls["DateChoice"]).Value = day;
			((Button)form.Controls["btnAdd"]).PerformClick();
		}

		/// <summary>
		/// Answers the dialogs that the next step opens, in order: a button to press,
		/// or a file name to type into a file dialog before its button.
		/// </summary>
		private static Timer Answer(params string[] answers)
		{
			// This counter is captured by the Tick handler, so it carries the position in the
			// answer list from one tick to the next.
			int next = 0;
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate {
				// The last open form is taken to be the dialog on top, and on ticks where no
				// dialog is open yet it is the main window, which is skipped.
				Form dialog = Application.OpenForms.Cast<Form>().Last();
				if (dialog is MainForm || next == answers.Length)
					return;
				// A rooted path is typed into the file dialog's editable combo box, and then the
				// next answer names the button. One tick therefore uses two answers, for example
				// Answer(file, "Save").
				if (Path.IsPathRooted(answers[next]))
					dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = answers[next++];
				dialog.Controls.OfType<Button>().First(b => b.Text == answers[next]).PerformClick();
				next++;
			};
			timer.Start();
			return timer;
		}

		private static string NewFileName()
		{
			// Only builds a unique path with the .tabelinha extension and does not create the
			// file, so the save dialog sees a new name.
			return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".tabelinha");
		}

		[Fact]
		public void StartShowsTitleWarningAndEmptyGrid()
		{
			using (MainForm form = new MainForm()) {
				Assert.NotNull(form.Icon);
				// The title reads product and version of the entry assembly, which is the test host here.
				Assert.EndsWith(" beta 2", form.Text);
				// The form's title is not read from this assembly, so the product and version are
				// checked directly on MainForm's assembly.
				Assert.Equal("Tabelinha", typeof(MainForm).Assembly.GetCustomAttribute<AssemblyProductAttribute>().Product);
				Assert.StartsWith("2.0", typeof(MainForm).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion);
				Assert.Equal(DataModule.WARNING, form.Controls["statBar"].Text);
				Assert.Equal(0, Grid(form).VisibleRowCount);
				// The grid is bound to a DataView, and its columns must appear in exactly this
				// order.
				Assert.Equal(new[] {"CycleSize", "MensesDay", "FertileFrom", "Until", "MensesExpected"},
					((DataView)Grid(form).DataSource).Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
			}
		}

		[Fact]
		public void AddShowsRowInGridAtOnce()
		{
			using (MainForm form = new MainForm()) {
				form.Show();
				// The picker holds a time of day too; the table keeps only the date.
				Add(form, new DateTime(2026, 1, 5, 23, 30, 0));
				Assert.Equal(1, Grid(form).VisibleRowCount);
				DataView rows = (DataView)Grid(form).DataSource;
				Assert.Equal(28, rows[0]["CycleSize"]);
				Assert.Equal(new DateTime(2026, 1, 5), rows[0]["MensesDay"]);
				// The second half of the expectation compares January 5 + 7 = January 12, + 18 =
				// January 23 and + 28 = February 2.
				Assert.Equal(new DateTime(2026, 1, 12), rows[0]["FertileFrom"]);
				Assert.Equal(new DateTime(2026, 1, 23), rows[0]["Until"]);
				Assert.Equal(new DateTime(2026, 2, 2), rows[0]["MensesExpected"]);
				Add(form, new DateTime(2026, 2, 4, 8, 0, 0));
				Assert.Equal(2, Grid(form).VisibleRowCount);
				// February 4 is 30 days after January 5.
				Assert.Equal(30, ((DataView)Grid(form).DataSource)[1]["CycleSize"]);
			}
		}

		[Fact]
		public void DeleteLastRowLeavesGridAndSaysSo()
		{
			using (MainForm form = new MainForm()) {
				form.Show();
				Add(form, new DateTime(2026, 1, 5));
				MenuItem delete = form.Menu.MenuItems[2].MenuItems[0];
				delete.PerformClick();
				Assert.Equal(0, Grid(form).VisibleRowCount);
				Assert.Equal("Last row deleted.", form.Controls["statBar"].Text);
				// With the table now empty, a second delete only reports that there is nothing to
				// delete.
				delete.PerformClick();
				Assert.Equal("There exists no row to be deleted.", form.Controls["statBar"].Text);
			}
		}

		[Fact]
		public void ChangeAfterSaveAsksToSaveAndCancelledSaveKeepsWindow()
		{
			string file = NewFileName();
			using (MainForm form = new MainForm()) {
				form.Show();
				Add(form, new DateTime(2026, 1, 5));
				using (Answer(file, "Save"))
					form.Menu.MenuItems[0].MenuItems[3].PerformClick();
				Assert.Equal("File saved.", form.Controls["statBar"].Text);
				// Deleting a row is a change too.
				form.Menu.MenuItems[2].MenuItems[0].PerformClick();
				// Yes answers the save prompt that follows a change, and Cancel in the next dialog
				// calls off both the save and the close.
				using (Answer("Yes", "Cancel"))
					form.Close();
				Assert.False(form.IsDisposed);
				Assert.Equal("Cancel selected.", form.Controls["statBar"].Text);
			}
			File.Delete(file);
		}

		[Fact]
		public void OpenOfFileThatIsNoTableKeepsRowsAndFileName()
		{
			string file = NewFileName();
			string other = NewFileName();
			File.WriteAllText(other, "<a/>");
			using (MainForm form = new MainForm()) {
				form.Show();
				Add(form, new DateTime(2026, 1, 5));
				using (Answer(file, "Save"))
					form.Menu.MenuItems[0].MenuItems[3].PerformClick();
				// The file is well-formed XML but holds no table, so an error dialog appears and
				// is dismissed with OK.
				using (Answer(other, "Open", "OK"))
					form.Menu.MenuItems[0].MenuItems[1].PerformClick();
				Assert.Equal("File holds no Tabelinha table", form.Controls["statBar"].Text);
				Assert.Equal(1, Grid(form).VisibleRowCount);
				Assert.EndsWith(Path.GetFileName(file), form.Text);
				// Save goes back to the first file without asking for a name, which shows that the
				// failed open kept the old file name.
				form.Menu.MenuItems[0].MenuItems[2].PerformClick();
				Assert.Equal("File saved.", form.Controls["statBar"].Text);
				Assert.Equal("<a/>", File.ReadAllText(other));
			}
			File.Delete(file);
			File.Delete(other);
		}

		[Fact]
		public void ExitClosesUnchangedWindow()
		{
			MainForm form = new MainForm();
			// The status bar is taken before Exit so it can still be read after the form has been
			// disposed.
			Control statBar = form.Controls["statBar"];
			form.Show();
			form.Menu.MenuItems[0].MenuItems[5].PerformClick();
			Assert.Equal("Exiting...", statBar.Text);
			Assert.True(form.IsDisposed);
		}

		[Fact]
		public void HelpDocumentsShipBesideProgramAndWebsitesHaveAddresses()
		{
			// The test's output folder, where the build copies Tabelinha.exe and its documents.
			string folder = AppDomain.CurrentDomain.BaseDirectory;
			foreach (string document in new[] {"READ-ME.txt", "METHOD.txt", "SOFTWARE-LICENSE.txt"})
				Assert.True(File.Exists(Path.Combine(folder, document)), document);
			DataModule core = new DataModule();
			foreach (string site in new[] {"Standard days method", "Original research (PDF)", "Natural family planning",
				"Quiz", "Natural contraceptive methods", "Tabelinha", "Tabelinha at SourceForge"})
				Assert.StartsWith("http://", core.GetSite(site));
		}
	}
}
