// Stand-in for the CAD application's COM API (namespace EwAPI); the application does not run here.
// The macro library is macros.txt beside the program, one macro a line: id;name;VAR1,VAR2. The dialogs
// work on the console. What the add-in releases is handed out as a COM object, so that
// Marshal.ReleaseComObject works under Mono.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace EwAPI
{
	public enum EwErrorCode { EW_NONE, EW_UNDEFINED_ERROR }
	public enum EwOpenProjectMode { kOpenForRead }

	public static class EwApiUtil
	{
		public static string GetAPIAppName() { return "CAD Stand-in"; }
		internal static T wrap<T>(object oImpl) { return (T)Marshal.GetTypedObjectForIUnknown(Marshal.GetIUnknownForObject(oImpl), typeof(ComObject)); }
	}

	public class EwEnvironmentX
	{
		public EwEnvironmentX() { Console.WriteLine(EwApiUtil.GetAPIAppName() + " started"); }
		public EwApplicationX getEwApplication(out EwErrorCode eError) { eError = EwErrorCode.EW_NONE; return new EwApplicationX(); }
		public EwProjectManagerX getEwMacroManager(out EwErrorCode eError) { eError = EwErrorCode.EW_NONE; return EwApiUtil.wrap<EwProjectManagerX>(new MacroLibrary()); }
	}

	public class EwApplicationX
	{
		public EwDialogMacroSelectorX getEwDialogMacroSelector(out EwErrorCode eError) { eError = EwErrorCode.EW_NONE; return EwApiUtil.wrap<EwDialogMacroSelectorX>(new MacroLibrary()); }
		public EwDialogNewProjectX getEwDialogNewProject(out EwErrorCode eError) { return Dialog.get<EwDialogNewProjectX>("New project", out eError); }
		public EwDialogProjectManagerX getEwDialogProjectManager(out EwErrorCode eError) { return Dialog.get<EwDialogProjectManagerX>("Project manager", out eError); }
		public EwDialogExcelAutomationX getEwDialogExcelAutomation(out EwErrorCode eError) { return Dialog.get<EwDialogExcelAutomationX>("Excel automation", out eError); }
		public EwDialogConnectedUsersX getEwDialogConnectedUsers(out EwErrorCode eError) { return Dialog.get<EwDialogConnectedUsersX>("Connected users", out eError); }
	}

	public class EwProjectX
	{
		private string[] mStrFields;
		public EwProjectX(string[] strFields) { mStrFields = strFields; }
		public void open(EwOpenProjectMode eMode) { }
		public void close() { }
		public string getName(out EwErrorCode eError) { eError = EwErrorCode.EW_NONE; return mStrFields[1]; }
		public Array getMacroVariables(out EwErrorCode eError) { eError = EwErrorCode.EW_NONE; return mStrFields[2].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries); }
	}

	[ComImport, Guid("3F9558B2-15B8-4958-930F-2404F8E79CE9"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface EwProjectManagerX
	{
		[PreserveSig] [return: MarshalAs(UnmanagedType.IUnknown)] EwProjectX findEwProjectByID(int nID, out EwErrorCode eError);
	}

	[ComImport, Guid("5048440B-238B-43CE-9455-61890D2A5465"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface EwDialogMacroSelectorX
	{
		[PreserveSig] [return: MarshalAs(UnmanagedType.U1)] bool show([MarshalAs(UnmanagedType.IUnknown)] out object oSelectedIDs, out EwErrorCode eError);
	}

	[ComImport, Guid("66B30710-40F5-46F9-9616-C92EA436FA6B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface EwDialogNewProjectX { [PreserveSig] [return: MarshalAs(UnmanagedType.U1)] bool show(out EwErrorCode eError); }

	[ComImport, Guid("C0DC0CFF-B6D3-4507-A177-40655E29C74B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface EwDialogProjectManagerX { [PreserveSig] [return: MarshalAs(UnmanagedType.U1)] bool show(out EwErrorCode eError); }

	[ComImport, Guid("F3A3821C-E1F3-45DC-AA84-B0D70733D74A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface EwDialogExcelAutomationX { [PreserveSig] [return: MarshalAs(UnmanagedType.U1)] bool show(out EwErrorCode eError); }

	[ComImport, Guid("C1A86822-9363-4258-B6D4-9737B9D31517"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface EwDialogConnectedUsersX { [PreserveSig] [return: MarshalAs(UnmanagedType.U1)] bool show(out EwErrorCode eError); }

	[ComImport, Guid("B40514B2-78F4-4026-993A-AA48105E62DF")]
	class ComObject { }

	class Dialog : EwDialogNewProjectX, EwDialogProjectManagerX, EwDialogExcelAutomationX, EwDialogConnectedUsersX
	{
		private string mStrName;
		public static T get<T>(string strName, out EwErrorCode eError) { eError = EwErrorCode.EW_NONE; return EwApiUtil.wrap<T>(new Dialog { mStrName = strName }); }
		public bool show(out EwErrorCode eError) { Console.WriteLine(mStrName + " dialog shown"); eError = EwErrorCode.EW_NONE; return true; }
	}

	class MacroLibrary : EwProjectManagerX, EwDialogMacroSelectorX
	{
		private string[] mStrLines = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "macros.txt"));

		public EwProjectX findEwProjectByID(int nID, out EwErrorCode eError)
		{
			string[] strFields = mStrLines.Select(strLine => strLine.Split(';')).FirstOrDefault(f => f[0] == nID.ToString());
			eError = strFields == null ? EwErrorCode.EW_UNDEFINED_ERROR : EwErrorCode.EW_NONE;
			return strFields == null ? null : new EwProjectX(strFields);
		}

		public bool show(out object oSelectedIDs, out EwErrorCode eError)
		{
			Console.WriteLine(string.Join(Environment.NewLine, mStrLines) + Environment.NewLine + "Macro ids, comma separated (empty cancels):");
			string strLine = Console.ReadLine();
			eError = EwErrorCode.EW_NONE;
			oSelectedIDs = string.IsNullOrWhiteSpace(strLine) ? null : strLine.Split(',').Select(s => int.Parse(s)).ToArray();
			return oSelectedIDs != null;
		}
	}
}
