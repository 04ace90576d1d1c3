/*
 * Inserts macros chosen in a dialog into the active worksheet as new rows, and lists their names
 * on a separate sheet. The active sheet needs a header row: the first row whose column A text
 * starts with '#', holding a "#mac_name" column. checkActiveSheet finds that row and column and
 * caches them in two fields that the row-writing methods read. For each chosen macro, insertMacro
 * reads its name and variables through EwAPI and addMacroOnActiveSheet inserts a row at the active
 * cell. insertVariableOnRow then writes each variable into a matching header column, or into a
 * numbered name/value column pair that it adds when absent.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EwAPI;
using EwExcelAddIn.Properties;
using Excel = Microsoft.Office.Interop.Excel;


namespace EwExcelAddIn
{
	partial class EwMacroManager
	{
		/// <summary>
		/// The same text names the sheet that initWorkbook adds and is matched as a substring of
		/// sheet names by getMacroListWorkSheet.
		/// </summary>
		private string mStrNamedRange_MacroList = "MacroList";
		private string mStrCol_MacroName = "#mac_name";
		private string mStrCol_MacroVarName = "#mac_var_name";
		private string mStrCol_MacroVarValue = "#mac_var_value";
		/// <summary>
		/// Header row and macro name column, 1-based, or -1 when not found. Only checkActiveSheet
		/// sets them, so it must run before the methods that read them.
		/// </summary>
		private int mnRowHeader = -1;
		private int mnColMacroName = -1;

		public EwMacroManager()
		{
		}

		/// <summary>
		/// Scans column A from row 1 for as many rows as UsedRange reports, so "#mac_name" in A1
		/// gives 1. A COM error yields -1, the same as no match.
		/// </summary>
		private int lookForHeaderRow()
		{
			try
			{
				Excel.Worksheet xlsWorksheet = getActiveWorkSheet();
				int nRowCount = xlsWorksheet.UsedRange.Rows.Count;
				for (int i = 1; i <= nRowCount; i++)
				{
					if (xlsWorksheet.Cells[i, 1].Text.IndexOf('#') == 0)
					{
						return i;
					}
				}
			}
			catch
			{
				return -1;
			}
			return -1;
		}

		/// <summary>
		/// Compares displayed text ignoring case across as many columns as UsedRange reports; -1
		/// means no match or an error.
		/// </summary>
		private int lookForColName(int nRowHeader, string strColName)
		{
			try
			{
				Excel.Worksheet xlsWorksheet = getActiveWorkSheet();
				int nColCount = xlsWorksheet.UsedRange.Columns.Count;
				for (int i = 1; i <= nColCount; i++)
				{
					if (string.Equals((string)xlsWorksheet.Cells[nRowHeader, i].Text, strColName, StringComparison.OrdinalIgnoreCase))
					{
						return i;
					}
				}
			}
			catch
			{
				return -1;
			}
			return -1;
		}

		private Excel.Worksheet getActiveWorkSheet()
		{
			Excel.Worksheet xlsWorksheet = Globals.ThisAddIn.Application.ActiveSheet;
			return xlsWorksheet;
		}

		/// <summary>
		/// Matching is a case-sensitive substring test, so a sheet named "MacroList (2)" also
		/// matches; the first match in workbook order wins.
		/// </summary>
		private Excel.Worksheet getMacroListWorkSheet()
		{
			foreach (Excel.Worksheet worksheet in Globals.ThisAddIn.Application.ActiveWorkbook.Worksheets)
			{
				if (worksheet.Name.Contains(mStrNamedRange_MacroList))
					return worksheet;
			}
			return null;
		}

		private bool checkActiveSheet()
		{
			mnRowHeader = -1;
			mnColMacroName = -1;
			getActiveWorkSheet();
			mnRowHeader = lookForHeaderRow();
			if (mnRowHeader == -1)
			{
				return false;
			}
			mnColMacroName = lookForColName(mnRowHeader, mStrCol_MacroName);
			if (mnColMacroName == -1)
			{
				return false;
			}
			return true;
		}

		private void addVariableValueColumns(Microsoft.Office.Interop.Excel.Worksheet xlsWorksheet, int nMacroIndex, out int nColVarName, out int nColValue)
		{
			// End(xlToRight) from the header row's first cell stops at the last filled cell before
			// a blank. With headers in A to C and index 1, the new pair goes to D "#mac_var_name1"
			// and E "#mac_var_value1".
			int lastCell = (int)xlsWorksheet.Rows[mnRowHeader, Type.Missing].End(Microsoft.Office.Interop.Excel.XlDirection.xlToRight).Column;
			
			nColVarName = lastCell + 1;
			nColValue = nColVarName + 1;

			xlsWorksheet.Cells[mnRowHeader, nColVarName] = mStrCol_MacroVarName + nMacroIndex.ToString();
			xlsWorksheet.Cells[mnRowHeader, nColValue] = mStrCol_MacroVarValue + nMacroIndex.ToString();
		}

		/// <summary>
		/// nMacroIndex counts only variables without a column of their own. With variables X and Y
		/// and no header named either, X goes to pair 1 and Y to pair 2; if a header is named X,
		/// X's value goes there and Y uses pair 1.
		/// </summary>
		private void insertVariableOnRow(Microsoft.Office.Interop.Excel.Worksheet xlsWorksheet, int nRow, List<string> strListMacroVar, string strValueToSet)
		{
			int nMacroIndex = 1;
			foreach (string strVarName in strListMacroVar)
			{
				int nColVarName = lookForColName(mnRowHeader, strVarName);
				if (nColVarName > 0)
				{
					xlsWorksheet.Cells[nRow, nColVarName] = strValueToSet;
				}
				else
				{
					nColVarName = lookForColName(mnRowHeader, mStrCol_MacroVarName + nMacroIndex.ToString());
					int nColValue = lookForColName(mnRowHeader, mStrCol_MacroVarValue + nMacroIndex.ToString());
					// A pair is added when either of its columns is missing, and values are
					// written only when both columns are known.
					if(nColVarName == -1 || nColValue == -1)
					{
						addVariableValueColumns(xlsWorksheet, nMacroIndex, out nColVarName, out nColValue);
					}
					if (nColVarName > 0 && nColValue > 0)
					{
						xlsWorksheet.Cells[nRow, nColVarName] = strVarName;
						xlsWorksheet.Cells[nRow, nColValue] = strValueToSet;
						nMacroIndex++;
					}
				}
			}
		}

		/// <summary>
		/// checkActiveSheet runs again for each macro because earlier macros may have added header
		/// columns. Nothing is written when the active cell is on or above the header row.
		/// </summary>
		private void addMacroOnActiveSheet(string strMacroName, List<string> strListMacroVar)
		{
			if (!checkActiveSheet())
				return;
			int nActiveCellRow = Globals.ThisAddIn.Application.ActiveCell.Row;
			if (nActiveCellRow <= mnRowHeader)
				return;

			Excel.Worksheet xlsWorksheet = getActiveWorkSheet();
			// Insert pushes the active row and those below it down, leaving a blank row at the
			// active cell's row.
			xlsWorksheet.Rows[nActiveCellRow, Type.Missing].Insert();
			xlsWorksheet.Cells[nActiveCellRow, mnColMacroName] = strMacroName;

			insertVariableOnRow(xlsWorksheet, nActiveCellRow, strListMacroVar, "?");
		}

		/// <summary>
		/// The project is closed in finally whether reading succeeds or throws. On an error code or
		/// exception, the list holds whatever was read, possibly nothing.
		/// </summary>
		private List<string> getMacroVariables(EwAPI.EwProjectX ewProjectX)
		{
			List<string> strListMacroVar = new List<string>();
			EwErrorCode eError;
			try
			{
				ewProjectX.open(EwOpenProjectMode.kOpenForRead);
				System.Array strMacroVariables = ewProjectX.getMacroVariables(out eError);
				if (eError == EwErrorCode.EW_NONE)
				{
					for(int nIndex = 0; nIndex < strMacroVariables.Length; nIndex++)
					{
						string strMacVar = (string)strMacroVariables.GetValue(nIndex);
						strListMacroVar.Add(strMacVar);
					}
				}
			}
			catch(Exception)
			{
				eError = EwErrorCode.EW_UNDEFINED_ERROR;
			}
			finally
			{
				ewProjectX.close();
			}
			return strListMacroVar;
		}

		/// <summary>
		/// Column A of the MacroList sheet lists each inserted macro once, in the row below its last
		/// used row.
		/// </summary>
		private void addMacroToMacroListRange(Excel.Worksheet xlsWorksheet, string strMacroName)
		{
			int nRow = xlsWorksheet.UsedRange.Rows.Count;
			for (int i = 1; i <= nRow; i++)
			{
				// The test is an exact, case-sensitive match on displayed text.
				if (xlsWorksheet.Cells[i, 1].Text == strMacroName)
					return;
			}
			// When column A of the last counted row is blank, as on an empty sheet, the name goes
			// into that row rather than the next.
			if (xlsWorksheet.Cells[nRow, 1].Text != "")
				nRow++;
			xlsWorksheet.Cells[nRow, 1] = strMacroName;
		}

		/// <summary>
		/// Prepares a new workbook for macro rows: the macro name header in A1 of its active sheet and
		/// a MacroList sheet.
		/// </summary>
		public void initWorkbook(Excel.Workbook xlsWorkbook)
		{
			// Written before the sheet is added, so "#mac_name" lands on the originally active
			// sheet and satisfies both header checks there.
			xlsWorkbook.ActiveSheet.Cells[1, 1] = mStrCol_MacroName;
			xlsWorkbook.Worksheets.Add().Name = mStrNamedRange_MacroList;
		}

		public void insertMacro(ref EwEnvironmentX ewEnvironment, ref EwApplicationX ewApplicationX)
		{
			if (!checkActiveSheet())
			{
				MessageBox.Show(string.Format(Strings.StrErrorWorksheetColumnName, mStrCol_MacroName), Strings.StrError);
				return;
			}

			EwDialogMacroSelectorX ewDlgMacroSelectorX = null;
			EwErrorCode eError;

			ewDlgMacroSelectorX = ewApplicationX.getEwDialogMacroSelector(out eError);
			if (ewDlgMacroSelectorX == null)
				return;

			object oSelectedMacroID;
			// The chosen macro IDs come back as an array; the dialog's COM object is released and
			// a collection forced before any project is read.
			bool bOK = ewDlgMacroSelectorX.show(out oSelectedMacroID, out eError);
			if (ewDlgMacroSelectorX != null)
				System.Runtime.InteropServices.Marshal.ReleaseComObject(ewDlgMacroSelectorX);
			ewDlgMacroSelectorX = null;
			System.GC.Collect();

			if (!bOK)
				return;

			EwProjectManagerX mngrMacroProject = ewEnvironment.getEwMacroManager(out eError);
			Array nSelectedMacroID = (System.Array)oSelectedMacroID;
			if (mngrMacroProject == null)
				return;

            Excel.Worksheet xlsWorksheet = getMacroListWorkSheet();
			try
			{
				// IDs are handled in selection order. An exception shows its message and skips the
				// remaining IDs, but the manager is still released afterwards.
				for (int nIndex = 0; nIndex < nSelectedMacroID.Length; nIndex++)
				{
					int nMacroID = (int)nSelectedMacroID.GetValue(nIndex);
					EwProjectX projectMacro = mngrMacroProject.findEwProjectByID(nMacroID, out eError);

					string strMacroName = projectMacro.getName(out eError);
					List<string> strListMacroVar = getMacroVariables(projectMacro);

					addMacroOnActiveSheet(strMacroName, strListMacroVar);
					if (xlsWorksheet != null)
						addMacroToMacroListRange(xlsWorksheet, strMacroName);
				}
			}
			catch (Exception ex)
			{
				string strErrorMsg = ex.Message;
				MessageBox.Show(strErrorMsg, Strings.StrError);
			}

			if (mngrMacroProject != null)
				System.Runtime.InteropServices.Marshal.ReleaseComObject(mngrMacroProject);
			mngrMacroProject = null;
		}
	}
}
