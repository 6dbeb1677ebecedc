using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;

namespace VistaBatterySaver {

	/// <summary>
	/// Static Class that handles various methods and constants
	/// </summary>
	static class Helper {
		/// <summary>
		/// Product type: undefined
		/// </summary>
		const int PRODUCT_UNDEFINED = 0;
		/// <summary>
		/// Product type: Home Basic
		/// </summary>
		const int PRODUCT_HOME_BASIC = 2;
		/// <summary>
		/// Product type: Home Basic N
		/// </summary>
		const int PRODUCT_HOME_BASIC_N = 5;
		/// <summary>
		/// Product type: Starter
		/// </summary>
		const int PRODUCT_STARTER = 11;

		/// <summary>
		/// Current OS major version is 6 (Vista) and the edition is not Home Basic or Starter
		/// </summary>
		public static bool IsVistaAeroSupport {
			get {
				OperatingSystem osver = Environment.OSVersion;
				int productType = 0;

				bool gpi = NativeMethods.GetProductInfo(osver.Version.Major, osver.Version.Minor, osver.Version.MajorRevision, osver.Version.MinorRevision, out productType);

				// Only major version 6 qualifies. The edition exclusions apply only when
				// GetProductInfo succeeds, so if that call fails every 6.x edition counts as
				// supported.
				return (osver.Version.Major == 6) && !(gpi && ((productType == PRODUCT_HOME_BASIC) || (productType == PRODUCT_HOME_BASIC_N) || (productType == PRODUCT_UNDEFINED) || (productType == PRODUCT_STARTER)));
			}
		}

		/// <summary>
		/// Is power line status known
		/// </summary>
		public static bool IsPowerStatusKnown {
			get {
				// Both Online and Offline count as known; only Unknown does not.
				return SystemInformation.PowerStatus.PowerLineStatus != PowerLineStatus.Unknown;
			}
		}

		/// <summary>
		/// Power line status, read through GetSystemPowerStatus as Windows' SystemInformation.PowerStatus does
		/// </summary>
		public static PowerLineStatus PowerLineStatus {
			get {
				NativeMethods.SYSTEM_POWER_STATUS status;
				NativeMethods.GetSystemPowerStatus(out status);
				return (PowerLineStatus)status.ACLineStatus;
			}
		}

		/// <summary>
		/// Battery charge as a fraction: 0.42 at 42 %
		/// </summary>
		public static float BatteryLifePercent {
			get {
				NativeMethods.SYSTEM_POWER_STATUS status;
				NativeMethods.GetSystemPowerStatus(out status);
				return status.BatteryLifePercent / 100f;
			}
		}

		/// <summary>
		/// Check if sidebar is running
		/// </summary>
		public static bool IsSidebarRunning {
			get {
				IntPtr[] proc = GetProcessIds("sidebar.exe");
				return proc != null && proc.Length > 0;
			}
		}

		/// <summary>
		/// Check if Aero is running
		/// </summary>
		public static bool IsAeroRunning {
				get {
				return NativeMethods.DwmIsCompositionEnabled();
			}
		}

		/// <summary>
		/// Check if Sidebar is in startup
		/// </summary>
		internal static bool IsSidebarInStartup {
			get {
				RegistryKey run = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
				// The Sidebar counts as in startup only when its Run value exists and is
				// non-empty.
				bool is_startup = run.GetValue("Sidebar", String.Empty).ToString().Length > 0;
				run.Close();
				return is_startup;
			}
		}

		/// <summary>
		/// Check if is logging .NET Assembly binding.
		/// </summary>
		internal static bool IsFusionEnabled {
			get {
				try {
					RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Fusion");
					int flag = 0;
					// A non-numeric value leaves the flag at 0. Any exception, such as a missing
					// key, falls through to false.
					Int32.TryParse(key.GetValue("EnableLog", 0).ToString(), out flag);
					key.Close();
					return flag == 1;
				}
				catch { }
				return false;
			}
		}

		/// <summary>
		/// Set register key that auto start application.
		/// </summary>
		internal static bool RunInStartup {
			set {
				RegistryKey run = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run");
				// Disabling deletes the value, and a missing value is not an error.
				if (value) {
					// set value name to application exec path.
					run.SetValue("VistaBatterySaver", Application.ExecutablePath);
				}
				else {
					// remove value
					run.DeleteValue("VistaBatterySaver", false);
				}
				run.Close();
			}
		}

		/// <summary>
		/// Enable Vista Sidebar
		/// </summary>
		/// <param name="enable">Boolean to enable or disable</param>
		public static void EnableSidebar(bool enable) {
			IntPtr[] proc = GetProcessIds("sidebar.exe");
			if (enable) {
				// The Sidebar is started only when no running instance was found.
				if (proc == null || proc.Length == 0) {
					Process.Start(
						Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) +
						"\\Windows Sidebar\\sidebar.exe"
						);
				}
			}
			else {
				if (proc != null)
					for (int i=0; i<proc.Length; i++)
						Process.GetProcessById((int)proc[i]).Kill();
			}
		}

		/// <summary>
		/// Release Working Set for current process for memorybuffering.
		/// </summary>
		public static void SupressWorkingSet() {
			// Passing -1 for both sizes asks Windows to trim the working set as far as possible.
			NativeMethods.SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
		}

		/// <summary>
		/// Look up a running process by application name
		/// </summary>
		/// <param name="applicationName">name of application working now, like calc.exe</param>
		/// <returns>The process ids of every match, empty if not exists, null if processes cannot be listed</returns>
		public static IntPtr[] GetProcessIds(string applicationName) {
			List<IntPtr> processRunning = new List<IntPtr>();
			IntPtr handle = IntPtr.Zero;

			try {
				// get all process exists
				handle = NativeMethods.CreateToolhelp32Snapshot(NativeMethods.TH32CS_SNAPPROCESS, 0);

				// get default prcoess entry size
				NativeMethods.PROCESSENTRY32 info = new NativeMethods.PROCESSENTRY32();
				// Toolhelp requires dwSize to be set before Process32First, or the call fails.
				info.dwSize = (uint)Marshal.SizeOf(typeof(NativeMethods.PROCESSENTRY32));

				// get first process
				int flag = NativeMethods.Process32First(handle, ref info);
				// Null means the snapshot could not be walked. EnableSidebar treats that like "not
				// running" and starts a new instance.
				if (flag == 0)
					return null;

				// enum all processes
				do {
					// compare each entry
					if (String.Compare(info.szExeFile, applicationName, true) == 0) {
						// found match, keep its processID
						processRunning.Add(new IntPtr(info.th32ProcessID));
					}
				}
				while (NativeMethods.Process32Next(handle, ref info) != 0);
			}
			catch {
				// The exception is rethrown unchanged, and the finally block still closes the
				// snapshot handle, as it also does on the early return.
				throw;
			}
			finally {
				// realse enum handle
				NativeMethods.CloseHandle(handle);
				handle = IntPtr.Zero;
			}

			// No match gives an empty array, not null.
			return processRunning.ToArray();
		}

		#region Power Settings

		/// <summary>
		/// Get All Power Schemes
		/// </summary>
		/// <returns>GUID with real name (if available)</returns>
		internal static Dictionary<Guid, string> GetPowerEnumeration() {
			// create scheme container
			Guid SchemeGuid = Guid.Empty;

			// uint with most counter at 0
			uint count = 0;

			// get size of guid
			uint SchemeGuidSize = (uint)Marshal.SizeOf(SchemeGuid);

			Dictionary<Guid, string> schemes = new Dictionary<Guid, string>();

			// list all schemes
			while (NativeMethods.PowerEnumerate(
				IntPtr.Zero,
				IntPtr.Zero,
				IntPtr.Zero,
				NativeMethods.POWER_DATA_ACCESSOR.ACCESS_SCHEME,
				count++,
				ref SchemeGuid,
				ref SchemeGuidSize) == NativeMethods.ERROR_SUCCESS
			) {
				// Entries that report a zero size are skipped.
				if (SchemeGuidSize != 0) {
					// Dictionary.Add throws if the same scheme GUID is reported twice.
					schemes.Add(SchemeGuid, GetPowerName(SchemeGuid));
				}
			}

			return schemes;
		}
		/// <summary>
		/// Get a power scheme "real" name.
		/// </summary>
		/// <param name="SchemeGuid">Guid Scheme</param>
		/// <returns>name</returns>
		internal static string GetPowerName(Guid SchemeGuid) {
			string result = String.Empty;
			// See if we need an extra size buffer for a description.
			IntPtr DescBuf = IntPtr.Zero;
			uint DescBufSize = 0;

			// The first call passes no buffer and only asks for the required size in bytes.
			NativeMethods.PowerReadFriendlyName(
				IntPtr.Zero,
				ref SchemeGuid,
				IntPtr.Zero,
				IntPtr.Zero,
				DescBuf,
				ref DescBufSize);

			// If the size is zero, the name stays empty.
			if (DescBufSize > 0) {
				DescBuf = Marshal.AllocHGlobal((int)DescBufSize);

				if (NativeMethods.PowerReadFriendlyName(
					IntPtr.Zero,
					ref SchemeGuid,
					IntPtr.Zero,
					IntPtr.Zero,
					DescBuf,
					ref DescBufSize) == NativeMethods.ERROR_SUCCESS) {


					// The buffer holds a UTF-16 string.
					result = Marshal.PtrToStringUni(DescBuf);

				}

				if (DescBuf != IntPtr.Zero)
					Marshal.FreeHGlobal(DescBuf);
			}

			return result;
		}

		/// <summary>
		/// Get Active Power Scheme
		/// </summary>
		/// <returns></returns>
		internal static KeyValuePair<Guid, string> GetActivePower() {
			KeyValuePair<Guid, string> power = new KeyValuePair<Guid, string>();
			Guid SchemeGuid = Guid.Empty;

			IntPtr p;

			if (NativeMethods.PowerGetActiveScheme(IntPtr.Zero, out p) == NativeMethods.ERROR_SUCCESS) {
				SchemeGuid = (Guid)Marshal.PtrToStructure(p, typeof(Guid));

				power = new KeyValuePair<Guid, string>(
					SchemeGuid, GetPowerName(SchemeGuid)
				);

				Marshal.FreeHGlobal(p);
			}

			// If the active scheme cannot be read, this is the default pair: Guid.Empty with a
			// null name.
			return power;
		}

		/// <summary>
		/// Set Active Power Scheme
		/// </summary>
		/// <param name="scheme">Guid Power</param>
		internal static void SetActivePower(Guid scheme) {
			NativeMethods.PowerSetActiveScheme(IntPtr.Zero, ref scheme);
		}
		#endregion

		/// <summary>
		/// return true when entry point exists in library
		/// </summary>
		/// <param name="library">library path</param>
		/// <param name="method">Entry point name</param>
		/// <returns>true or false</returns>
		internal static bool CheckEntryPoint(string library, string method) {
			IntPtr hModule = NativeMethods.LoadLibrary(library);
			if (!hModule.Equals(IntPtr.Zero)) {
				IntPtr dllCheck = NativeMethods.GetProcAddress(hModule, method);
				if (!dllCheck.Equals(IntPtr.Zero)) {
					// The module is freed on both paths. The result is true only when both the
					// load and the lookup succeed.
					NativeMethods.FreeLibrary(hModule);
					return true;
				}
				NativeMethods.FreeLibrary(hModule);
			}
			return false;
		}
	}
}
