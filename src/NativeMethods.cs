using System;
using System.Runtime.InteropServices;

namespace VistaBatterySaver {

	/// <summary>
	/// Win32 declarations used by the program. The library names carry no ".dll": Mono maps
	/// "kernel32.dll" into its own runtime, and Windows adds the extension itself.
	/// </summary>
	static class NativeMethods {
		/// <summary>
		/// Return code of a successful call
		/// </summary>
		public const uint ERROR_SUCCESS = 0;
		/// <summary>
		/// CreateToolhelp32Snapshot: include all processes
		/// </summary>
		public const uint TH32CS_SNAPPROCESS = 0x00000002;
		/// <summary>
		/// DwmEnableComposition: turn desktop composition off
		/// </summary>
		public const uint DWM_EC_DISABLECOMPOSITION = 0;
		/// <summary>
		/// DwmEnableComposition: turn desktop composition on
		/// </summary>
		public const uint DWM_EC_ENABLECOMPOSITION = 1;
		/// <summary>
		/// RegisterPowerSettingNotification: the recipient is a window handle
		/// </summary>
		public const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;

		/// <summary>
		/// What PowerEnumerate lists
		/// </summary>
		public enum POWER_DATA_ACCESSOR : uint {
			/// <summary>
			/// The power schemes
			/// </summary>
			ACCESS_SCHEME = 16
		}

		/// <summary>
		/// A process in a Toolhelp snapshot
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct PROCESSENTRY32 {
			public uint dwSize;
			public uint cntUsage;
			public uint th32ProcessID;
			public IntPtr th32DefaultHeapID;
			public uint th32ModuleID;
			public uint cntThreads;
			public uint th32ParentProcessID;
			public int pcPriClassBase;
			public uint dwFlags;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string szExeFile;
		}

		/// <summary>
		/// The power source and the battery, as GetSystemPowerStatus reports them
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct SYSTEM_POWER_STATUS {
			/// <summary>
			/// 0 off line, 1 on line, 255 unknown
			/// </summary>
			public byte ACLineStatus;
			public byte BatteryFlag;
			/// <summary>
			/// 0 to 100, 255 unknown
			/// </summary>
			public byte BatteryLifePercent;
			public byte SystemStatusFlag;
			public int BatteryLifeTime;
			public int BatteryFullLifeTime;
		}

		#region kernel32

		[DllImport("kernel32")]
		public static extern bool GetSystemPowerStatus(out SYSTEM_POWER_STATUS lpSystemPowerStatus);

		[DllImport("kernel32")]
		public static extern bool GetProductInfo(int dwOSMajorVersion, int dwOSMinorVersion, int dwSpMajorVersion, int dwSpMinorVersion, out int pdwReturnedProductType);

		[DllImport("kernel32")]
		public static extern bool SetProcessWorkingSetSize(IntPtr hProcess, int dwMinimumWorkingSetSize, int dwMaximumWorkingSetSize);

		[DllImport("kernel32", SetLastError = true)]
		public static extern IntPtr CreateToolhelp32Snapshot(uint dwFlags, uint th32ProcessID);

		[DllImport("kernel32", CharSet = CharSet.Ansi)]
		public static extern int Process32First(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);

		[DllImport("kernel32", CharSet = CharSet.Ansi)]
		public static extern int Process32Next(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);

		[DllImport("kernel32", SetLastError = true)]
		public static extern bool CloseHandle(IntPtr hObject);

		[DllImport("kernel32", CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern IntPtr LoadLibrary(string lpFileName);

		[DllImport("kernel32", CharSet = CharSet.Ansi, ExactSpelling = true)]
		public static extern IntPtr GetProcAddress(IntPtr hModule, string procName);

		[DllImport("kernel32")]
		public static extern bool FreeLibrary(IntPtr hModule);

		#endregion

		#region powrprof

		[DllImport("powrprof")]
		public static extern uint PowerEnumerate(IntPtr RootPowerKey, IntPtr SchemeGuid, IntPtr SubGroupOfPowerSettingsGuid, POWER_DATA_ACCESSOR AccessFlags, uint Index, ref Guid Buffer, ref uint BufferSize);

		[DllImport("powrprof")]
		public static extern uint PowerReadFriendlyName(IntPtr RootPowerKey, ref Guid SchemeGuid, IntPtr SubGroupOfPowerSettingsGuid, IntPtr PowerSettingGuid, IntPtr Buffer, ref uint BufferSize);

		[DllImport("powrprof")]
		public static extern uint PowerGetActiveScheme(IntPtr UserRootPowerKey, out IntPtr ActivePolicyGuid);

		[DllImport("powrprof")]
		public static extern uint PowerSetActiveScheme(IntPtr UserRootPowerKey, ref Guid SchemeGuid);

		#endregion

		#region dwmapi

		[DllImport("dwmapi")]
		static extern int DwmIsCompositionEnabled(out bool enabled);

		/// <summary>
		/// Desktop composition is on. Mono ignores PreserveSig = false, so the HRESULT is checked here.
		/// </summary>
		public static bool DwmIsCompositionEnabled() {
			bool enabled;
			Marshal.ThrowExceptionForHR(DwmIsCompositionEnabled(out enabled));
			return enabled;
		}

		[DllImport("dwmapi")]
		public static extern int DwmEnableComposition(uint uCompositionAction);

		#endregion

		#region user32

		[DllImport("user32", SetLastError = true)]
		public static extern IntPtr RegisterPowerSettingNotification(IntPtr hRecipient, ref Guid PowerSettingGuid, int Flags);

		[DllImport("user32", SetLastError = true)]
		public static extern bool UnregisterPowerSettingNotification(IntPtr Handle);

		#endregion
	}
}
