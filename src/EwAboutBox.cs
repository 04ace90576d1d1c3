/*
 * Builds a fixed-size dialog that shows the assembly's name and version above the name that
 * EwApiUtil reports. It has an OK button that closes it, and OK is also the accept button, so
 * Enter closes it too.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using EwAPI;
using EwExcelAddIn.Properties;

namespace EwExcelAddIn
{
	/// <summary>
	/// The about box: the add-in's name and version and the application that it drives.
	/// </summary>
	public class EwAboutBox : Form
	{
		public EwAboutBox()
		{
			AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();
			Label lblInfo = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
			lblInfo.Text = assemblyName.Name + " " + assemblyName.Version + "\n" + EwApiUtil.GetAPIAppName();
			Button btnOK = new Button { Dock = DockStyle.Bottom, Text = "OK" };
			btnOK.Click += (sender, e) => Close();

			// The title reuses the string from the about button's label.
			Text = Strings.StrBtnAbout;
			ClientSize = new Size(300, 120);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			AcceptButton = btnOK;
			Controls.Add(lblInfo);
			Controls.Add(btnOK);
		}
	}
}
