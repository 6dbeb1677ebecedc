using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using VistaBatterySaver.Properties;
using Xunit;

namespace VistaBatterySaver.Tests {

	/// <summary>
	/// One test a job, through frmMain as Program creates it and the stand-in machine.
	/// </summary>
	public class JobTests : Desk {
		[Fact]
		public void Start_ListsTheStandInPlansAndSelectsTheSavedOnes() {
			Guid quiet = Guid.NewGuid();
			Write("plans", Balanced + " Balanced\n" + High + " High performance\n" + quiet + " Quiet");
			Settings.Default.PWPlug = High;
			Settings.Default.PWBattery = quiet;
			Open();
			ComboBox plug = Get<ComboBox>("cbPlug"), battery = Get<ComboBox>("cbBat");
			string[] names = { "Balanced", "High performance", "Quiet" };
			Assert.Equal(names, plug.Items.Cast<object>().Select(p => p.ToString()));
			Assert.Equal(names, battery.Items.Cast<object>().Select(p => p.ToString()));
			Assert.Equal("High performance", plug.SelectedItem.ToString());
			Assert.Equal("Quiet", battery.SelectedItem.ToString());
		}

		[Fact]
		public void PowerSourceChange_SwitchesPlanAeroAndSidebar() {
			StartSidebar();
			Open();
			Write("battery", "dc 60");
			Assert.True(Pump(Saver.ToString()));
			Assert.Equal("0", Read("composition"));
			Assert.True(Pump(() => !Helper.IsSidebarRunning));
			Assert.Equal(Resources.strOff, Get<Label>("lblAeroStatus").Text);
			Assert.Equal(Resources.strOff, Get<Label>("lblSidebarStatus").Text);

			Write("battery", "ac 60");
			Assert.True(Pump(Balanced.ToString()));
			Assert.Equal("1", Read("composition"));
			Assert.True(Helper.IsSidebarRunning);
			Assert.Equal(Resources.strOn, Get<Label>("lblAeroStatus").Text);
			Assert.Equal(Resources.strOn, Get<Label>("lblSidebarStatus").Text);
		}

		[Fact]
		public void BatteryLevel_TurnsAeroOffAtOrBelowTheLevelAndOnAbove() {
			Open();
			Settings.Default.AeroActive = 2;
			Settings.Default.AeroActiveLevel = 30;
			Write("battery", "dc 30");
			Assert.True(Pump(() => Read("composition") == "0"));
			Write("battery", "dc 31");
			Assert.True(Pump(() => Read("composition") == "1"));
		}

		[Fact]
		public void Policies_TheRadioButtonsTheTrayItemAndTheLevelApplyAtOnce() {
			StartSidebar();
			Write("battery", "dc 20");
			Open();
			Assert.True(Pump(() => Read("composition") == "0" && !Helper.IsSidebarRunning));
			// The level is 30 and the battery at 20 %.
			Get<RadioButton>("rbAeroLess").Checked = true;
			Assert.Equal("0", Read("composition"));
			Get<NumericUpDown>("nudAero").Value = 10;
			Assert.Equal("1", Read("composition"));
			Get<ToolStripMenuItem>("alwaysDeactivateOnBatteryToolStripMenuItem").PerformClick();
			Assert.Equal("0", Read("composition"));
			Get<ToolStripMenuItem>("neverDeactivateOnBatteryToolStripMenuItem").PerformClick();
			Assert.True(Get<RadioButton>("rbAeroOff").Checked);
			Assert.Equal("1", Read("composition"));
			Get<RadioButton>("rbSidebarOff").Checked = true;
			Assert.True(Pump(() => Helper.IsSidebarRunning));
		}

		[Fact]
		public void TrayIcon_LeftClickShowsTheQuickMenuAndRightClickTheMainMenu() {
			Open();
			ContextMenuStrip quick = Get<ContextMenuStrip>("cmsOperation"), main = Get<ContextMenuStrip>("cmsMain");
			Tray("OnMouseUp", MouseButtons.Left);
			Assert.True(quick.Visible);
			Tray("OnMouseUp", MouseButtons.Right);
			Assert.True(main.Visible);
			Assert.False(quick.Visible);
			main.Hide();

			// A double click, as the tray window raises it, opens the window and leaves later clicks working.
			Tray("OnDoubleClick", MouseButtons.Left);
			Tray("OnMouseDoubleClick", MouseButtons.Left);
			Tray("OnMouseUp", MouseButtons.Left);
			Assert.True(Form.Visible);
			Assert.False(quick.Visible);
			Application.DoEvents();
			Tray("OnMouseUp", MouseButtons.Left);
			Assert.True(quick.Visible);
			quick.Hide();
		}

		/// <summary>
		/// Calls the tray icon's non-public handler for a mouse event, as its tray window does.
		/// </summary>
		void Tray(string handler, MouseButtons button) {
			typeof(NotifyIcon).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Get<NotifyIcon>("notifyIcon"), new object[] { new MouseEventArgs(button, 1, 0, 0, 0) });
		}

		[Fact]
		public void ApplyStoresTheSettingsAndCancelBringsThemBack() {
			Open();
			ComboBox plug = Get<ComboBox>("cbPlug"), battery = Get<ComboBox>("cbBat");
			CheckBox notify = Get<CheckBox>("cbNotifyShow"), startup = Get<CheckBox>("cbStartup");
			NumericUpDown level = Get<NumericUpDown>("nudAero");
			Get<RadioButton>("rbAeroOff").Checked = true;
			plug.SelectedIndex = 1;
			battery.SelectedIndex = 0;
			notify.Checked = true;
			level.Value = 45;
			Call("btApply_Click");
			Settings.Default.Reload();
			Assert.Equal(High, Settings.Default.PWPlug);
			Assert.Equal(Balanced, Settings.Default.PWBattery);
			Assert.True(Settings.Default.DisableNotifications);
			Assert.True(Settings.Default.RunInStartup);
			Assert.Equal(1, Settings.Default.AeroActive);
			Assert.Equal(45m, Settings.Default.AeroActiveLevel);
			using (RegistryKey run = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
				Assert.Equal(Application.ExecutablePath, run.GetValue("VistaBatterySaver"));

			plug.SelectedIndex = 2;
			notify.Checked = false;
			startup.Checked = false;
			level.Value = 10;
			Get<RadioButton>("rbAeroOn").Checked = true;
			Call("btCancel_Click");
			Assert.Equal("High performance", plug.SelectedItem.ToString());
			Assert.True(notify.Checked);
			Assert.True(startup.Checked);
			Assert.Equal(45m, level.Value);
			Assert.True(Get<RadioButton>("rbAeroOff").Checked);

			// The stored battery plan was deleted: its list has no selection, and Apply keeps it.
			Write("plans", High + " High performance\n" + Saver + " Power saver");
			Call("btCancel_Click");
			Assert.Null(battery.SelectedItem);
			notify.Checked = false;
			Call("btApply_Click");
			Settings.Default.Reload();
			Assert.Equal(Balanced, Settings.Default.PWBattery);
			Assert.False(Settings.Default.DisableNotifications);
		}

		[Fact]
		public void Sidebar_StartsFindsAndKillsEveryInstance() {
			Helper.EnableSidebar(true);
			Assert.True(Pump(() => Helper.IsSidebarRunning));
			Helper.EnableSidebar(true);
			StartSidebar();
			Assert.True(Pump(() => Helper.GetProcessIds("sidebar.exe").Length == 2));
			Helper.EnableSidebar(false);
			Assert.True(Pump(() => !Helper.IsSidebarRunning));
		}

		[Fact]
		public void HelpAndAbout_OpenWithTheirText() {
			StartSidebar();
			Open();
			Form.Show();
			Assert.Equal(Resources.msgHelp.Replace('|', '\n'), Modal(Get<ToolStripMenuItem>("helpToolStripMenuItem").PerformClick));
			string about = Modal(Get<ToolStripMenuItem>("aboutToolStripMenuItem").PerformClick);
			Assert.Contains("VistaBatterySaver", about);
			Assert.Contains("Version " + typeof(frmMain).Assembly.GetName().Version, about);
			// Mono disables the window under a modal box; that must not bring the Sidebar balloon.
			Assert.Null(Balloon());
		}

		[Fact]
		public void Exit_EndsTheMessageLoopAfterTheWindowWasOpenedAndUnregisters() {
			Open();
			Form.Show();
			bool ended = true;
			System.Windows.Forms.Timer exit = new System.Windows.Forms.Timer { Interval = 200 }, guard = new System.Windows.Forms.Timer { Interval = 5000 };
			exit.Tick += delegate { exit.Stop(); Get<ToolStripMenuItem>("exitToolStripMenuItem").PerformClick(); };
			guard.Tick += delegate { guard.Stop(); ended = false; Application.ExitThread(); };
			exit.Start();
			guard.Start();
			Application.Run();
			guard.Dispose();
			Assert.True(ended);
			Assert.False(Get<NotifyIcon>("notifyIcon").Visible);
			Write("battery", "dc 20");
			Assert.False(Pump(Saver.ToString()));

			// Windows' Application.Exit hands OnClosing its reason: only the user's own close is cancelled.
			foreach (CloseReason reason in new[] { CloseReason.UserClosing, CloseReason.ApplicationExitCall }) {
				FormClosingEventArgs closing = new FormClosingEventArgs(reason, false);
				typeof(Form).GetMethod("OnClosing", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, new object[] { closing });
				Assert.Equal(reason == CloseReason.UserClosing, closing.Cancel);
			}
		}
	}
}
