using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using VistaBatterySaver.Properties;

namespace VistaBatterySaver {

	/// <summary>
	/// Applies the user's policies when the power source or the battery level changes:
	/// the power plan, Windows Aero and the Windows Sidebar
	/// </summary>
	class PowerMngr {
		/// <summary>
		/// The program's one manager
		/// </summary>
		static PowerMngr manager;

		/// <summary>
		/// Window that receives the notifications and shows the state
		/// </summary>
		frmMain form;
		/// <summary>
		/// Registration handles of the power source and the battery percentage
		/// </summary>
		IntPtr hPowerSource = IntPtr.Zero;
		IntPtr hBatteryPercentage = IntPtr.Zero;
		/// <summary>
		/// Last power source told: 0 on mains, 1 on battery
		/// </summary>
		int powerSource = 0;
		/// <summary>
		/// Last battery percentage told
		/// </summary>
		int batteryPercentage = 100;

		PowerMngr() {
		}

		/// <summary>
		/// Get the program's manager
		/// </summary>
		public static PowerMngr GetManager() {
			if (manager == null)
				manager = new PowerMngr();
			return manager;
		}

		/// <summary>
		/// The Sidebar was running when the program started, so it is handled
		/// </summary>
		public static bool IsSidebarActiveOnStartup { get; set; }

		/// <summary>
		/// Register the window for power source and battery percentage notifications
		/// </summary>
		/// <param name="handle">window handle of frmMain</param>
		public void RegisterForPowerNotifications(IntPtr handle) {
			// A recreated handle registers again, so the old registrations go first.
			UnregisterForPowerNotifications();
			form = Control.FromHandle(handle) as frmMain;
			Guid setting = NativeStructs.GUID_ACDC_POWER_SOURCE;
			hPowerSource = NativeMethods.RegisterPowerSettingNotification(handle, ref setting, NativeMethods.DEVICE_NOTIFY_WINDOW_HANDLE);
			setting = NativeStructs.GUID_BATTERY_PERCENTAGE_REMAINING;
			hBatteryPercentage = NativeMethods.RegisterPowerSettingNotification(handle, ref setting, NativeMethods.DEVICE_NOTIFY_WINDOW_HANDLE);
		}

		/// <summary>
		/// Stop the power notifications
		/// </summary>
		public void UnregisterForPowerNotifications() {
			if (hPowerSource != IntPtr.Zero)
				NativeMethods.UnregisterPowerSettingNotification(hPowerSource);
			if (hBatteryPercentage != IntPtr.Zero)
				NativeMethods.UnregisterPowerSettingNotification(hBatteryPercentage);
			hPowerSource = hBatteryPercentage = IntPtr.Zero;
		}

		/// <summary>
		/// Handle WM_POWERBROADCAST: switch the plan on a power source change, and apply the policies
		/// </summary>
		/// <param name="m">the message</param>
		public void PowerSettingChange(Message m) {
			if ((int)m.WParam != NativeStructs.PBT_POWERSETTINGCHANGE)
				return;
			NativeStructs.POWERBROADCAST_SETTING ps = (NativeStructs.POWERBROADCAST_SETTING)Marshal.PtrToStructure(m.LParam, typeof(NativeStructs.POWERBROADCAST_SETTING));
			if (ps.PowerSetting == NativeStructs.GUID_ACDC_POWER_SOURCE) {
				powerSource = ps.Data;
				Helper.SetActivePower(powerSource == 0 ? Settings.Default.PWPlug : Settings.Default.PWBattery);
				ApplyPolicies(false);
			}
			else if (ps.PowerSetting == NativeStructs.GUID_BATTERY_PERCENTAGE_REMAINING) {
				batteryPercentage = ps.Data;
				ApplyPolicies(true);
			}
		}

		/// <summary>
		/// Apply the Aero and Sidebar policies as frmMain's handlers do
		/// </summary>
		/// <param name="levelOnly">only the "below level" policies</param>
		void ApplyPolicies(bool levelOnly) {
			if (Settings.Default.AeroActive == 2)
				HandleAero(Settings.Default.AeroActiveLevel < batteryPercentage);
			else if (!levelOnly)
				HandleAero(powerSource == 0);
			if (Settings.Default.SidebarActive == 2)
				HandleSidebar(Settings.Default.SidebarActiveLevel < batteryPercentage);
			else if (!levelOnly)
				HandleSidebar(powerSource == 0);
		}

		/// <summary>
		/// Switch Aero on or off by the policy
		/// </summary>
		/// <param name="isPowerOnline">on mains power, or the battery is above the level</param>
		public void HandleAero(bool isPowerOnline) {
			// Policy 1 never deactivates Aero.
			bool aero = Settings.Default.AeroActive == 1 || isPowerOnline;
			if (aero != Helper.IsAeroRunning) {
				NativeMethods.DwmEnableComposition(aero ? NativeMethods.DWM_EC_ENABLECOMPOSITION : NativeMethods.DWM_EC_DISABLECOMPOSITION);
				if (form != null)
					form.ShowAeroMessage(aero);
			}
			if (form != null)
				form.SetStatus(Helper.IsAeroRunning, Helper.IsSidebarRunning);
		}

		/// <summary>
		/// Start or stop the Sidebar by the policy, when it was running at start
		/// </summary>
		/// <param name="isPowerOnline">on mains power, or the battery is above the level</param>
		public void HandleSidebar(bool isPowerOnline) {
			bool sidebar = Helper.IsSidebarRunning;
			if (IsSidebarActiveOnStartup) {
				// Policy 1 never deactivates the Sidebar. A killed process may still be listed for a
				// moment, so the status shows the state asked for.
				sidebar = Settings.Default.SidebarActive == 1 || isPowerOnline;
				Helper.EnableSidebar(sidebar);
			}
			if (form != null)
				form.SetStatus(Helper.IsAeroRunning, sidebar);
		}
	}
}
