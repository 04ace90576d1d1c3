// Stand-in for Office's ribbon interfaces (Microsoft.Office.Core); Office does not run here.
namespace Microsoft.Office.Core
{
	public interface IRibbonExtensibility { string GetCustomUI(string RibbonID); }
	public interface IRibbonUI { }
	public interface IRibbonControl { string Id { get; } }

	/// <summary>The control that the host and the tests hand to the ribbon callbacks.</summary>
	public class RibbonControl : IRibbonControl
	{
		public RibbonControl(string strId) { Id = strId; }
		public string Id { get; }
	}
}
