using System;
using System.Runtime.InteropServices;

namespace VistaBatterySaver {

	/// <summary>
	/// Win32 messages and structures of the power notifications
	/// </summary>
	static class NativeStructs {
		/// <summary>
		/// Power management broadcast message
		/// </summary>
		public const int WM_POWERBROADCAST = 0x0218;
		/// <summary>
		/// WM_POWERBROADCAST event: a registered power setting changed
		/// </summary>
		public const int PBT_POWERSETTINGCHANGE = 0x8013;

		/// <summary>
		/// Power source: 0 on mains, 1 on battery, 2 on a short-term source such as a UPS
		/// </summary>
		public static readonly Guid GUID_ACDC_POWER_SOURCE = new Guid("5d3e9a59-e9d5-4b00-a6bd-ff34ff516548");
		/// <summary>
		/// Remaining battery charge, 0 to 100
		/// </summary>
		public static readonly Guid GUID_BATTERY_PERCENTAGE_REMAINING = new Guid("a7ad8041-b45a-4cae-87a3-eecbb468a9e1");

		/// <summary>
		/// lParam of PBT_POWERSETTINGCHANGE. Both settings that the program registers carry a DWORD.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct POWERBROADCAST_SETTING {
			public Guid PowerSetting;
			public uint DataLength;
			public int Data;
		}
	}
}
