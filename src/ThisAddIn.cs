using Excel = Microsoft.Office.Interop.Excel;

namespace EwExcelAddIn
{
	/// <summary>
	/// The class that Excel creates when it loads the add-in: it holds Excel's application and hands
	/// Excel the ribbon.
	/// </summary>
	public class ThisAddIn
	{
		public ThisAddIn(Excel.Application application)
		{
			Application = application;
			Globals.ThisAddIn = this;
		}

		public Excel.Application Application { get; }

		public Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
		{
			return new EwRibbon(new EwInterface());
		}
	}

	public static class Globals
	{
		public static ThisAddIn ThisAddIn { get; internal set; }
	}
}
