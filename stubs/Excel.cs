// Stand-in for Excel's object model (Microsoft.Office.Interop.Excel); Excel does not run here.
// Cells hold their values in memory, rows and columns count from 1.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
	public enum XlDirection { xlToRight = -4161 }

	public class Application
	{
		public Application() { Workbooks = new Workbooks { mApplication = this }; }
		public Workbooks Workbooks { get; }
		public Workbook ActiveWorkbook { get; internal set; }
		public Worksheet ActiveSheet { get { return ActiveWorkbook?.ActiveSheet; } }
		/// <summary>
		/// This stub lets callers set the property to move the selection, whereas Excel's
		/// Application.ActiveCell is read-only and changes through Range.Activate or Select.
		/// </summary>
		public Range ActiveCell { get; set; }
	}

	public class Workbooks
	{
		internal Application mApplication;
		public Workbook Add()
		{
			Workbook workbook = new Workbook();
			workbook.ActiveSheet = workbook.Worksheets.Add();
			mApplication.ActiveWorkbook = workbook;
			mApplication.ActiveCell = new Range(workbook.ActiveSheet, 1, 1, 1, 1);
			return workbook;
		}
	}

	public class Workbook
	{
		public Worksheets Worksheets { get; } = new Worksheets();
		public Worksheet ActiveSheet { get; internal set; }
	}

	/// <summary>Add() puts a new sheet after the last one and leaves the active sheet as it is.</summary>
	public class Worksheets : List<Worksheet>
	{
		/// <summary>
		/// Excel instead puts the new sheet before the active one and makes it active.
		/// </summary>
		public Worksheet Add()
		{
			Worksheet worksheet = new Worksheet { Name = "Sheet" + (Count + 1) };
			Add(worksheet);
			return worksheet;
		}
	}

	public class Worksheet
	{
		internal List<List<object>> mRows = new List<List<object>>();
		public string Name { get; set; }
		public Range Cells { get { return new Range(this, 1, 1, int.MaxValue, int.MaxValue); } }
		public Range Rows { get { return Cells.Rows; } }
		/// <summary>
		/// Here the range always starts at row 1, column 1, while Excel's UsedRange starts at the
		/// first used cell.
		/// </summary>
		public Range UsedRange { get { return new Range(this, 1, 1, Math.Max(1, mRows.Count), mRows.Select(row => row.Count).DefaultIfEmpty(1).Max()); } }

		internal object get(int nRow, int nCol) { return nRow <= mRows.Count && nCol <= mRows[nRow - 1].Count ? mRows[nRow - 1][nCol - 1] : null; }

		internal void set(int nRow, int nCol, object oValue)
		{
			while (mRows.Count < nRow)
				mRows.Add(new List<object>());
			while (mRows[nRow - 1].Count < nCol)
				mRows[nRow - 1].Add(null);
			mRows[nRow - 1][nCol - 1] = oValue;
		}
	}

	public class Range
	{
		private Worksheet mSheet;
		private int mnRows, mnCols;

		internal Range(Worksheet sheet, int nRow, int nCol, int nRows, int nCols)
		{
			mSheet = sheet; Row = nRow; Column = nCol; mnRows = nRows; mnCols = nCols; Count = nRows * nCols;
		}

		public int Row { get; }
		public int Column { get; }
		public int Count { get; private set; }
		public Range Rows { get { return new Range(mSheet, Row, Column, mnRows, mnCols) { Count = mnRows }; } }
		public Range Columns { get { return new Range(mSheet, Row, Column, mnRows, mnCols) { Count = mnCols }; } }
		public string Text { get { return Convert.ToString(mSheet.get(Row, Column)); } }

		/// <summary>[row, col] is one cell; [row, Type.Missing] is the whole row. Setting gives the cell a value.</summary>
		public dynamic this[object oRow, object oCol]
		{
			get { return oCol is int ? new Range(mSheet, Row + (int)oRow - 1, Column + (int)oCol - 1, 1, 1) : new Range(mSheet, Row + (int)oRow - 1, Column, 1, mnCols); }
			set { mSheet.set(Row + (int)oRow - 1, Column + (int)oCol - 1, (object)value); }
		}

		public Range End(XlDirection eDirection)
		{
			int nCol = Column;
			while (mSheet.get(Row, nCol + 1) != null)
				nCol++;
			return new Range(mSheet, Row, nCol, 1, 1);
		}

		/// <summary>Inserts blank rows here; the rows from here on move down.</summary>
		public void Insert()
		{
			for (int i = 0; i < mnRows && Row <= mSheet.mRows.Count; i++)
				mSheet.mRows.Insert(Row - 1, new List<object>());
		}
	}
}
