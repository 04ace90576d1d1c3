/*
 * Supplies Excel's ribbon for the add-in and answers its callbacks. Office calls GetCustomUI for
 * the ribbon XML, read from an embedded resource. It then asks getRibbonLabel and
 * getRibbonDescription for each control's text, matching the control id against the ribbonID
 * constants. Button callbacks forward to the EwInterface given to the constructor, or to a new one
 * when none is given. The About button opens an about box attached to the Excel window.
 */
using EwAPI;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using System.Drawing;

namespace EwExcelAddIn
{
    [ComVisible(true)]
    public class EwRibbon : Microsoft.Office.Core.IRibbonExtensibility
    {
		private Microsoft.Office.Core.IRibbonUI mEwRibbon;
        private EwInterface mEwInterface;
		

		//RibbonIDs
		
		struct ribbonID
		{
			#region ribbonID
			/// <summary>
			/// The label and tooltip callbacks switch on these ids, so a control whose id is not
			/// listed here shows the error string.
			/// </summary>
			public const string strTabElectrical = "SWElectricalTabId";
			public const string strGroupCreate = "ribbonGroupCreate";
			public const string strGroupEdit = "ribbonGroupEdit";
			public const string strGroupProcess = "ribbonGroupProcess";
			public const string strGroupTools = "ribbonGroupTools";
			public const string strGroupHelp = "ribbonGroupHelp";

			public const string strBtnCreateXLSFile = "ribbonBtnCreateXLSFile";
			public const string strBtnNewProject = "ribbonBtnNewProject";
			public const string strBtnInsertMacro = "ribbonBtnInsertMacro";
			public const string strBtnStartEW = "ribbonBtnStartEW";
			public const string strBtnProjectManager = "ribbonBtnProjectManager";
			public const string strBtnXlsAutomation = "ribbonBtnXlsAutomation";
			public const string strBtnConnectedUsers = "ribbonBtnConnectedUsers";
			
			public const string strBtnOnlineHelp = "ribbonBtnOnlineHelp";
			public const string strBtnAboutEW = "ribbonBtnAboutEW";
			#endregion ribbonID
		}

        /// <summary>
        /// The Win32 SetParent call makes the first window a child of the second; OnAbout uses it.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetParent")]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);
		

        #region Constructors

        /// <summary>
        /// A null argument gives the ribbon its own EwInterface, so mEwInterface is set in every
        /// case.
        /// </summary>
        public EwRibbon(EwInterface ewInterface)
        {
            if(ewInterface != null)
            {
                mEwInterface = ewInterface;
			}
            else
            {
                mEwInterface = new EwInterface();
            }
        }
        #endregion

        #region IRibbonExtensibility Members

        /// <summary>
        /// The ribbonID argument is ignored, so the same XML is returned for every ribbon Office
        /// asks for, or null when the resource is missing.
        /// </summary>
        public string GetCustomUI(string ribbonID)
        {
			return GetResourceText("EwExcelAddIn.EwRibbon.xml");
        }

        #endregion

        #region Ribbon Callbacks

        /// <summary>
        /// Office calls this once the XML is loaded, when the XML names it as the onLoad callback;
        /// the IRibbonUI it passes is kept in mEwRibbon.
        /// </summary>
        public void Ribbon_Load(Microsoft.Office.Core.IRibbonUI ribbonUI)
        {
			mEwRibbon = ribbonUI;
		}

		/// <summary>
		/// Looks the name up in the project resources and casts the object to Icon, so the named
		/// resource must be an Icon before it is converted to a Bitmap.
		/// </summary>
		public System.Drawing.Bitmap loadRibbonIcon(string strIconName)
		{
			System.Drawing.Icon icon = null;
			if (!string.IsNullOrEmpty(strIconName))
			{
				icon = (System.Drawing.Icon)EwExcelAddIn.Properties.Resources.ResourceManager.GetObject(strIconName);
			}
			return icon.ToBitmap();
		}

		public string getRibbonLabel(Microsoft.Office.Core.IRibbonControl control)
		{
			switch (control.Id)
			{
				// The tab shows the application name from EwApiUtil, and the start button inserts
				// that name into its format string.
				case ribbonID.strTabElectrical:		return EwApiUtil.GetAPIAppName();

				case ribbonID.strGroupCreate:		return EwExcelAddIn.Properties.Strings.StrBtnCreate;
				case ribbonID.strGroupEdit:			return EwExcelAddIn.Properties.Strings.StrBtnEdit;
				case ribbonID.strGroupProcess:		return EwExcelAddIn.Properties.Strings.StrBtnProcess;
				case ribbonID.strGroupTools:		return EwExcelAddIn.Properties.Strings.StrBtnTools;
				case ribbonID.strGroupHelp:			return EwExcelAddIn.Properties.Strings.StrBtnHelp;

				case ribbonID.strBtnCreateXLSFile:		return EwExcelAddIn.Properties.Strings.StrBtnNewExcelFile;
				case ribbonID.strBtnNewProject:			return EwExcelAddIn.Properties.Strings.StrBtnNewProject;
				case ribbonID.strBtnInsertMacro:		return EwExcelAddIn.Properties.Strings.StrBtnInsertMacro;
				case ribbonID.strBtnStartEW:			return string.Format(EwExcelAddIn.Properties.Strings.StrBtnStartAppX, EwApiUtil.GetAPIAppName());
				case ribbonID.strBtnProjectManager:		return EwExcelAddIn.Properties.Strings.StrBtnProjectManager;
				case ribbonID.strBtnXlsAutomation:		return EwExcelAddIn.Properties.Strings.StrBtnExcelAutomation;
				case ribbonID.strBtnConnectedUsers:		return EwExcelAddIn.Properties.Strings.StrBtnConnectedUser;

				case ribbonID.strBtnOnlineHelp:		return EwExcelAddIn.Properties.Strings.StrBtnOnlineHelp;
				case ribbonID.strBtnAboutEW:		return EwExcelAddIn.Properties.Strings.StrBtnAbout;
			}

           // Any other id, including one added to the XML but not to this switch, gets StrError.
           return EwExcelAddIn.Properties.Strings.StrError;
		}

		public string getRibbonDescription(Microsoft.Office.Core.IRibbonControl control)
		{
			// Only buttons have tooltips here; the tab and group ids fall through to StrError,
			// like unknown ids.
			switch (control.Id)
			{

				case ribbonID.strBtnCreateXLSFile:		return EwExcelAddIn.Properties.Strings.StrBtnNewExcelFileTooltip;
				case ribbonID.strBtnNewProject:			return EwExcelAddIn.Properties.Strings.StrBtnNewProjectTooltip;
				case ribbonID.strBtnInsertMacro:		return EwExcelAddIn.Properties.Strings.StrBtnInsertMacroTooltip;
				case ribbonID.strBtnStartEW:			return string.Format(EwExcelAddIn.Properties.Strings.StrBtnStartAppXTooltip, EwApiUtil.GetAPIAppName());
				case ribbonID.strBtnProjectManager:		return EwExcelAddIn.Properties.Strings.StrBtnProjectManagerTooltip;
				case ribbonID.strBtnXlsAutomation:		return EwExcelAddIn.Properties.Strings.StrBtnExcelAutomationTooltip;
				case ribbonID.strBtnConnectedUsers:		return EwExcelAddIn.Properties.Strings.StrBtnConnectedUserToolTip;

				case ribbonID.strBtnOnlineHelp:		return EwExcelAddIn.Properties.Strings.StrBtnOnlineHelpTooltip;
				case ribbonID.strBtnAboutEW:		return EwExcelAddIn.Properties.Strings.StrBtnAboutTooltip;
			}

			return EwExcelAddIn.Properties.Strings.StrError;
		}

		

		/// <summary>
		/// Each click callback only passes the request to the matching EwInterface method; the
		/// control argument is not used.
		/// </summary>
		public void OnNewProject(Microsoft.Office.Core.IRibbonControl control)
		{
			if (null != mEwInterface)
			{
				mEwInterface.createNewProject();
			}
		}

		public void OnNewXlsFile(Microsoft.Office.Core.IRibbonControl control)
		{
			if (null != mEwInterface)
			{
				mEwInterface.newXlsFile();
			}
		}

		public void OnInsertMacro(Microsoft.Office.Core.IRibbonControl control)
		{
			if (null != mEwInterface)
			{
				mEwInterface.insertMacro();
			}
		}

		public void OnStartEw(Microsoft.Office.Core.IRibbonControl control)
		{
			if (null != mEwInterface)
			{
				mEwInterface.startElecworks();
			}
		}

		public void OnProjectManager(Microsoft.Office.Core.IRibbonControl control)
		{
			if (null != mEwInterface)
			{
				mEwInterface.openProjectManager();
			}
		}

		public void OnlaunchXlsAutomation(Microsoft.Office.Core.IRibbonControl control)
		{
			if (null != mEwInterface)
			{
				mEwInterface.launchXlsAutomation();
			}
		}

		public void OnOnlineHelp(Microsoft.Office.Core.IRibbonControl control)
		{
			if (null != mEwInterface)
			{
				mEwInterface.showOnlineHelp();
			}
		}

		public void OnConnectedUsers(Microsoft.Office.Core.IRibbonControl control)
		{
			if (null != mEwInterface)
			{
				mEwInterface.openConnectedUsers();
			}
		}

		public void OnAbout(Microsoft.Office.Core.IRibbonControl control)
		{
			// A new about box is made on every click. SetParent makes it a child of this process's
			// main window, which is Excel's, and Show opens it without blocking.
			EwAboutBox eb = new EwAboutBox();
            SetParent(eb.Handle, System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);
            eb.Show();
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Finds the manifest resource whose name equals the given one, ignoring case, and reads
		/// the whole stream as text. Returns null when no resource name matches.
		/// </summary>
		private static string GetResourceText(string resourceName)
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            string[] resourceNames = asm.GetManifestResourceNames();
            for (int i = 0; i < resourceNames.Length; ++i)
            {
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
            }
            return null;
        }

        #endregion
    }
}
