/*
 * Drives the add-in the way the host program does. Each test gets a fresh Excel application and
 * ribbon, looks up a control's callback names in the ribbon XML, and invokes them by reflection. A
 * button press swaps the console's input and output, so typed answers to the macro selector are
 * fed in and printed dialog messages can be compared. Parallel runs are off because every test
 * redirects the shared Console, and ThisAddIn's constructor overwrites the static
 * Globals.ThisAddIn.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using EwAPI;
using Microsoft.Office.Core;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;
using Strings = EwExcelAddIn.Properties.Strings;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EwExcelAddIn.Tests
{
	/// <summary>Each test loads the add-in as Excel does and presses its buttons through the ribbon XML.</summary>
	public class RibbonTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test starts with its own application,
		/// no workbook, and a fresh ribbon.
		/// </summary>
		private Excel.Application mApplication = new Excel.Application();
		private object mRibbon;
		private XElement mCustomUI;

		public RibbonTests()
		{
			mRibbon = new ThisAddIn(mApplication).CreateRibbonExtensibilityObject();
			mCustomUI = XElement.Parse(((IRibbonExtensibility)mRibbon).GetCustomUI("Microsoft.Excel.Workbook"));
		}

		private object call(string strName, object oArgument)
		{
			return mRibbon.GetType().GetMethod(strName).Invoke(mRibbon, new[] { oArgument });
		}

		/// <summary>Presses a button; the text is what the user types, the result what the stand-ins print.</summary>
		private string click(string strId, string strInput = "")
		{
			StringWriter output = new StringWriter();
			// With empty input, the first ReadLine returns null, which the macro selector treats
			// as cancel; input "1,2\n" selects ids 1 and 2. Output stays redirected until the next
			// click replaces it.
			Console.SetIn(new StringReader(strInput));
			Console.SetOut(output);
			call((string)mCustomUI.Descendants().Single(e => (string)e.Attribute("id") == strId).Attribute("onAction"), new RibbonControl(strId));
			return output.ToString();
		}

		/// <summary>
		/// Returns the first sheet of a new workbook, with the header #mac_name | VOLTAGE and one
		/// row, Existing. A MacroList sheet is added last, and the active cell is on row 2, where
		/// inserted macros go.
		/// </summary>
		private Excel.Worksheet macroBook()
		{
			Excel.Worksheet worksheet = mApplication.Workbooks.Add().ActiveSheet;
			worksheet.Cells[1, 1] = "#mac_name";
			worksheet.Cells[1, 2] = "VOLTAGE";
			worksheet.Cells[2, 1] = "Existing";
			mApplication.ActiveWorkbook.Worksheets.Add().Name = "MacroList";
			mApplication.ActiveCell = worksheet.Cells[2, 1];
			return worksheet;
		}

		private static string[] row(Excel.Worksheet worksheet, int nRow)
		{
			// Reads as many cells as the widest row has, and cells past the end of a shorter row
			// read as empty strings.
			return Enumerable.Range(1, worksheet.UsedRange.Columns.Count).Select(nCol => (string)worksheet.Cells[nRow, nCol].Text).ToArray();
		}

		[Fact]
		public void RibbonCallbacksLabelsTooltipsAndIcons()
		{
			string[] strCallbacks = { "onLoad", "loadImage", "getLabel", "getScreentip", "onAction" };
			foreach (XAttribute attribute in mCustomUI.DescendantsAndSelf().Attributes().Where(a => strCallbacks.Contains(a.Name.LocalName)))
				Assert.True(mRibbon.GetType().GetMethod(attribute.Value) != null, attribute.Value);

			XElement[] controls = mCustomUI.Descendants().Where(e => e.Attribute("id") != null).ToArray();
			// Fifteen id-bearing elements are expected. Only buttons must also have a screentip
			// and an image.
			Assert.Equal(15, controls.Length);
			foreach (XElement control in controls)
			{
				RibbonControl ribbonControl = new RibbonControl((string)control.Attribute("id"));
				Assert.NotEqual(Strings.StrError, call((string)control.Attribute("getLabel"), ribbonControl));
				if (control.Name.LocalName == "button")
				{
					Assert.NotEqual(Strings.StrError, call((string)control.Attribute("getScreentip"), ribbonControl));
					Assert.NotNull(call((string)mCustomUI.Attribute("loadImage"), (string)control.Attribute("image")) as System.Drawing.Bitmap);
				}
			}
			// An unknown id is expected to get the error string as its label, and the id
			// ribbonGroupEdit is expected to have no description.
			Assert.Equal(Strings.StrError, call("getRibbonLabel", new RibbonControl("unknown")));
			Assert.Equal(Strings.StrError, call("getRibbonDescription", new RibbonControl("ribbonGroupEdit")));
		}

		[Fact]
		public void InsertMacroWritesRowsVariablesAndMacroList()
		{
			Excel.Worksheet worksheet = macroBook();
			// Macros 1 and 2 are expected at rows 2 and 3 in that order, each with ? under the
			// existing VOLTAGE column and its variable in a new name/value column pair. The row
			// Existing moves down to row 4.
			click("ribbonBtnInsertMacro", "1,2\n");

			Assert.Equal(new[] { "#mac_name", "VOLTAGE", "#mac_var_name1", "#mac_var_value1" }, row(worksheet, 1));
			Assert.Equal(new[] { "Light circuit", "?", "LAMP_COUNT", "?" }, row(worksheet, 2));
			Assert.Equal(new[] { "Motor starter", "?", "MOTOR_POWER", "?" }, row(worksheet, 3));
			Assert.Equal("Existing", row(worksheet, 4)[0]);

			// Inserting macro 1 again is expected to leave each macro in MacroList once, with row
			// 3 empty.
			click("ribbonBtnInsertMacro", "1\n");
			Excel.Worksheet macroList = mApplication.ActiveWorkbook.Worksheets.Last();
			Assert.Equal(new[] { "Motor starter", "Light circuit", "" }, new[] { 1, 2, 3 }.Select(nRow => (string)macroList.Cells[nRow, 1].Text));
		}

		[Fact]
		public void InsertMacroOnHeaderRowOrWithoutSelectionInsertsNothing()
		{
			Excel.Worksheet worksheet = macroBook();
			// A blank line cancels the selector, and a selection on the header row is then
			// expected to insert nothing either.
			click("ribbonBtnInsertMacro", "\n");
			mApplication.ActiveCell = worksheet.Cells[1, 1];
			click("ribbonBtnInsertMacro", "1\n");
			Assert.Equal(2, worksheet.UsedRange.Rows.Count);
			Assert.Equal("Existing", row(worksheet, 2)[0]);
		}

		[Fact]
		public void NewExcelFileIsReadyForMacros()
		{
			Excel.Workbook workbook = mApplication.Workbooks.Add();
			click("ribbonBtnCreateXLSFile");
			Assert.NotSame(workbook, mApplication.ActiveWorkbook);
			Assert.Equal("#mac_name", mApplication.ActiveSheet.Cells[1, 1].Text);
			Assert.Equal("MacroList", mApplication.ActiveWorkbook.Worksheets.Last().Name);

			mApplication.ActiveCell = mApplication.ActiveSheet.Cells[2, 1];
			click("ribbonBtnInsertMacro", "3\n");
			Assert.Equal(new[] { "Socket outlet", "SOCKET_COUNT", "?" }, row(mApplication.ActiveSheet, 2));
			Assert.Equal("Socket outlet", mApplication.ActiveWorkbook.Worksheets.Last().Cells[1, 1].Text);
		}

		[Fact]
		public void StartTwiceStartsOnce()
		{
			// The second click finds the application already started, so the start message appears
			// only once.
			Assert.Equal(EwApiUtil.GetAPIAppName() + " started", (click("ribbonBtnStartEW") + click("ribbonBtnStartEW")).Trim());
		}

		[Fact]
		public void DialogButtonsShowTheirDialogs()
		{
			// Starting first keeps the start message out of the first dialog's output.
			click("ribbonBtnStartEW");
			Assert.Equal("New project dialog shown", click("ribbonBtnNewProject").Trim());
			Assert.Equal("Project manager dialog shown", click("ribbonBtnProjectManager").Trim());
			Assert.Equal("Excel automation dialog shown", click("ribbonBtnXlsAutomation").Trim());
			Assert.Equal("Connected users dialog shown", click("ribbonBtnConnectedUsers").Trim());
		}

		[Fact]
		public void AboutShowsTheApplicationName()
		{
			click("ribbonBtnAboutEW");
			EwAboutBox aboutBox = System.Windows.Forms.Application.OpenForms.OfType<EwAboutBox>().Single();
			Assert.Contains(aboutBox.Controls.Cast<System.Windows.Forms.Control>(), c => c.Text.Contains(EwApiUtil.GetAPIAppName()));
			aboutBox.Close();
		}
	}
}
