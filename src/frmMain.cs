/*
 * Runs a tray-resident settings window that chooses how Aero and the Sidebar behave on battery and
 * which power plan to use on battery and on mains. Radio buttons, level boxes and tray menu items
 * write each choice into Settings.Default at once and ask PowerMngr to apply it. Apply saves those
 * values to disk, and Cancel reloads the saved ones. The window handle is registered for power
 * notifications, and each WM_POWERBROADCAST message is passed to PowerMngr. SetStatus and
 * ShowAeroMessage may be called from other threads and post their work to the UI thread.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Reflection;

using VistaBatterySaver.Properties;

namespace VistaBatterySaver
{
	public class frmMain : Form
	{
		/// <summary>
		/// Pairs a power plan id with its display name; equality looks only at the id, so
		/// plans.IndexOf(new PowerPlan(...)) finds the listed plan with the same id even if its
		/// name differs.
		/// </summary>
		private class PowerPlan
		{
			string m_name;
			Guid m_id;

			/// <summary>
			/// Private, so code outside this class can only build a plan from an id/name pair.
			/// </summary>
			PowerPlan()
			{                
			}

			/// <summary>
			/// The pair's key becomes the id and its value the display name, matching the
			/// dictionary returned by Helper.GetPowerEnumeration.
			/// </summary>
			public PowerPlan(KeyValuePair<Guid, string> val)
			{
				m_id = val.Key;
				m_name = val.Value;
			}

			public string Name
			{
				get
				{
					return m_name;
				}
				set
				{
					m_name = value;
				}
			}
			public Guid Id
			{
				get
				{
					return m_id;
				}
				set
				{
					m_id = value;
				}
			}

			/// <summary>
			/// The combo boxes hold PowerPlan objects and show this text for each.
			/// </summary>
			public override string ToString()
			{
				return m_name;
			}

			/// <summary>
			/// Two PowerPlan objects are equal when their ids match; any other object falls back to
			/// reference equality.
			/// </summary>
			public override bool Equals(object obj)
			{
				if (obj is PowerPlan)
				{
					return m_id.Equals((obj as PowerPlan).Id);
				}
				else
				{
					return base.Equals(obj);
				}
			}
		}

		#region Control related stuff (menus, buttons, etc)

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.NotifyIcon notifyIcon;
		private System.Windows.Forms.ContextMenuStrip cmsOperation;
		private System.Windows.Forms.Label lblPromo;
		private System.Windows.Forms.GroupBox gbAero;
		private System.Windows.Forms.RadioButton rbAeroOff;
		private System.Windows.Forms.RadioButton rbAeroOn;
		private System.Windows.Forms.Label lblNote;
		private System.Windows.Forms.GroupBox gbSidebar;
		private System.Windows.Forms.RadioButton rbSidebarOff;
		private System.Windows.Forms.RadioButton rbSidebarOn;
		private System.Windows.Forms.GroupBox gbNotify;
		private System.Windows.Forms.CheckBox cbNotifyShow;
		private System.Windows.Forms.Label lblNotifyNote;
		private System.Windows.Forms.GroupBox gbStatus;
		private System.Windows.Forms.Label lblSidebarStatus;
		private System.Windows.Forms.Label lblAeroStatus;
		private System.Windows.Forms.Label lblSidebarText;
		private System.Windows.Forms.Label lblAeroText;
		private System.Windows.Forms.Button btHelp;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Button btApply;
		private System.Windows.Forms.PictureBox pbAero;
		private System.Windows.Forms.PictureBox pbSidebar;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox cbStartup;
		private System.Windows.Forms.RadioButton rbAeroLess;
		private System.Windows.Forms.RadioButton rbSidebarLess;
		private System.Windows.Forms.Label lblAeroP;
		private System.Windows.Forms.NumericUpDown nudAero;
		private System.Windows.Forms.TrackBar tbAero;
		private System.Windows.Forms.Label lblSidebarP;
		private System.Windows.Forms.NumericUpDown nudSidebar;
		private System.Windows.Forms.TrackBar tbSidebar;
		private System.Windows.Forms.ContextMenuStrip cmsMain;
		private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem windowsAeroToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem windowsSidebarToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem alwaysDeactivateOnBatteryToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem neverDeactivateOnBatteryToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem alwaysDeactivateOnBatteryToolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem neverDeactivateOnBatteryToolStripMenuItem1;
		private System.Windows.Forms.GroupBox gbPlan;
		private System.Windows.Forms.Label lblPluggedIn;
		private System.Windows.Forms.Label lblOnBattery;
		private System.Windows.Forms.PictureBox pbBat;
		private System.Windows.Forms.ComboBox cbPlug;
		private System.Windows.Forms.ComboBox cbBat;
		private System.Windows.Forms.PictureBox pbPlug;

		/// <summary>
		/// The components container owns the tray icon and both context menus, so disposing it also
		/// removes them.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Builds the controls from resources. Each radio button's designer Checked value is set
		/// before its CheckedChanged handler is attached, so no settings are written here. The form
		/// starts minimized and out of the taskbar, and both track bars run from 0 to 100.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.cmsMain = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.cmsOperation = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.windowsAeroToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.alwaysDeactivateOnBatteryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.neverDeactivateOnBatteryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.windowsSidebarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.alwaysDeactivateOnBatteryToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.neverDeactivateOnBatteryToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.lblPromo = new System.Windows.Forms.Label();
			this.gbAero = new System.Windows.Forms.GroupBox();
			this.lblAeroP = new System.Windows.Forms.Label();
			this.nudAero = new System.Windows.Forms.NumericUpDown();
			this.tbAero = new System.Windows.Forms.TrackBar();
			this.pbAero = new System.Windows.Forms.PictureBox();
			this.rbAeroLess = new System.Windows.Forms.RadioButton();
			this.rbAeroOff = new System.Windows.Forms.RadioButton();
			this.rbAeroOn = new System.Windows.Forms.RadioButton();
			this.lblNote = new System.Windows.Forms.Label();
			this.gbSidebar = new System.Windows.Forms.GroupBox();
			this.lblSidebarP = new System.Windows.Forms.Label();
			this.nudSidebar = new System.Windows.Forms.NumericUpDown();
			this.pbSidebar = new System.Windows.Forms.PictureBox();
			this.tbSidebar = new System.Windows.Forms.TrackBar();
			this.rbSidebarLess = new System.Windows.Forms.RadioButton();
			this.rbSidebarOff = new System.Windows.Forms.RadioButton();
			this.rbSidebarOn = new System.Windows.Forms.RadioButton();
			this.gbNotify = new System.Windows.Forms.GroupBox();
			this.cbNotifyShow = new System.Windows.Forms.CheckBox();
			this.lblNotifyNote = new System.Windows.Forms.Label();
			this.gbStatus = new System.Windows.Forms.GroupBox();
			this.lblSidebarStatus = new System.Windows.Forms.Label();
			this.lblAeroStatus = new System.Windows.Forms.Label();
			this.lblSidebarText = new System.Windows.Forms.Label();
			this.lblAeroText = new System.Windows.Forms.Label();
			this.btHelp = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.btApply = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.cbStartup = new System.Windows.Forms.CheckBox();
			this.gbPlan = new System.Windows.Forms.GroupBox();
			this.cbPlug = new System.Windows.Forms.ComboBox();
			this.cbBat = new System.Windows.Forms.ComboBox();
			this.pbPlug = new System.Windows.Forms.PictureBox();
			this.pbBat = new System.Windows.Forms.PictureBox();
			this.lblPluggedIn = new System.Windows.Forms.Label();
			this.lblOnBattery = new System.Windows.Forms.Label();
			this.cmsMain.SuspendLayout();
			this.cmsOperation.SuspendLayout();
			this.gbAero.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudAero)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tbAero)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbAero)).BeginInit();
			this.gbSidebar.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudSidebar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbSidebar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tbSidebar)).BeginInit();
			this.gbNotify.SuspendLayout();
			this.gbStatus.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.gbPlan.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbPlug)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbBat)).BeginInit();
			this.SuspendLayout();
			// 
			// notifyIcon
			// 
			resources.ApplyResources(this.notifyIcon, "notifyIcon");
			this.notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseClick);
			this.notifyIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.showMain);
			// 
			// cmsMain
			// 
			this.cmsMain.AccessibleDescription = null;
			this.cmsMain.AccessibleName = null;
			resources.ApplyResources(this.cmsMain, "cmsMain");
			this.cmsMain.BackgroundImage = null;
			this.cmsMain.DropShadowEnabled = false;
			this.cmsMain.Font = null;
			this.cmsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.openToolStripMenuItem,
				this.toolStripSeparator1,
				this.helpToolStripMenuItem,
				this.aboutToolStripMenuItem,
				this.toolStripSeparator2,
				this.exitToolStripMenuItem});
			this.cmsMain.Name = "cmsMain";
			this.cmsMain.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
			this.cmsMain.ShowImageMargin = false;
			this.cmsMain.ShowItemToolTips = false;
			// 
			// openToolStripMenuItem
			// 
			this.openToolStripMenuItem.AccessibleDescription = null;
			this.openToolStripMenuItem.AccessibleName = null;
			resources.ApplyResources(this.openToolStripMenuItem, "openToolStripMenuItem");
			this.openToolStripMenuItem.BackgroundImage = null;
			this.openToolStripMenuItem.Name = "openToolStripMenuItem";
			this.openToolStripMenuItem.ShortcutKeyDisplayString = null;
			this.openToolStripMenuItem.Click += new System.EventHandler(this.showMain);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.AccessibleDescription = null;
			this.toolStripSeparator1.AccessibleName = null;
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.AccessibleDescription = null;
			this.helpToolStripMenuItem.AccessibleName = null;
			resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
			this.helpToolStripMenuItem.BackgroundImage = null;
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.ShortcutKeyDisplayString = null;
			this.helpToolStripMenuItem.Click += new System.EventHandler(this.frmMain_HelpRequested);
			// 
			// aboutToolStripMenuItem
			// 
			this.aboutToolStripMenuItem.AccessibleDescription = null;
			this.aboutToolStripMenuItem.AccessibleName = null;
			resources.ApplyResources(this.aboutToolStripMenuItem, "aboutToolStripMenuItem");
			this.aboutToolStripMenuItem.BackgroundImage = null;
			this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
			this.aboutToolStripMenuItem.ShortcutKeyDisplayString = null;
			this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.AccessibleDescription = null;
			this.toolStripSeparator2.AccessibleName = null;
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.AccessibleDescription = null;
			this.exitToolStripMenuItem.AccessibleName = null;
			resources.ApplyResources(this.exitToolStripMenuItem, "exitToolStripMenuItem");
			this.exitToolStripMenuItem.BackgroundImage = null;
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			this.exitToolStripMenuItem.ShortcutKeyDisplayString = null;
			this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
			// 
			// cmsOperation
			// 
			this.cmsOperation.AccessibleDescription = null;
			this.cmsOperation.AccessibleName = null;
			resources.ApplyResources(this.cmsOperation, "cmsOperation");
			this.cmsOperation.BackgroundImage = null;
			this.cmsOperation.DropShadowEnabled = false;
			this.cmsOperation.Font = null;
			this.cmsOperation.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.windowsAeroToolStripMenuItem,
				this.windowsSidebarToolStripMenuItem});
			this.cmsOperation.Name = "contextMenuStrip1";
			this.cmsOperation.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
			this.cmsOperation.ShowItemToolTips = false;
			// 
			// windowsAeroToolStripMenuItem
			// 
			this.windowsAeroToolStripMenuItem.AccessibleDescription = null;
			this.windowsAeroToolStripMenuItem.AccessibleName = null;
			resources.ApplyResources(this.windowsAeroToolStripMenuItem, "windowsAeroToolStripMenuItem");
			this.windowsAeroToolStripMenuItem.BackgroundImage = null;
			this.windowsAeroToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.windowsAeroToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.alwaysDeactivateOnBatteryToolStripMenuItem,
				this.neverDeactivateOnBatteryToolStripMenuItem});
			this.windowsAeroToolStripMenuItem.Name = "windowsAeroToolStripMenuItem";
			this.windowsAeroToolStripMenuItem.ShortcutKeyDisplayString = null;
			// 
			// alwaysDeactivateOnBatteryToolStripMenuItem
			// 
			this.alwaysDeactivateOnBatteryToolStripMenuItem.AccessibleDescription = null;
			this.alwaysDeactivateOnBatteryToolStripMenuItem.AccessibleName = null;
			resources.ApplyResources(this.alwaysDeactivateOnBatteryToolStripMenuItem, "alwaysDeactivateOnBatteryToolStripMenuItem");
			this.alwaysDeactivateOnBatteryToolStripMenuItem.BackgroundImage = null;
			this.alwaysDeactivateOnBatteryToolStripMenuItem.Name = "alwaysDeactivateOnBatteryToolStripMenuItem";
			this.alwaysDeactivateOnBatteryToolStripMenuItem.ShortcutKeyDisplayString = null;
			this.alwaysDeactivateOnBatteryToolStripMenuItem.Click += new System.EventHandler(this.menuItemAeroClick);
			// 
			// neverDeactivateOnBatteryToolStripMenuItem
			// 
			this.neverDeactivateOnBatteryToolStripMenuItem.AccessibleDescription = null;
			this.neverDeactivateOnBatteryToolStripMenuItem.AccessibleName = null;
			resources.ApplyResources(this.neverDeactivateOnBatteryToolStripMenuItem, "neverDeactivateOnBatteryToolStripMenuItem");
			this.neverDeactivateOnBatteryToolStripMenuItem.BackgroundImage = null;
			this.neverDeactivateOnBatteryToolStripMenuItem.Name = "neverDeactivateOnBatteryToolStripMenuItem";
			this.neverDeactivateOnBatteryToolStripMenuItem.ShortcutKeyDisplayString = null;
			this.neverDeactivateOnBatteryToolStripMenuItem.Click += new System.EventHandler(this.menuItemAeroClick);
			// 
			// windowsSidebarToolStripMenuItem
			// 
			this.windowsSidebarToolStripMenuItem.AccessibleDescription = null;
			this.windowsSidebarToolStripMenuItem.AccessibleName = null;
			resources.ApplyResources(this.windowsSidebarToolStripMenuItem, "windowsSidebarToolStripMenuItem");
			this.windowsSidebarToolStripMenuItem.BackgroundImage = null;
			this.windowsSidebarToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.windowsSidebarToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.alwaysDeactivateOnBatteryToolStripMenuItem1,
				this.neverDeactivateOnBatteryToolStripMenuItem1});
			this.windowsSidebarToolStripMenuItem.Name = "windowsSidebarToolStripMenuItem";
			this.windowsSidebarToolStripMenuItem.ShortcutKeyDisplayString = null;
			// 
			// alwaysDeactivateOnBatteryToolStripMenuItem1
			// 
			this.alwaysDeactivateOnBatteryToolStripMenuItem1.AccessibleDescription = null;
			this.alwaysDeactivateOnBatteryToolStripMenuItem1.AccessibleName = null;
			resources.ApplyResources(this.alwaysDeactivateOnBatteryToolStripMenuItem1, "alwaysDeactivateOnBatteryToolStripMenuItem1");
			this.alwaysDeactivateOnBatteryToolStripMenuItem1.BackgroundImage = null;
			this.alwaysDeactivateOnBatteryToolStripMenuItem1.Name = "alwaysDeactivateOnBatteryToolStripMenuItem1";
			this.alwaysDeactivateOnBatteryToolStripMenuItem1.ShortcutKeyDisplayString = null;
			this.alwaysDeactivateOnBatteryToolStripMenuItem1.Click += new System.EventHandler(this.menuItemSidebar_Click);
			// 
			// neverDeactivateOnBatteryToolStripMenuItem1
			// 
			this.neverDeactivateOnBatteryToolStripMenuItem1.AccessibleDescription = null;
			this.neverDeactivateOnBatteryToolStripMenuItem1.AccessibleName = null;
			resources.ApplyResources(this.neverDeactivateOnBatteryToolStripMenuItem1, "neverDeactivateOnBatteryToolStripMenuItem1");
			this.neverDeactivateOnBatteryToolStripMenuItem1.BackgroundImage = null;
			this.neverDeactivateOnBatteryToolStripMenuItem1.Name = "neverDeactivateOnBatteryToolStripMenuItem1";
			this.neverDeactivateOnBatteryToolStripMenuItem1.ShortcutKeyDisplayString = null;
			this.neverDeactivateOnBatteryToolStripMenuItem1.Click += new System.EventHandler(this.menuItemSidebar_Click);
			// 
			// lblPromo
			// 
			this.lblPromo.AccessibleDescription = null;
			this.lblPromo.AccessibleName = null;
			resources.ApplyResources(this.lblPromo, "lblPromo");
			this.lblPromo.Font = null;
			this.lblPromo.Name = "lblPromo";
			this.lblPromo.UseMnemonic = false;
			// 
			// gbAero
			// 
			this.gbAero.AccessibleDescription = null;
			this.gbAero.AccessibleName = null;
			resources.ApplyResources(this.gbAero, "gbAero");
			this.gbAero.BackgroundImage = null;
			this.gbAero.Controls.Add(this.lblAeroP);
			this.gbAero.Controls.Add(this.nudAero);
			this.gbAero.Controls.Add(this.tbAero);
			this.gbAero.Controls.Add(this.pbAero);
			this.gbAero.Controls.Add(this.rbAeroLess);
			this.gbAero.Controls.Add(this.rbAeroOff);
			this.gbAero.Controls.Add(this.rbAeroOn);
			this.gbAero.Font = null;
			this.gbAero.Name = "gbAero";
			this.gbAero.TabStop = false;
			// 
			// lblAeroP
			// 
			this.lblAeroP.AccessibleDescription = null;
			this.lblAeroP.AccessibleName = null;
			resources.ApplyResources(this.lblAeroP, "lblAeroP");
			this.lblAeroP.Font = null;
			this.lblAeroP.Name = "lblAeroP";
			this.lblAeroP.UseMnemonic = false;
			// 
			// nudAero
			// 
			this.nudAero.AccessibleDescription = null;
			this.nudAero.AccessibleName = null;
			resources.ApplyResources(this.nudAero, "nudAero");
			this.nudAero.Font = null;
			this.nudAero.Name = "nudAero";
			this.nudAero.ValueChanged += new System.EventHandler(this.nudAero_ValueChanged);
			// 
			// tbAero
			// 
			this.tbAero.AccessibleDescription = null;
			this.tbAero.AccessibleName = null;
			resources.ApplyResources(this.tbAero, "tbAero");
			this.tbAero.BackgroundImage = null;
			this.tbAero.Font = null;
			this.tbAero.LargeChange = 10;
			this.tbAero.Maximum = 100;
			this.tbAero.Name = "tbAero";
			this.tbAero.SmallChange = 5;
			this.tbAero.TickFrequency = 20;
			this.tbAero.Scroll += new System.EventHandler(this.tbAero_Scroll);
			// 
			// pbAero
			// 
			this.pbAero.AccessibleDescription = null;
			this.pbAero.AccessibleName = null;
			resources.ApplyResources(this.pbAero, "pbAero");
			this.pbAero.BackgroundImage = null;
			this.pbAero.Font = null;
			this.pbAero.Image = Resources.Diaporama;
			this.pbAero.ImageLocation = null;
			this.pbAero.Name = "pbAero";
			this.pbAero.TabStop = false;
			// 
			// rbAeroLess
			// 
			this.rbAeroLess.AccessibleDescription = null;
			this.rbAeroLess.AccessibleName = null;
			resources.ApplyResources(this.rbAeroLess, "rbAeroLess");
			this.rbAeroLess.BackgroundImage = null;
			this.rbAeroLess.Font = null;
			this.rbAeroLess.Name = "rbAeroLess";
			this.rbAeroLess.UseVisualStyleBackColor = true;
			this.rbAeroLess.CheckedChanged += new System.EventHandler(this.rbAero_CheckedChanged);
			// 
			// rbAeroOff
			// 
			this.rbAeroOff.AccessibleDescription = null;
			this.rbAeroOff.AccessibleName = null;
			resources.ApplyResources(this.rbAeroOff, "rbAeroOff");
			this.rbAeroOff.BackgroundImage = null;
			this.rbAeroOff.Font = null;
			this.rbAeroOff.Name = "rbAeroOff";
			this.rbAeroOff.UseVisualStyleBackColor = true;
			this.rbAeroOff.CheckedChanged += new System.EventHandler(this.rbAero_CheckedChanged);
			// 
			// rbAeroOn
			// 
			this.rbAeroOn.AccessibleDescription = null;
			this.rbAeroOn.AccessibleName = null;
			resources.ApplyResources(this.rbAeroOn, "rbAeroOn");
			this.rbAeroOn.BackgroundImage = null;
			this.rbAeroOn.Checked = true;
			this.rbAeroOn.Font = null;
			this.rbAeroOn.Name = "rbAeroOn";
			this.rbAeroOn.TabStop = true;
			this.rbAeroOn.UseVisualStyleBackColor = true;
			this.rbAeroOn.CheckedChanged += new System.EventHandler(this.rbAero_CheckedChanged);
			// 
			// lblNote
			// 
			this.lblNote.AccessibleDescription = null;
			this.lblNote.AccessibleName = null;
			resources.ApplyResources(this.lblNote, "lblNote");
			this.lblNote.Font = null;
			this.lblNote.Name = "lblNote";
			this.lblNote.UseMnemonic = false;
			// 
			// gbSidebar
			// 
			this.gbSidebar.AccessibleDescription = null;
			this.gbSidebar.AccessibleName = null;
			resources.ApplyResources(this.gbSidebar, "gbSidebar");
			this.gbSidebar.BackgroundImage = null;
			this.gbSidebar.Controls.Add(this.lblSidebarP);
			this.gbSidebar.Controls.Add(this.nudSidebar);
			this.gbSidebar.Controls.Add(this.pbSidebar);
			this.gbSidebar.Controls.Add(this.tbSidebar);
			this.gbSidebar.Controls.Add(this.rbSidebarLess);
			this.gbSidebar.Controls.Add(this.rbSidebarOff);
			this.gbSidebar.Controls.Add(this.rbSidebarOn);
			this.gbSidebar.Font = null;
			this.gbSidebar.Name = "gbSidebar";
			this.gbSidebar.TabStop = false;
			this.gbSidebar.EnabledChanged += new System.EventHandler(this.gbSidebar_EnabledChanged);
			// 
			// lblSidebarP
			// 
			this.lblSidebarP.AccessibleDescription = null;
			this.lblSidebarP.AccessibleName = null;
			resources.ApplyResources(this.lblSidebarP, "lblSidebarP");
			this.lblSidebarP.Font = null;
			this.lblSidebarP.Name = "lblSidebarP";
			this.lblSidebarP.UseMnemonic = false;
			// 
			// nudSidebar
			// 
			this.nudSidebar.AccessibleDescription = null;
			this.nudSidebar.AccessibleName = null;
			resources.ApplyResources(this.nudSidebar, "nudSidebar");
			this.nudSidebar.Font = null;
			this.nudSidebar.Name = "nudSidebar";
			this.nudSidebar.ValueChanged += new System.EventHandler(this.nudSidebar_ValueChanged);
			// 
			// pbSidebar
			// 
			this.pbSidebar.AccessibleDescription = null;
			this.pbSidebar.AccessibleName = null;
			resources.ApplyResources(this.pbSidebar, "pbSidebar");
			this.pbSidebar.BackgroundImage = null;
			this.pbSidebar.Font = null;
			this.pbSidebar.Image = Resources.sidebar;
			this.pbSidebar.ImageLocation = null;
			this.pbSidebar.Name = "pbSidebar";
			this.pbSidebar.TabStop = false;
			// 
			// tbSidebar
			// 
			this.tbSidebar.AccessibleDescription = null;
			this.tbSidebar.AccessibleName = null;
			resources.ApplyResources(this.tbSidebar, "tbSidebar");
			this.tbSidebar.BackgroundImage = null;
			this.tbSidebar.Font = null;
			this.tbSidebar.LargeChange = 10;
			this.tbSidebar.Maximum = 100;
			this.tbSidebar.Name = "tbSidebar";
			this.tbSidebar.SmallChange = 5;
			this.tbSidebar.TickFrequency = 20;
			this.tbSidebar.Scroll += new System.EventHandler(this.tbSidebar_Scroll);
			// 
			// rbSidebarLess
			// 
			this.rbSidebarLess.AccessibleDescription = null;
			this.rbSidebarLess.AccessibleName = null;
			resources.ApplyResources(this.rbSidebarLess, "rbSidebarLess");
			this.rbSidebarLess.BackgroundImage = null;
			this.rbSidebarLess.Font = null;
			this.rbSidebarLess.Name = "rbSidebarLess";
			this.rbSidebarLess.UseVisualStyleBackColor = true;
			this.rbSidebarLess.CheckedChanged += new System.EventHandler(this.rbSidebar_CheckedChanged);
			// 
			// rbSidebarOff
			// 
			this.rbSidebarOff.AccessibleDescription = null;
			this.rbSidebarOff.AccessibleName = null;
			resources.ApplyResources(this.rbSidebarOff, "rbSidebarOff");
			this.rbSidebarOff.BackgroundImage = null;
			this.rbSidebarOff.Font = null;
			this.rbSidebarOff.Name = "rbSidebarOff";
			this.rbSidebarOff.UseVisualStyleBackColor = true;
			this.rbSidebarOff.CheckedChanged += new System.EventHandler(this.rbSidebar_CheckedChanged);
			// 
			// rbSidebarOn
			// 
			this.rbSidebarOn.AccessibleDescription = null;
			this.rbSidebarOn.AccessibleName = null;
			resources.ApplyResources(this.rbSidebarOn, "rbSidebarOn");
			this.rbSidebarOn.BackgroundImage = null;
			this.rbSidebarOn.Checked = true;
			this.rbSidebarOn.Font = null;
			this.rbSidebarOn.Name = "rbSidebarOn";
			this.rbSidebarOn.TabStop = true;
			this.rbSidebarOn.UseVisualStyleBackColor = true;
			this.rbSidebarOn.CheckedChanged += new System.EventHandler(this.rbSidebar_CheckedChanged);
			// 
			// gbNotify
			// 
			this.gbNotify.AccessibleDescription = null;
			this.gbNotify.AccessibleName = null;
			resources.ApplyResources(this.gbNotify, "gbNotify");
			this.gbNotify.BackgroundImage = null;
			this.gbNotify.Controls.Add(this.cbNotifyShow);
			this.gbNotify.Controls.Add(this.lblNotifyNote);
			this.gbNotify.Font = null;
			this.gbNotify.Name = "gbNotify";
			this.gbNotify.TabStop = false;
			// 
			// cbNotifyShow
			// 
			this.cbNotifyShow.AccessibleDescription = null;
			this.cbNotifyShow.AccessibleName = null;
			resources.ApplyResources(this.cbNotifyShow, "cbNotifyShow");
			this.cbNotifyShow.BackgroundImage = null;
			this.cbNotifyShow.Font = null;
			this.cbNotifyShow.Name = "cbNotifyShow";
			this.cbNotifyShow.UseVisualStyleBackColor = true;
			// 
			// lblNotifyNote
			// 
			this.lblNotifyNote.AccessibleDescription = null;
			this.lblNotifyNote.AccessibleName = null;
			resources.ApplyResources(this.lblNotifyNote, "lblNotifyNote");
			this.lblNotifyNote.Font = null;
			this.lblNotifyNote.Name = "lblNotifyNote";
			this.lblNotifyNote.UseMnemonic = false;
			// 
			// gbStatus
			// 
			this.gbStatus.AccessibleDescription = null;
			this.gbStatus.AccessibleName = null;
			resources.ApplyResources(this.gbStatus, "gbStatus");
			this.gbStatus.BackgroundImage = null;
			this.gbStatus.Controls.Add(this.lblSidebarStatus);
			this.gbStatus.Controls.Add(this.lblAeroStatus);
			this.gbStatus.Controls.Add(this.lblSidebarText);
			this.gbStatus.Controls.Add(this.lblAeroText);
			this.gbStatus.Font = null;
			this.gbStatus.Name = "gbStatus";
			this.gbStatus.TabStop = false;
			// 
			// lblSidebarStatus
			// 
			this.lblSidebarStatus.AccessibleDescription = null;
			this.lblSidebarStatus.AccessibleName = null;
			resources.ApplyResources(this.lblSidebarStatus, "lblSidebarStatus");
			this.lblSidebarStatus.Font = null;
			this.lblSidebarStatus.Name = "lblSidebarStatus";
			this.lblSidebarStatus.UseMnemonic = false;
			// 
			// lblAeroStatus
			// 
			this.lblAeroStatus.AccessibleDescription = null;
			this.lblAeroStatus.AccessibleName = null;
			resources.ApplyResources(this.lblAeroStatus, "lblAeroStatus");
			this.lblAeroStatus.Font = null;
			this.lblAeroStatus.Name = "lblAeroStatus";
			this.lblAeroStatus.UseMnemonic = false;
			// 
			// lblSidebarText
			// 
			this.lblSidebarText.AccessibleDescription = null;
			this.lblSidebarText.AccessibleName = null;
			resources.ApplyResources(this.lblSidebarText, "lblSidebarText");
			this.lblSidebarText.Font = null;
			this.lblSidebarText.Name = "lblSidebarText";
			this.lblSidebarText.UseCompatibleTextRendering = true;
			// 
			// lblAeroText
			// 
			this.lblAeroText.AccessibleDescription = null;
			this.lblAeroText.AccessibleName = null;
			resources.ApplyResources(this.lblAeroText, "lblAeroText");
			this.lblAeroText.Font = null;
			this.lblAeroText.Name = "lblAeroText";
			this.lblAeroText.UseMnemonic = false;
			// 
			// btHelp
			// 
			this.btHelp.AccessibleDescription = null;
			this.btHelp.AccessibleName = null;
			resources.ApplyResources(this.btHelp, "btHelp");
			this.btHelp.BackgroundImage = null;
			this.btHelp.Font = null;
			this.btHelp.Name = "btHelp";
			this.btHelp.UseVisualStyleBackColor = true;
			this.btHelp.Click += new System.EventHandler(this.frmMain_HelpRequested);
			// 
			// btCancel
			// 
			this.btCancel.AccessibleDescription = null;
			this.btCancel.AccessibleName = null;
			resources.ApplyResources(this.btCancel, "btCancel");
			this.btCancel.BackgroundImage = null;
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Font = null;
			this.btCancel.Name = "btCancel";
			this.btCancel.UseVisualStyleBackColor = true;
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// btApply
			// 
			this.btApply.AccessibleDescription = null;
			this.btApply.AccessibleName = null;
			resources.ApplyResources(this.btApply, "btApply");
			this.btApply.BackgroundImage = null;
			this.btApply.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btApply.Font = null;
			this.btApply.Name = "btApply";
			this.btApply.UseVisualStyleBackColor = true;
			this.btApply.Click += new System.EventHandler(this.btApply_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.AccessibleDescription = null;
			this.groupBox1.AccessibleName = null;
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.BackgroundImage = null;
			this.groupBox1.Controls.Add(this.cbStartup);
			this.groupBox1.Font = null;
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// cbStartup
			// 
			this.cbStartup.AccessibleDescription = null;
			this.cbStartup.AccessibleName = null;
			resources.ApplyResources(this.cbStartup, "cbStartup");
			this.cbStartup.BackgroundImage = null;
			this.cbStartup.Checked = true;
			this.cbStartup.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbStartup.Font = null;
			this.cbStartup.Image = Resources.elevated;
			this.cbStartup.Name = "cbStartup";
			this.cbStartup.UseVisualStyleBackColor = true;
			// 
			// gbPlan
			// 
			this.gbPlan.AccessibleDescription = null;
			this.gbPlan.AccessibleName = null;
			resources.ApplyResources(this.gbPlan, "gbPlan");
			this.gbPlan.BackgroundImage = null;
			this.gbPlan.Controls.Add(this.cbPlug);
			this.gbPlan.Controls.Add(this.cbBat);
			this.gbPlan.Controls.Add(this.pbPlug);
			this.gbPlan.Controls.Add(this.pbBat);
			this.gbPlan.Controls.Add(this.lblPluggedIn);
			this.gbPlan.Controls.Add(this.lblOnBattery);
			this.gbPlan.Font = null;
			this.gbPlan.Name = "gbPlan";
			this.gbPlan.TabStop = false;
			// 
			// cbPlug
			// 
			this.cbPlug.AccessibleDescription = null;
			this.cbPlug.AccessibleName = null;
			resources.ApplyResources(this.cbPlug, "cbPlug");
			this.cbPlug.BackgroundImage = null;
			this.cbPlug.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPlug.Font = null;
			this.cbPlug.FormattingEnabled = true;
			this.cbPlug.Name = "cbPlug";
			// 
			// cbBat
			// 
			this.cbBat.AccessibleDescription = null;
			this.cbBat.AccessibleName = null;
			resources.ApplyResources(this.cbBat, "cbBat");
			this.cbBat.BackgroundImage = null;
			this.cbBat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbBat.Font = null;
			this.cbBat.FormattingEnabled = true;
			this.cbBat.Name = "cbBat";
			// 
			// pbPlug
			// 
			this.pbPlug.AccessibleDescription = null;
			this.pbPlug.AccessibleName = null;
			resources.ApplyResources(this.pbPlug, "pbPlug");
			this.pbPlug.BackgroundImage = null;
			this.pbPlug.Font = null;
			this.pbPlug.Image = Resources.onPlug;
			this.pbPlug.ImageLocation = null;
			this.pbPlug.Name = "pbPlug";
			this.pbPlug.TabStop = false;
			// 
			// pbBat
			// 
			this.pbBat.AccessibleDescription = null;
			this.pbBat.AccessibleName = null;
			resources.ApplyResources(this.pbBat, "pbBat");
			this.pbBat.BackgroundImage = null;
			this.pbBat.Font = null;
			this.pbBat.Image = Resources.onBat;
			this.pbBat.ImageLocation = null;
			this.pbBat.Name = "pbBat";
			this.pbBat.TabStop = false;
			// 
			// lblPluggedIn
			// 
			this.lblPluggedIn.AccessibleDescription = null;
			this.lblPluggedIn.AccessibleName = null;
			resources.ApplyResources(this.lblPluggedIn, "lblPluggedIn");
			this.lblPluggedIn.Font = null;
			this.lblPluggedIn.Name = "lblPluggedIn";
			// 
			// lblOnBattery
			// 
			this.lblOnBattery.AccessibleDescription = null;
			this.lblOnBattery.AccessibleName = null;
			resources.ApplyResources(this.lblOnBattery, "lblOnBattery");
			this.lblOnBattery.Font = null;
			this.lblOnBattery.Name = "lblOnBattery";
			// 
			// frmMain
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = null;
			this.Controls.Add(this.gbPlan);
			this.Controls.Add(this.btApply);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btHelp);
			this.Controls.Add(this.gbSidebar);
			this.Controls.Add(this.lblNote);
			this.Controls.Add(this.gbAero);
			this.Controls.Add(this.lblPromo);
			this.Controls.Add(this.gbNotify);
			this.Controls.Add(this.gbStatus);
			this.Controls.Add(this.groupBox1);
			this.MinimizeBox = false;
			this.Name = "frmMain";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.frmMain_HelpRequested);
			this.cmsMain.ResumeLayout(false);
			this.cmsOperation.ResumeLayout(false);
			this.gbAero.ResumeLayout(false);
			this.gbAero.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudAero)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tbAero)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbAero)).EndInit();
			this.gbSidebar.ResumeLayout(false);
			this.gbSidebar.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudSidebar)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbSidebar)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tbSidebar)).EndInit();
			this.gbNotify.ResumeLayout(false);
			this.gbNotify.PerformLayout();
			this.gbStatus.ResumeLayout(false);
			this.gbStatus.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.gbPlan.ResumeLayout(false);
			this.gbPlan.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbPlug)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbBat)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Index i here is also item i in cbPlug and cbBat, because initSettings fills both lists
		/// from this list in order.
		/// </summary>
		List<PowerPlan> plans = new List<PowerPlan>();

		/// <summary>
		/// Sidebar detection must run before initSettings, which reads IsSidebarActiveOnStartup to
		/// enable the Sidebar group.
		/// </summary>
		public frmMain()
		{
			InitializeComponent();
			this.Hide();

			PowerMngr.IsSidebarActiveOnStartup = Helper.IsSidebarRunning;
			initSettings();
			// (-1,-1) marks that no position was stored; the form is then centred, e.g. a
			// 1920x1080 screen and a 400x300 form give (760, 390).
			if (Settings.Default.LastLocation == new Point(-1, -1))
			{
				Settings.Default.LastLocation = new Point(Screen.PrimaryScreen.Bounds.Width/2-this.Width/2, Screen.PrimaryScreen.Bounds.Height/2-this.Height/2);
			}
			this.Location = Settings.Default.LastLocation;
		}

		/// <summary>
		/// Registration needs a window handle, so it runs here and again whenever the handle is
		/// recreated.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			PowerMngr.GetManager().RegisterForPowerNotifications(Handle);
		}

		/// <summary>
		/// The base class handles every message first; power broadcasts are then also passed to
		/// PowerMngr.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);
			if (m.Msg == NativeStructs.WM_POWERBROADCAST)
			{
				PowerMngr.GetManager().PowerSettingChange(m);
			}
		}

		#region Private methods

		/// <summary>
		/// Inits all stored settings.
		/// </summary>
		private void initSettings()
		{
			// AeroActive uses 0 for on, 1 for off and 2 for the battery-level mode. Each button
			// that becomes checked raises rbAero_CheckedChanged, which writes the same value back
			// and calls PowerMngr, so loading the settings also applies them.
			rbAeroOn.Checked = (Settings.Default.AeroActive == 0);
			rbAeroOff.Checked = (Settings.Default.AeroActive == 1);
			rbAeroLess.Checked = (Settings.Default.AeroActive == 2);
			// Raises nudAero_ValueChanged, which moves the track bar to the same value.
			nudAero.Value = Settings.Default.AeroActiveLevel;
			alwaysDeactivateOnBatteryToolStripMenuItem.Image = (rbAeroOn.Checked ? Resources.checkMark : null);
			neverDeactivateOnBatteryToolStripMenuItem.Image = (rbAeroOff.Checked ? Resources.checkMark : null);
			rbSidebarOn.Checked = (Settings.Default.SidebarActive == 0);
			rbSidebarOff.Checked = (Settings.Default.SidebarActive == 1);
			rbSidebarLess.Checked = (Settings.Default.SidebarActive == 2);
			nudSidebar.Value = Settings.Default.SidebarActiveLevel;
			alwaysDeactivateOnBatteryToolStripMenuItem1.Image = (rbSidebarOn.Checked ? Resources.checkMark : null);
			neverDeactivateOnBatteryToolStripMenuItem1.Image = (rbSidebarOff.Checked ? Resources.checkMark : null);
			// The check box holds the DisableNotifications flag, so checked means no balloons.
			cbNotifyShow.Checked = Settings.Default.DisableNotifications;
			cbStartup.Checked = Settings.Default.RunInStartup;
			// Disabling the group raises gbSidebar_EnabledChanged, which may show a balloon.
			gbSidebar.Enabled = PowerMngr.IsSidebarActiveOnStartup;
			windowsSidebarToolStripMenuItem.Visible = gbSidebar.Enabled;

			// Lists are cleared first, so a reload after Cancel does not duplicate entries.
			initPlans();
			cbBat.Items.Clear();
			cbPlug.Items.Clear();
			for (int i = 0; i < plans.Count; i++)
			{
				cbPlug.Items.Add(plans[i]);
				cbBat.Items.Add(plans[i]);
			}

			// With no plan stored yet, both lists select the active plan; if that id is not
			// listed, IndexOf gives -1 and the list stays unselected.
			if (Settings.Default.PWBattery == Guid.Empty && Settings.Default.PWPlug == Guid.Empty)
			{
				cbBat.SelectedIndex = plans.IndexOf(new PowerPlan(Helper.GetActivePower()));
				cbPlug.SelectedIndex = plans.IndexOf(new PowerPlan(Helper.GetActivePower()));
			}
			else
			{
				// A stored id that matches no listed plan leaves that list unselected, which
				// saveSettings treats as keeping the stored id.
				for (int i = 0; i < plans.Count; i++)
				{
					if (plans[i].Id == Settings.Default.PWBattery)
					{
						cbBat.SelectedIndex = i;
					}
					if (plans[i].Id == Settings.Default.PWPlug)
					{
						cbPlug.SelectedIndex = i;
					}
				}
			}
		}

		/// <summary>
		/// Replaces the list, so its order follows the order in which the dictionary enumerates the
		/// plans.
		/// </summary>
		private void initPlans()
		{
			plans = new List<PowerPlan>();
			Dictionary<Guid, string> plansList = Helper.GetPowerEnumeration();
			foreach (KeyValuePair<Guid, string> plan in plansList)
			{
				plans.Add(new PowerPlan(plan));
			}
		}

		/// <summary>
		/// Stores in-dialog settings.
		/// </summary>
		private void saveSettings()
		{
			// Applied through Helper at once, apart from the stored flag written further down.
			Helper.RunInStartup = cbStartup.Checked;
			// Only one radio button in a group is checked, so only one of these writes takes
			// effect.
			if (rbAeroOn.Checked)
			{
				Settings.Default.AeroActive = 0;
			}
			if (rbAeroOff.Checked)
			{
				Settings.Default.AeroActive = 1;
			}
			if (rbAeroLess.Checked)
			{
				Settings.Default.AeroActive = 2;
			}
			Settings.Default.AeroActiveLevel = nudAero.Value;
			if (rbSidebarOn.Checked)
			{
				Settings.Default.SidebarActive = 0;
			}
			if (rbSidebarOff.Checked)
			{
				Settings.Default.SidebarActive = 1;
			}
			if (rbSidebarLess.Checked)
			{
				Settings.Default.SidebarActive = 2;
			}
			Settings.Default.SidebarActiveLevel = nudSidebar.Value;
			alwaysDeactivateOnBatteryToolStripMenuItem.Image = (rbAeroOn.Checked ? Resources.checkMark : null);
			neverDeactivateOnBatteryToolStripMenuItem.Image = (rbAeroOff.Checked ? Resources.checkMark : null);
			alwaysDeactivateOnBatteryToolStripMenuItem1.Image = (rbSidebarOn.Checked ? Resources.checkMark : null);
			neverDeactivateOnBatteryToolStripMenuItem1.Image = (rbSidebarOff.Checked ? Resources.checkMark : null);
			Settings.Default.DisableNotifications = cbNotifyShow.Checked;
			Settings.Default.RunInStartup = cbStartup.Checked;
			// Re-syncs the Sidebar group with the flag, which a click on the Sidebar balloon may
			// have set.
			gbSidebar.Enabled = PowerMngr.IsSidebarActiveOnStartup;
			windowsSidebarToolStripMenuItem.Visible = gbSidebar.Enabled;

			// A list without a selection (its stored plan was deleted) keeps the stored plan.
			Settings.Default.PWBattery = (cbBat.SelectedItem as PowerPlan)?.Id ?? Settings.Default.PWBattery;
			Settings.Default.PWPlug = (cbPlug.SelectedItem as PowerPlan)?.Id ?? Settings.Default.PWPlug;
			// Writes to disk; the Reload call in btCancel_Click returns to this last saved state.
			Settings.Default.Save();
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Sets Aero and sidebar states, applying current context.
		/// </summary>
		/// <param name="isAero"></param>
		/// <param name="isSidebar"></param>
		internal void SetStatus(bool isAero, bool isSidebar)
		{
			// BeginInvoke returns without waiting; the repeated call then runs on the UI thread,
			// where InvokeRequired is false.
			if (InvokeRequired)
			{
				BeginInvoke(new System.Threading.SendOrPostCallback(delegate { SetStatus(isAero, isSidebar); }), null);
			}
			else
			{
				#region Выбор состояния Aero и sidebar для показа пользователю
				string aeroText = (isAero ? Resources.strOn : Resources.strOff);
				string sidebarText = (isSidebar ? Resources.strOn : Resources.strOff);

				#endregion
				lblAeroStatus.Text = aeroText;
				lblSidebarStatus.Text = sidebarText;
			}
		}

		#endregion

		
		#region Settings tab handlers and events

		private void rbAero_CheckedChanged(object sender, EventArgs e)
		{
			// The level controls are enabled only in battery-level mode.
			tbAero.Enabled = nudAero.Enabled = lblAeroP.Enabled = rbAeroLess.Checked;
			// On and Off pass whether the machine runs on AC power. Level mode passes level <
			// battery percent, e.g. level 30 with BatteryLifePercent 0.45 gives 30 < 45, true, and
			// 0.25 gives false.
			if (rbAeroOn.Checked | rbAeroOff.Checked)
			{
				Settings.Default.AeroActive = (rbAeroOn.Checked ? (byte)0 : (byte)1);
				PowerMngr.GetManager().HandleAero(Helper.PowerLineStatus == PowerLineStatus.Online);
			}
			else if (rbAeroLess.Checked)
			{
				Settings.Default.AeroActive = 2;
				PowerMngr.GetManager().HandleAero(Settings.Default.AeroActiveLevel < (decimal)(Helper.BatteryLifePercent * 100));
			}
		}
		/// <summary>
		/// Same flow as rbAero_CheckedChanged, applied to the Sidebar through HandleSidebar.
		/// </summary>
		private void rbSidebar_CheckedChanged(object sender, EventArgs e)
		{
			tbSidebar.Enabled = nudSidebar.Enabled = lblSidebarP.Enabled = rbSidebarLess.Checked;
			if (rbSidebarOn.Checked | rbSidebarOff.Checked)
			{
				Settings.Default.SidebarActive = (rbSidebarOn.Checked ? (byte)0 : (byte)1);
				PowerMngr.GetManager().HandleSidebar(Helper.PowerLineStatus == PowerLineStatus.Online);
			}
			else if (rbSidebarLess.Checked)
			{
				Settings.Default.SidebarActive = 2;
				PowerMngr.GetManager().HandleSidebar(Settings.Default.SidebarActiveLevel < (decimal)(Helper.BatteryLifePercent * 100));
			}
		}

		/// <summary>
		/// Sets <see cref="NumericUpDown"/> value to <see cref="TrackBar"/> thumb position.
		/// </summary>
		private void tbAero_Scroll(object sender, EventArgs e)
		{
			// Setting a TrackBar value from code raises no Scroll, so this and
			// nudAero_ValueChanged do not call each other endlessly.
			nudAero.Value = tbAero.Value;
		}
		/// <summary>
		/// Sets <see cref="NumericUpDown"/> value to <see cref="TrackBar"/> thumb position.
		/// </summary>
		private void tbSidebar_Scroll(object sender, EventArgs e)
		{
			nudSidebar.Value = tbSidebar.Value;
		}

		/// <summary>
		/// Sets <see cref="TrackBar"/> thumb to <see cref="NumericUpDown"/> value.
		/// </summary>
		private void nudAero_ValueChanged(object sender, EventArgs e)
		{
			// The cast drops any fraction, e.g. 37.5 becomes 37. The level is stored and applied
			// only in level mode; in other modes it waits for saveSettings.
			tbAero.Value = (int)nudAero.Value;
			if (rbAeroLess.Checked)
			{
				Settings.Default.AeroActive = 2;
				Settings.Default.AeroActiveLevel = nudAero.Value;
				PowerMngr.GetManager().HandleAero(Settings.Default.AeroActiveLevel < (decimal)(Helper.BatteryLifePercent * 100));
			}
		}
		/// <summary>
		/// Sets <see cref="TrackBar"/> thumb to <see cref="NumericUpDown"/> value.
		/// </summary>
		private void nudSidebar_ValueChanged(object sender, EventArgs e)
		{
			tbSidebar.Value = (int)nudSidebar.Value;
			if (rbSidebarLess.Checked)
			{
				Settings.Default.SidebarActive = 2;
				Settings.Default.SidebarActiveLevel = nudSidebar.Value;
				PowerMngr.GetManager().HandleSidebar(Settings.Default.SidebarActiveLevel < (decimal)(Helper.BatteryLifePercent * 100));
			}
		}

		#endregion

		#region Menu / tray icon handlers

		/// <summary>
		/// A left click picks the Aero/Sidebar menu; any other button picks the
		/// Open/Help/About/Exit menu.
		/// </summary>
		private void notifyIcon_MouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				notifyIcon.ContextMenuStrip = cmsOperation;
			}
			else
			{
				notifyIcon.ContextMenuStrip = cmsMain;
			}
			// NotifyIcon opens its ContextMenuStrip by itself only on right-click. Invoking the
			// non-public ShowContextMenu by name lets a left click open a menu too. A framework
			// without that member (Mono) shows the assigned strip at the cursor instead, after
			// hiding the other one, which Mono may have opened on this click's release.
			if (notifyIcon.GetType().GetMethod("ShowContextMenu", BindingFlags.Instance | BindingFlags.NonPublic) == null)
			{
				(e.Button == MouseButtons.Left ? cmsMain : cmsOperation).Hide();
				// Returns so the reflection call below is not attempted on a framework without the
				// member.
				notifyIcon.ContextMenuStrip.Show(Cursor.Position);
				return;
			}
			notifyIcon.GetType().InvokeMember(
				"ShowContextMenu",
				BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.NonPublic,
				null,
				notifyIcon,
				null);
		}

		/// <summary>
		/// Stops power notifications before the message loop ends.
		/// </summary>
		private void exitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			PowerMngr.GetManager().UnregisterForPowerNotifications();
			// ExitThread ends the message loop without closing events, which OnClosing cancels
			// under Mono, where it gets no close reason. The icon is hidden first, so it leaves
			// the tray at once.
			notifyIcon.Visible = false;
			Application.ExitThread();
		}

		/// <summary>
		/// Serves both the icon double click and the Open menu item. Any open tray menu is closed
		/// first, and the window is restored because the form starts minimized.
		/// </summary>
		private void showMain(object sender, EventArgs e)
		{
			if (notifyIcon.ContextMenuStrip != null)
			{
				notifyIcon.ContextMenuStrip.Hide();
			}
			// Mono's NotifyIcon keeps a private double_click flag set after a double click, which
			// stops every later click. It is cleared once this double click's own mouse-up has
			// passed, so that mouse-up raises no click. Windows' NotifyIcon has no such field.
			FieldInfo doubleClick = notifyIcon.GetType().GetField("double_click", BindingFlags.Instance | BindingFlags.NonPublic);
			if (doubleClick != null)
			{
				BeginInvoke((MethodInvoker)delegate { doubleClick.SetValue(notifyIcon, false); });
			}
			Show();
			// Focus and Activate bring the restored window to the front.
			WindowState = FormWindowState.Normal;
			Focus();
			Activate();
		}

		/// <summary>
		/// Takes EventArgs so it can serve both button and menu clicks and HelpRequested. The help
		/// text uses '|' as a line break.
		/// </summary>
		private void frmMain_HelpRequested(object sender, EventArgs hlpevent)
		{
			MessageBox.Show(Resources.msgHelp.Replace('|', '\n'), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		#endregion

		#region Form events

		/// <summary>
		/// The user's own closing is cancelled, so the form only hides and the app stays in the
		/// tray. Close() in the Apply and Cancel handlers therefore never destroys the form. An
		/// application exit or Windows' shutdown is not cancelled. Mono passes no close reason.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			Hide();
			// The position is kept in memory here and reaches disk only with the next
			// Settings.Default.Save.
			Settings.Default.LastLocation = Location;
			// Cancelled when there is no close reason or the user closed the window; other reasons
			// let the form close.
			e.Cancel = !(e is FormClosingEventArgs) || ((FormClosingEventArgs)e).CloseReason == CloseReason.UserClosing;

			base.OnClosing(e);
		}

		#endregion

		/// <summary>
		/// <see cref="ToolStripMenuItem"/> -> Handles click event whenever 'always deactivate'
		/// or 'never deactivate' for Sidebar is clicked.
		/// </summary>
		private void menuItemSidebar_Click(object sender, EventArgs e)
		{
			// Menu items mirror the radio buttons. Setting the buttons raises
			// rbSidebar_CheckedChanged, which stores and applies the choice; nothing reaches disk
			// until Apply.
			var isAlwaysOnItemClicked = sender == alwaysDeactivateOnBatteryToolStripMenuItem1;

			alwaysDeactivateOnBatteryToolStripMenuItem1.Image = (isAlwaysOnItemClicked ? Resources.checkMark : null);
			neverDeactivateOnBatteryToolStripMenuItem1.Image = (!isAlwaysOnItemClicked ? Resources.checkMark : null);
			rbSidebarOn.Checked = isAlwaysOnItemClicked;
			rbSidebarOff.Checked = !isAlwaysOnItemClicked;
		}
		/// <summary>
		/// <see cref="ToolStripMenuItem"/> -> Handles click event whenever 'always deactivate'
		/// or 'never deactivate' for Aero is clicked.
		/// </summary>
		private void menuItemAeroClick(object sender, EventArgs e)
		{
			// Same flow as menuItemSidebar_Click, applied to the Aero radio buttons.
			var isAlwaysOnItemClicked = sender == alwaysDeactivateOnBatteryToolStripMenuItem;

			alwaysDeactivateOnBatteryToolStripMenuItem.Image = (isAlwaysOnItemClicked ? Resources.checkMark : null);
			neverDeactivateOnBatteryToolStripMenuItem.Image = (!isAlwaysOnItemClicked ? Resources.checkMark : null);
			rbAeroOn.Checked = isAlwaysOnItemClicked;
			rbAeroOff.Checked = !isAlwaysOnItemClicked;
		}

		/// <summary>
		/// Close only hides the form here, because OnClosing cancels a user close.
		/// </summary>
		private void btApply_Click(object sender, EventArgs e)
		{
			saveSettings();
			Close();
		}

		private void btCancel_Click(object sender, EventArgs e)
		{
			// Dialog edits are discarded: the handlers already wrote them to Settings.Default, so
			// the stored settings are reloaded first, then the controls from them.
			Settings.Default.Reload();
			initSettings();
			Close();
		}

		/// <summary>
		/// Handles situation when Sidebar service is not active, used to notify user about it.
		/// </summary>
		private void gbSidebar_EnabledChanged(object sender, EventArgs e)
		{
			// The balloon appears only when the group becomes disabled, the form itself is enabled
			// and notifications are allowed. Its handlers are attached for each balloon and
			// removed when it closes or is clicked, so they do not pile up.
			if (!gbSidebar.Enabled && Enabled && !Settings.Default.DisableNotifications)
			{
				notifyIcon.ShowBalloonTip(5000, Resources.msgSidebarNotRunningTitle, Resources.msgSidebarNotRunning.Replace('|', '\n'), ToolTipIcon.Info);
				notifyIcon.BalloonTipClicked += disableMessage_BalloonTipClicked;
				notifyIcon.BalloonTipClosed += disableMessage_BalloonTipClosed;
			}
		}

		private void disableMessage_BalloonTipClicked(object sender, EventArgs e)
		{
			// Clicking the balloon overrides detection and treats the Sidebar as active. A click
			// raises no BalloonTipClosed, so the handlers are detached here too.
			disableMessage_BalloonTipClosed(sender, e);
			gbSidebar.Enabled = true;
			PowerMngr.IsSidebarActiveOnStartup = true;
			windowsSidebarToolStripMenuItem.Visible = gbSidebar.Enabled;
			// Opens the window so the now-enabled Sidebar options can be set.
			showMain(this, null);
		}
		/// <summary>
		/// Removes both balloon handlers so a later balloon does not run them.
		/// </summary>
		private void disableMessage_BalloonTipClosed(object sender, EventArgs e)
		{
			notifyIcon.BalloonTipClicked -= disableMessage_BalloonTipClicked;
			notifyIcon.BalloonTipClosed -= disableMessage_BalloonTipClosed;
		}

		/// <summary>
		/// Shows Aero state changed message, controlled by user setting.
		/// </summary>
		/// <param name="isEnabled"></param>
		internal void ShowAeroMessage(bool isEnabled)
		{
			// Posts to the UI thread like SetStatus; the balloon asks for a 5000 ms display time
			// and has no body text.
			if (InvokeRequired)
			{
				BeginInvoke(new System.Threading.SendOrPostCallback(delegate { ShowAeroMessage(isEnabled); }), null);
			}
			else
			{
				if (!Settings.Default.DisableNotifications)
				{
					notifyIcon.ShowBalloonTip(5000, (isEnabled ? Resources.msgAeroEnabled : Resources.msgAeroDisabled), string.Empty, ToolTipIcon.Info);
				}
			}
		}

		private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The dialog is modal and is disposed once it closes.
			using (frmAbout dlg = new frmAbout())
			{
				dlg.ShowDialog();
			}
		}
	}
}
