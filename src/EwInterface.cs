using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using EwAPI;
using EwExcelAddIn.Properties;

namespace EwExcelAddIn
{
	/// <summary>
	/// What the ribbon buttons do. The CAD application is started once, by the Start button or by the
	/// first button that needs it, and its environment and application are kept for the others.
	/// </summary>
	public class EwInterface
	{
		private EwEnvironmentX mEwEnvironmentX = null;
		private EwApplicationX mEwApplicationX = null;
		private EwMacroManager mEwMacroManager = new EwMacroManager();

		public bool startElecworks()
		{
			if (mEwApplicationX != null)
				return true;
			EwErrorCode eError;
			mEwEnvironmentX = new EwEnvironmentX();
			mEwApplicationX = mEwEnvironmentX.getEwApplication(out eError);
			if (eError != EwErrorCode.EW_NONE)
				mEwApplicationX = null;
			return mEwApplicationX != null;
		}

		public void newXlsFile()
		{
			mEwMacroManager.initWorkbook(Globals.ThisAddIn.Application.Workbooks.Add());
		}

		public void insertMacro()
		{
			if (startElecworks())
				mEwMacroManager.insertMacro(ref mEwEnvironmentX, ref mEwApplicationX);
		}

		public void createNewProject()
		{
			EwErrorCode eError;
			if (startElecworks())
				showDialog(mEwApplicationX.getEwDialogNewProject(out eError), ewDlgX => ewDlgX.show(out eError));
		}

		public void openProjectManager()
		{
			EwErrorCode eError;
			if (startElecworks())
				showDialog(mEwApplicationX.getEwDialogProjectManager(out eError), ewDlgX => ewDlgX.show(out eError));
		}

		public void launchXlsAutomation()
		{
			EwErrorCode eError;
			if (startElecworks())
				showDialog(mEwApplicationX.getEwDialogExcelAutomation(out eError), ewDlgX => ewDlgX.show(out eError));
		}

		public void openConnectedUsers()
		{
			EwErrorCode eError;
			if (startElecworks())
				showDialog(mEwApplicationX.getEwDialogConnectedUsers(out eError), ewDlgX => ewDlgX.show(out eError));
		}

		public void showOnlineHelp()
		{
			Process.Start(Strings.StrUrlOnlineHelp);
		}

		/// <summary>
		/// Shows the application's dialog and releases it, as insertMacro does with the macro selector.
		/// </summary>
		private void showDialog<T>(T ewDlgX, Func<T, bool> show) where T : class
		{
			if (ewDlgX == null)
				return;
			show(ewDlgX);
			Marshal.ReleaseComObject(ewDlgX);
		}
	}
}
