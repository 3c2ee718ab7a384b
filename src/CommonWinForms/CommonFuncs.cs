using System;
using System.Diagnostics; // para lançar processos como browser, acrobat etc.
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace TelveTix.CommonWinForms
{
	public class CommonFuncs
	{
		public CommonFuncs(){}

		/// <summary>
		/// Executes an application or a document using operating system methods.
		/// </summary>
		/// <param name="FileOrDoc">Can be an application or a document</param>
		/// <param name="Arguments">Can be a filename or anything to be passed as an argument</param>
		public static void ShellLaunch(string FileOrDoc, string Arguments)
		{
			//**** Lança Processos ****
			Process p = new Process();
			p.EnableRaisingEvents = false; // Does not raise exit event
			p.StartInfo.FileName = FileOrDoc;
			p.StartInfo.Arguments = Arguments;
			// Start failures, such as a missing file or no associated program, are ignored, so
			// callers get no error.
			try {
				p.Start();
			} catch {}
		}

		public static string BuildWindowTitle(string Suffix, string FileName)
		{
			StringBuilder sb = new StringBuilder(256);
			sb.Append(Application.ProductName);
			sb.Append(" ");
			// Keeps the first three characters, e.g. "2.0.1234" becomes "2.0"; a shorter version
			// string throws.
			sb.Append(Application.ProductVersion.Substring(0, 3));
			if (Suffix != null) {
				sb.Append(" " + Suffix);
			}
			if (FileName != null) {
				sb.Append(" - " + Path.GetFileName(FileName));
			}
			return sb.ToString();
		}
		
		public static void ShowError(Exception x)
		{
			MessageBox.Show(
				x.Message, "Error", 
				MessageBoxButtons.OK, MessageBoxIcon.Warning,
				MessageBoxDefaultButton.Button1);
		}
		
		public static void ShowError(Exception x, StatusBar StatBar)
		{
			ShowError(x);
			// The dialog is shown before the status bar is touched, so a null StatBar still shows
			// it and then throws.
			StatBar.Text = x.Message;
		}
	}
}
