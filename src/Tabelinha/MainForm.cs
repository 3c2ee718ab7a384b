/*
 * Runs the application's main window on top of one DataModule. The window binds the model's
 * "Tabelinha" table to a read-only grid and sends menu and button actions to the model. The file
 * commands share core.fileName and core.FileChanged: New, Open and window closing first go through
 * CheckIfFileChanged, and Save falls back to Save As when no file name is set yet. Errors from the
 * model appear both in a message box and in the status bar. The help items open local text files
 * or site addresses held by the model.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TelveTix.Tabelinha
{
	/// <summary>
	/// User interface class to handle menu events and save data to a data table
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MenuItem mnuFileOpen;
		private System.Windows.Forms.MenuItem mnuFileNew;
		private System.Windows.Forms.StatusBar statBar;
		private System.Windows.Forms.MenuItem mnuSaveAs;
		private System.Windows.Forms.MenuItem mnuHelpDescr;
		private System.Windows.Forms.MenuItem mnuHelpMethod;
		private System.Windows.Forms.MenuItem mnuExit;
		private System.Windows.Forms.DataGrid dataGrid1;
		private System.Windows.Forms.MenuItem mnuHelpSDM;
		private System.Windows.Forms.MenuItem mnuHelpContra;
		private System.Windows.Forms.MenuItem mnuFileSave;
		private System.Windows.Forms.MenuItem mnuHelpSFNet;
		private System.Windows.Forms.MenuItem mnuHelpTabelinha;
		private System.Windows.Forms.MenuItem mnuHelpWebsites;
		private System.Windows.Forms.MenuItem mnuFile;
		private System.Windows.Forms.MenuItem mnuFileSeparator;
		private System.Windows.Forms.DateTimePicker DateChoice;
		private System.Windows.Forms.MenuItem mnuTable;
		private System.Windows.Forms.MenuItem mnuHelpFamily;
		private System.Windows.Forms.MenuItem mnuDeleteLastRow;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.MenuItem mnuHelp;
		private System.Windows.Forms.MenuItem mnuHelpManual;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.MenuItem mnuHelpLicense;
		private System.Windows.Forms.MenuItem mnuHelpResearch;
		private System.Windows.Forms.MenuItem mnuHelpQuiz;
        /// <summary>
        /// The model keeps the file name, the change flag and a DataSet that NewFile and OpenFile
        /// replace, so the grid has to be rebound after either call.
        /// </summary>
        private DataModule core;

		/// <summary>
        /// constructor
		/// </summary>
		public MainForm()
		{
			// Required for Windows Form designer support
			InitializeComponent();

            // Instantiate our core:
            core = new DataModule();
            // ResetGrid reads core.DatSet, so it can only run after core exists.
            this.ResetGrid();

			// Set window title:
			SetWindowTitle();

			// Set initial message in StatusBar:
			statBar.Text = DataModule.WARNING;
		}

		private void SetWindowTitle() {
			// A new file has a null fileName, so the title gets no " - name" part. Opening
			// "C:\x\a.tabelinha" adds " - a.tabelinha".
			Text = CommonWinForms.CommonFuncs.BuildWindowTitle("beta 2", core.fileName);
		}


		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		public static void Main(string[] args)
		{
			Application.Run(new MainForm());
		}

        
        private void InitializeComponent()
		{
		    System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
		    this.mnuHelpQuiz = new System.Windows.Forms.MenuItem();
		    this.mnuHelpResearch = new System.Windows.Forms.MenuItem();
		    this.mnuHelpLicense = new System.Windows.Forms.MenuItem();
		    this.label1 = new System.Windows.Forms.Label();
		    this.mainMenu1 = new System.Windows.Forms.MainMenu();
		    this.mnuHelpManual = new System.Windows.Forms.MenuItem();
		    this.mnuHelp = new System.Windows.Forms.MenuItem();
		    this.btnAdd = new System.Windows.Forms.Button();
		    this.mnuDeleteLastRow = new System.Windows.Forms.MenuItem();
		    this.mnuHelpFamily = new System.Windows.Forms.MenuItem();
		    this.mnuTable = new System.Windows.Forms.MenuItem();
		    this.DateChoice = new System.Windows.Forms.DateTimePicker();
		    this.mnuFileSeparator = new System.Windows.Forms.MenuItem();
		    this.mnuFile = new System.Windows.Forms.MenuItem();
		    this.mnuHelpWebsites = new System.Windows.Forms.MenuItem();
		    this.mnuHelpTabelinha = new System.Windows.Forms.MenuItem();
		    this.mnuHelpSFNet = new System.Windows.Forms.MenuItem();
		    this.mnuFileSave = new System.Windows.Forms.MenuItem();
		    this.mnuHelpContra = new System.Windows.Forms.MenuItem();
		    this.mnuHelpSDM = new System.Windows.Forms.MenuItem();
		    this.dataGrid1 = new System.Windows.Forms.DataGrid();
		    this.mnuExit = new System.Windows.Forms.MenuItem();
		    this.mnuHelpMethod = new System.Windows.Forms.MenuItem();
		    this.mnuHelpDescr = new System.Windows.Forms.MenuItem();
		    this.mnuSaveAs = new System.Windows.Forms.MenuItem();
		    this.statBar = new System.Windows.Forms.StatusBar();
		    this.mnuFileNew = new System.Windows.Forms.MenuItem();
		    this.mnuFileOpen = new System.Windows.Forms.MenuItem();
		    this.dataGrid1.BeginInit();
		    this.SuspendLayout();
		    // 
		    // mnuHelpQuiz
		    // 
		    this.mnuHelpQuiz.Index = 3;
		    this.mnuHelpQuiz.Text = "&Quiz";
		    this.mnuHelpQuiz.Click += new System.EventHandler(this.MnuHelpQuizClick);
		    // 
		    // mnuHelpResearch
		    // 
		    this.mnuHelpResearch.Index = 2;
		    this.mnuHelpResearch.Text = "&Original research (PDF)";
		    this.mnuHelpResearch.Click += new System.EventHandler(this.MnuHelpResearchClick);
		    // 
		    // mnuHelpLicense
		    // 
		    this.mnuHelpLicense.Index = 3;
		    this.mnuHelpLicense.Text = "&Software license";
		    this.mnuHelpLicense.Click += new System.EventHandler(this.MnuHelpLicenseClick);
		    // 
		    // label1
		    // 
		    this.label1.Location = new System.Drawing.Point(8, 8);
		    this.label1.Name = "label1";
		    this.label1.Size = new System.Drawing.Size(72, 16);
		    this.label1.TabIndex = 7;
		    this.label1.Text = "Menses date:";
		    // 
		    // mainMenu1
		    // 
		    this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
		            this.mnuFile,
		            this.mnuHelp,
		            this.mnuTable});
		    // 
		    // mnuHelpManual
		    // 
		    this.mnuHelpManual.Index = 0;
		    this.mnuHelpManual.Text = "&Manual (read-me)";
		    this.mnuHelpManual.Click += new System.EventHandler(this.MnuHelpManualClick);
		    // 
		    // mnuHelp
		    // 
		    this.mnuHelp.Index = 2;
		    this.mnuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
		            this.mnuHelpManual,
		            this.mnuHelpMethod,
		            this.mnuHelpWebsites,
		            this.mnuHelpLicense});
		    this.mnuHelp.Text = "&Help";
		    // 
		    // btnAdd
		    // 
		    this.btnAdd.Location = new System.Drawing.Point(336, 8);
		    this.btnAdd.Name = "btnAdd";
		    this.btnAdd.Size = new System.Drawing.Size(75, 22);
		    this.btnAdd.TabIndex = 6;
		    this.btnAdd.Text = "&Add";
		    this.btnAdd.Click += new System.EventHandler(this.BtnAddClick);
		    // 
		    // mnuDeleteLastRow
		    // 
		    this.mnuDeleteLastRow.Index = 0;
		    this.mnuDeleteLastRow.Text = "&Delete last row";
		    this.mnuDeleteLastRow.Click += new System.EventHandler(this.MnuDeleteLastRowClick);
		    // 
		    // mnuHelpFamily
		    // 
		    this.mnuHelpFamily.Index = 0;
		    this.mnuHelpFamily.Text = "&Natural family planning";
		    this.mnuHelpFamily.Click += new System.EventHandler(this.MnuHelpFamilyClick);
		    // 
		    // mnuTable
		    // 
		    this.mnuTable.Index = 1;
		    this.mnuTable.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
		            this.mnuDeleteLastRow});
		    this.mnuTable.Text = "&Table";
		    // 
		    // DateChoice
		    // 
		    this.DateChoice.Location = new System.Drawing.Point(96, 8);
		    this.DateChoice.MaxDate = new System.DateTime(2099, 12, 31, 0, 0, 0, 0);
		    this.DateChoice.MinDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
		    this.DateChoice.Name = "DateChoice";
		    this.DateChoice.Size = new System.Drawing.Size(224, 20);
		    this.DateChoice.TabIndex = 5;
		    // 
		    // mnuFileSeparator
		    // 
		    this.mnuFileSeparator.Index = 4;
		    this.mnuFileSeparator.Text = "-";
		    // 
		    // mnuFile
		    // 
		    this.mnuFile.Index = 0;
		    this.mnuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
		            this.mnuFileNew,
		            this.mnuFileOpen,
		            this.mnuFileSave,
		            this.mnuSaveAs,
		            this.mnuFileSeparator,
		            this.mnuExit});
		    this.mnuFile.Text = "&File";
		    // 
		    // mnuHelpWebsites
		    // 
		    this.mnuHelpWebsites.Index = 2;
		    this.mnuHelpWebsites.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
		            this.mnuHelpFamily,
		            this.mnuHelpSDM,
		            this.mnuHelpResearch,
		            this.mnuHelpQuiz,
		            this.mnuHelpContra,
		            this.mnuHelpTabelinha});
		    this.mnuHelpWebsites.Text = "&Websites";
		    // 
		    // mnuHelpTabelinha
		    // 
		    this.mnuHelpTabelinha.Index = 5;
		    this.mnuHelpTabelinha.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
		            this.mnuHelpDescr,
		            this.mnuHelpSFNet});
		    this.mnuHelpTabelinha.Text = "&Tabelinha";
		    // 
		    // mnuHelpSFNet
		    // 
		    this.mnuHelpSFNet.Index = 1;
		    this.mnuHelpSFNet.Text = "&SourceForge.net project";
		    this.mnuHelpSFNet.Click += new System.EventHandler(this.MnuHelpSFNetClick);
		    // 
		    // mnuFileSave
		    // 
		    this.mnuFileSave.Index = 2;
		    this.mnuFileSave.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
		    this.mnuFileSave.Text = "&Save";
		    this.mnuFileSave.Click += new System.EventHandler(this.MnuFileSaveClick);
		    // 
		    // mnuHelpContra
		    // 
		    this.mnuHelpContra.Index = 4;
		    this.mnuHelpContra.Text = "Natural &contraceptive methods";
		    this.mnuHelpContra.Click += new System.EventHandler(this.MnuHelpContraClick);
		    // 
		    // mnuHelpSDM
		    // 
		    this.mnuHelpSDM.Index = 1;
		    this.mnuHelpSDM.Text = "&Standard Days Method";
		    this.mnuHelpSDM.Click += new System.EventHandler(this.MnuHelpSDMClick);
		    // 
		    // dataGrid1
		    // 
		    this.dataGrid1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
		                    | System.Windows.Forms.AnchorStyles.Left)
		                    | System.Windows.Forms.AnchorStyles.Right);
		    this.dataGrid1.CaptionText = "Using SDM (Standard Days Method):";
		    this.dataGrid1.DataMember = "";
		    this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
		    this.dataGrid1.Location = new System.Drawing.Point(0, 40);
		    this.dataGrid1.Name = "dataGrid1";
		    this.dataGrid1.PreferredColumnWidth = 70;
		    this.dataGrid1.ReadOnly = true;
		    this.dataGrid1.Size = new System.Drawing.Size(416, 192);
		    this.dataGrid1.TabIndex = 1;
		    // 
		    // mnuExit
		    // 
		    this.mnuExit.Index = 5;
		    this.mnuExit.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
		    this.mnuExit.Text = "E&xit";
		    this.mnuExit.Click += new System.EventHandler(this.MnuExitClick);
		    // 
		    // mnuHelpMethod
		    // 
		    this.mnuHelpMethod.Index = 1;
		    this.mnuHelpMethod.Text = "Metho&d";
		    this.mnuHelpMethod.Click += new System.EventHandler(this.MnuHelpMethodClick);
		    // 
		    // mnuHelpDescr
		    // 
		    this.mnuHelpDescr.Index = 0;
		    this.mnuHelpDescr.Text = "&Description";
		    this.mnuHelpDescr.Click += new System.EventHandler(this.MnuHelpDescrClick);
		    // 
		    // mnuSaveAs
		    // 
		    this.mnuSaveAs.Index = 3;
		    this.mnuSaveAs.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
		    this.mnuSaveAs.Text = "Save &as...";
		    this.mnuSaveAs.Click += new System.EventHandler(this.MnuSaveAsClick);
		    // 
		    // statBar
		    // 
		    this.statBar.Location = new System.Drawing.Point(0, 232);
		    this.statBar.Name = "statBar";
		    this.statBar.Size = new System.Drawing.Size(416, 22);
		    this.statBar.TabIndex = 3;
		    this.statBar.Text = "statBar";
		    // 
		    // mnuFileNew
		    // 
		    this.mnuFileNew.Index = 0;
		    this.mnuFileNew.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
		    this.mnuFileNew.Text = "&New";
		    this.mnuFileNew.Click += new System.EventHandler(this.MnuFileNewClick);
		    // 
		    // mnuFileOpen
		    // 
		    this.mnuFileOpen.Index = 1;
		    this.mnuFileOpen.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
		    this.mnuFileOpen.Text = "&Open...";
		    this.mnuFileOpen.Click += new System.EventHandler(this.MnuFileOpenClick);
		    // 
		    // MainForm
		    // 
		    this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		    this.ClientSize = new System.Drawing.Size(416, 254);
		    this.Controls.Add(this.label1);
		    this.Controls.Add(this.btnAdd);
		    this.Controls.Add(this.DateChoice);
		    this.Controls.Add(this.statBar);
		    this.Controls.Add(this.dataGrid1);
		    this.Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
		    this.Menu = this.mainMenu1;
		    this.MinimumSize = new System.Drawing.Size(424, 288);
		    this.Name = "MainForm";
		    this.Text = "Tabelinha 2.0";
		    this.Closing += new System.ComponentModel.CancelEventHandler(this.MainFormClosing);
		    this.dataGrid1.EndInit();
		    this.ResumeLayout(false);
		}
		
        /// <summary>Asks to save pending changes; false when the user chose to save and the table is still unsaved</summary>
        private bool CheckIfFileChanged()
		{
			// Returning true lets the caller go ahead (close, open or new).
			if (core.FileChanged == false) {
				// Nothing changed since last save.
				return true;
			}
			// Ask user if s/he wants to save.
			DialogResult result = MessageBox.Show(
				"Table has been modified. Save changes?", "Save pending", 
				MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            // Answering No drops the pending changes, and the caller goes ahead anyway.
            if (result == DialogResult.No)
			    return true;
            // Save.
            this.MnuSaveAsClick(this, null);
            // If the Save As dialog was cancelled or the write threw, FileChanged is still true.
            // This returns false, so the caller stops.
            return !core.FileChanged;
		}

		private void MainFormClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The window stays open while unsaved changes remain that the user asked to save.
			e.Cancel = !CheckIfFileChanged();
		}


		/*---------------------------------------------*/
		/* Handle Menu Events                          */
		/*---------------------------------------------*/

		private void MnuExitClick(object sender, System.EventArgs e)
		{
		//** Exit Program Event
			statBar.Text = "Exiting...";
			Close();
		}

		private void MnuSaveAsClick(object sender, System.EventArgs e)
		{
		//** Save File Event
			statBar.Text = "Showing 'Save As' dialog...";
			// Handle save file function with File Dialog from Windows.Forms
			SaveFileDialog Savefile = new SaveFileDialog();

			// Set initial filters ...
			Savefile.Filter = DataModule.FILEFILTERS;
			// FilterIndex is 1-based, so 1 selects the *.tabelinha filter.
			Savefile.FilterIndex = 1;
			
			// set initial filename from previous run
			if (core.fileName != null)
			{
				Savefile.FileName = core.fileName;
			}

			// if dialog has been accepted...
			if (Savefile.ShowDialog() == DialogResult.OK)
			{
				// get filename from dialog
				core.fileName = Savefile.FileName;
				// fileName is now set, so the save handler writes the file and does not send
				// control back to this dialog.
				MnuFileSaveClick(sender, e);
			}
			else
			{
				statBar.Text = "Cancel selected.";
			}
			SetWindowTitle();
		}
		
		private void MnuFileSaveClick(object sender, System.EventArgs e)
		{
			//**** Save File Event
			if (core.fileName == null) {
				// Save As calls back into this method only after the dialog sets a name. If the
				// user cancels, Save As does not call back, so the two methods cannot loop.
				MnuSaveAsClick(sender, e);
				return;
			}
			try {
				// SaveFile clears the change flag only after WriteXml returns, so a failed write
				// leaves the changes pending.
				core.SaveFile();
				statBar.Text = "File saved.";
			}
			catch (Exception x)
			{
				CommonWinForms.CommonFuncs.ShowError(x, statBar);
			}
		}
		
		/// <summary>
		/// Updates the DataGrid shown to the user
		/// </summary>
		private void ResetGrid()
		{
			// A fresh view is needed because NewFile and OpenFile replace the DataSet; a kept view
			// would stay bound to the old table. With AllowNew off, the grid cannot add rows, so
			// rows only come through AddEntry and its date check.
			System.Data.DataView view = new System.Data.DataView(core.DatSet.Tables["Tabelinha"]);
			view.AllowNew = false;
			dataGrid1.SetDataBinding(view, "");
		}

		private void MnuFileOpenClick(object sender, System.EventArgs e)
		{
			if (!CheckIfFileChanged())
				return;
		//** Open File Event
			//Handle open file request thru File Dialog box of Windows.Forms
			OpenFileDialog Openfile = new OpenFileDialog();
			
			// Set filters
			Openfile.Filter = DataModule.FILEFILTERS;
			Openfile.FilterIndex = 1;
			Openfile.RestoreDirectory = true;

			if (Openfile.ShowDialog() == DialogResult.OK)
			{
				// The current name is kept so a failed open can restore it. OpenFile swaps DatSet
				// only after a successful read, so the old table stays and the rebinding below
				// shows it again.
				string lastFileName = core.fileName;
				// Get file name from dialog.
				core.fileName = Openfile.FileName;
				try {
					core.OpenFile();
					statBar.Text = "File opened.";
				}
				catch (Exception x)
				{
					core.fileName = lastFileName;
					CommonWinForms.CommonFuncs.ShowError(x, statBar);
				}
				this.ResetGrid();
				SetWindowTitle();
			}
		}

		private void MnuFileNewClick(object sender, System.EventArgs e)
		{
			if (!CheckIfFileChanged())
				return;
		//** New File Event
			core.NewFile();
			statBar.Text = "New file ready.";
			ResetGrid();
			SetWindowTitle();
		}
		
		/// <summary>
		/// Adds an entry to the menses table
		/// </summary>
		private void BtnAddClick(object sender, System.EventArgs e)
		{
			//**-- Handle time and date functions
			string warning = null;
			try {
				// Date drops the time of day, so AddEntry works in whole days. It throws when the
				// date is not later than the last row.
				warning = core.AddEntry(DateChoice.Value.Date);
				ResetGrid();
			}
			catch (Exception x)
			{
				CommonWinForms.CommonFuncs.ShowError(x, statBar);
			}
			// warning is still null when AddEntry threw, so a failed add shows only the error.
			if (warning != null)
				MessageBox.Show(
					warning, "Warning", 
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		private void MnuHelpLicenseClick(object sender, System.EventArgs e)
		{
			// Relative names resolve against the process working directory. ShellLaunch ignores
			// any failure to start.
			CommonWinForms.CommonFuncs.ShellLaunch("SOFTWARE-LICENSE.txt", null);
		}

		private void MnuHelpManualClick(object sender, System.EventArgs e)
		{
			CommonWinForms.CommonFuncs.ShellLaunch("READ-ME.txt", null);
		}

		private void MnuHelpMethodClick(object sender, System.EventArgs e)
		{
		//** How does the method work?
			CommonWinForms.CommonFuncs.ShellLaunch("METHOD.txt", null);
		}

		private void MnuHelpSDMClick(object sender, System.EventArgs e)
		{
			// GetSite looks the address up by key, so each key here must match, character for
			// character, a key added in the DataModule constructor.
			CommonWinForms.CommonFuncs.ShellLaunch(core.GetSite("Standard days method"), null);
		}
		
		private void MnuHelpResearchClick(object sender, System.EventArgs e)
		{
			CommonWinForms.CommonFuncs.ShellLaunch(core.GetSite("Original research (PDF)"), null);
		}

		private void MnuHelpFamilyClick(object sender, System.EventArgs e)
		{
			CommonWinForms.CommonFuncs.ShellLaunch(core.GetSite("Natural family planning"), null);
		}

		private void MnuHelpQuizClick(object sender, System.EventArgs e)
		{
			CommonWinForms.CommonFuncs.ShellLaunch(core.GetSite("Quiz"), null);
		}

		private void MnuHelpContraClick(object sender, System.EventArgs e)
		{
			CommonWinForms.CommonFuncs.ShellLaunch(core.GetSite("Natural contraceptive methods"), null);
		}

		private void MnuHelpDescrClick(object sender, System.EventArgs e)
		{
			CommonWinForms.CommonFuncs.ShellLaunch(core.GetSite("Tabelinha"), null);
		}

		private void MnuHelpSFNetClick(object sender, System.EventArgs e)
		{
			// This reads the Sites table directly instead of going through GetSite, but does the
			// same key lookup.
			CommonWinForms.CommonFuncs.ShellLaunch(core.Sites["Tabelinha at SourceForge"].ToString(), null);
		}

		private void MnuDeleteLastRowClick(object sender, System.EventArgs e)
		{
			// DeleteLastRow returns false on an empty table. The bound view shows the removal
			// without another ResetGrid.
			if (core.DeleteLastRow())
				statBar.Text = "Last row deleted.";
			else
				statBar.Text = "There exists no row to be deleted.";
		}
	}	
}
