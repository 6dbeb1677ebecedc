/*
 * Each test stages inputs with Write and settings before or after Open, then checks form controls,
 * balloon text, Read values and Helper results inherited from Desk.
 */
using System;
using System.Windows.Forms;
using VistaBatterySaver.Properties;
using Xunit;

namespace VistaBatterySaver.Tests {

	/// <summary>
	/// The rules and error paths that the jobs rest on.
	/// </summary>
	public class RuleTests : Desk {
		[Fact]
		public void Policies_NeverDeactivateKeepsAeroOnAndASidebarNotRunningAtStartIsLeftAlone() {
			Open();
			Assert.False(Get<GroupBox>("gbSidebar").Enabled);
			Assert.Equal(Resources.msgSidebarNotRunning.Replace('|', '\n'), Balloon());
			// Under policy 1, switching to battery power must still leave composition reading 1.
			Settings.Default.AeroActive = 1;
			Write("battery", "dc 90");
			Assert.True(Pump(Saver.ToString()));
			Assert.Equal("1", Read("composition"));
			Write("battery", "ac 90");
			Assert.True(Pump(Balanced.ToString()));
			// The sidebar was not running when the form opened, so returning to AC must not start
			// it.
			Assert.False(Helper.IsSidebarRunning);
		}

		[Fact]
		public void Start_WithAStoredBelowLevelPolicyAppliesItAtOnce() {
			// The battery level is written before Open, so the stored policy 2 applies at once and
			// composition reads 0.
			Write("battery", "dc 20");
			Settings.Default.AeroActive = 2;
			Open();
			Assert.True(Get<RadioButton>("rbAeroLess").Checked);
			Assert.Equal("0", Read("composition"));
		}

		[Fact]
		public void PowerPlans_NameFromPowerReadFriendlyNameAndActivePlanReadBack() {
			Guid own = Guid.NewGuid();
			Write("plans", Balanced + " Balanced\n" + own + " Économie d'énergie");
			Assert.Equal("Économie d'énergie", Helper.GetPowerName(own));
			// High is absent from the written plan list, so its name is empty.
			Assert.Equal(string.Empty, Helper.GetPowerName(High));
			Helper.SetActivePower(own);
			Assert.Equal(own, Helper.GetActivePower().Key);
			Assert.Equal("Économie d'énergie", Helper.GetActivePower().Value);
		}

		[Fact]
		public void NoStoredPlans_BothListsSelectTheActivePlanById() {
			Write("active", High.ToString());
			// With no stored plans, both lists fall back to the active plan written above.
			Settings.Default.PWPlug = Settings.Default.PWBattery = Guid.Empty;
			Open();
			Assert.Equal("High performance", Get<ComboBox>("cbPlug").SelectedItem.ToString());
			Assert.Equal("High performance", Get<ComboBox>("cbBat").SelectedItem.ToString());
		}
	}
}
