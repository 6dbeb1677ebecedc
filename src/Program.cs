using System;
using System.Windows.Forms;

namespace VistaBatterySaver {

	/// <summary>
	/// Starts the program in the tray
	/// </summary>
	static class Program {
		/// <summary>
		/// Creates the main window hidden and runs the message loop until Exit.
		/// </summary>
		[STAThread]
		static void Main() {
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			frmMain main = new frmMain();
			// Reading Handle creates the window without showing it, so OnHandleCreated registers
			// the power notifications from the start. The window stays in the tray until opened.
			IntPtr handle = main.Handle;
			Application.Run();
		}
	}
}
