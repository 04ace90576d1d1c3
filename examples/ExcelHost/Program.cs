// The host example: does Excel's part and no more. It loads the add-in, lists its ribbon through the
// ribbon XML's callbacks, then reads commands: row N, click ID, print, quit. BOOK's sheets come in
// name order, the MacroList sheet last as the add-in lays out a new workbook; the first one is active.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using EwExcelAddIn;
using Microsoft.Office.Core;
using Excel = Microsoft.Office.Interop.Excel;

static class Program
{
	[STAThread]
	static int Main(string[] args)
	{
		Excel.Application application = new Excel.Application();
		Excel.Workbook workbook = application.Workbooks.Add();
		// Files are sorted first by whether the name is MacroList.tsv (false sorts before true, so
		// that file comes last) and then by ordinal name. For example, B.tsv, MacroList.tsv and
		// a.tsv load as B.tsv, a.tsv, MacroList.tsv. With no argument, no file is loaded.
		string[] strFiles = args.Length > 0 ? Directory.GetFiles(args[0], "*.tsv").OrderBy(f => Path.GetFileName(f) == "MacroList.tsv").ThenBy(f => f, StringComparer.Ordinal).ToArray() : new string[0];
		for (int i = 0; i < strFiles.Length; i++)
		{
			// The first file fills the sheet that the new workbook already has, which is the
			// active one; each later file gets an added sheet.
			Excel.Worksheet worksheet = i == 0 ? workbook.ActiveSheet : workbook.Worksheets.Add();
			worksheet.Name = Path.GetFileNameWithoutExtension(strFiles[i]);
			string[] strLines = File.ReadAllLines(strFiles[i]);
			for (int nRow = 0; nRow < strLines.Length; nRow++)
			{
				string[] strValues = strLines[nRow].Split('\t');
				// Empty fields are left unset rather than written as empty strings. TSV rows and
				// fields count from 0, and cells count from 1.
				for (int nCol = 0; nCol < strValues.Length; nCol++)
					if (strValues[nCol] != "")
						worksheet.Cells[nRow + 1, nCol + 1] = strValues[nCol];
			}
		}

		// Constructing ThisAddIn also sets Globals.ThisAddIn, which EwInterface.newXlsFile reads,
		// so this has to happen before any click.
		object ribbon = new ThisAddIn(application).CreateRibbonExtensibilityObject();
		XElement customUI = XElement.Parse(((IRibbonExtensibility)ribbon).GetCustomUI("Microsoft.Excel.Workbook"));
		call(ribbon, (string)customUI.Attribute("onLoad"), (IRibbonUI)null);
		// Every element that has an id is listed, not only buttons, so each one needs a getLabel
		// attribute; a missing one gives GetMethod a null name, which throws.
		foreach (XElement control in customUI.Descendants().Where(e => e.Attribute("id") != null))
		{
			IRibbonControl ribbonControl = new RibbonControl((string)control.Attribute("id"));
			string strLine = ribbonControl.Id + " | " + call(ribbon, (string)control.Attribute("getLabel"), ribbonControl);
			if (control.Attribute("getScreentip") != null)
				strLine += " | " + call(ribbon, (string)control.Attribute("getScreentip"), ribbonControl);
			if (control.Attribute("image") != null)
			{
				// The image loader is named once, on the root element, and it receives the
				// control's image name rather than the control.
				Bitmap bitmap = (Bitmap)call(ribbon, (string)customUI.Attribute("loadImage"), (string)control.Attribute("image"));
				strLine += " | image " + bitmap.Width + "x" + bitmap.Height;
			}
			Console.WriteLine(strLine);
		}

		string strCommand;
		while ((strCommand = Console.ReadLine()) != null && strCommand.Trim() != "quit")
		{
			string[] strWords = strCommand.Trim().Split(' ');
			// A failure in one command is printed, and the loop goes on. Examples are a bad row
			// number, an id that Single does not find exactly once, or an exception from a
			// callback.
			try
			{
				if (strWords[0] == "row")
					application.ActiveCell = application.ActiveSheet.Cells[int.Parse(strWords[1]), 1];
				else if (strWords[0] == "click")
					call(ribbon, (string)customUI.Descendants().Single(e => (string)e.Attribute("id") == strWords[1]).Attribute("onAction"), new RibbonControl(strWords[1]));
				else if (strWords[0] == "print")
					foreach (Excel.Worksheet worksheet in application.ActiveWorkbook.Worksheets)
					{
						Console.WriteLine("== " + worksheet.Name);
						Excel.Range usedRange = worksheet.UsedRange;
						for (int nRow = 1; nRow <= usedRange.Rows.Count; nRow++)
							Console.WriteLine(string.Join("\t", Enumerable.Range(1, usedRange.Columns.Count).Select(nCol => (string)worksheet.Cells[nRow, nCol].Text)));
					}
			}
			catch (Exception ex)
			{
				// Invoke wraps a callback's exception in a TargetInvocationException, so the inner
				// exception carries the useful message.
				Console.WriteLine("error: " + (ex.InnerException ?? ex).Message);
			}
			System.Windows.Forms.Application.DoEvents();
		}
		return 0;
	}

	/// <summary>Calls a ribbon callback by its name, as Excel does.</summary>
	static object call(object ribbon, string strName, object oArgument)
	{
		return ribbon.GetType().GetMethod(strName).Invoke(ribbon, new[] { oArgument });
	}
}
