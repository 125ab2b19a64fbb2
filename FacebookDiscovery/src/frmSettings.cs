/*
 * Presents the settings dialog. The constructor reads stored values from Settings.Values and a few
 * other stores into the controls. When Ok or Apply is pressed, SaveValues writes them back, saves
 * them, reloads the alert skin and refreshes the IM windows and the contact list. A list on the
 * left holds one item per tab page, and two selection handlers keep the list and the tabs in step
 * by index. OnPaint moves and clips both controls so the list replaces the tab strip for
 * navigation. Checkbox, radio and key clicks only enable Apply; nothing is stored until SaveValues
 * runs.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Diagnostics;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using FacebookDiscovery.Forms;
using FacebookDiscovery.Facebook;
using System.Windows.Forms.VisualStyles;
using System.Text.RegularExpressions;
using FacebookDiscovery.IMWindows;

namespace FacebookDiscovery
{
    public class frmSettings : FacebookDiscovery.Forms.Window
    {
        #region Fields
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.LCheckBox cbRunAtStartup;
        private System.Windows.Forms.LButton btnApply;
        private System.Windows.Forms.LButton btnCancel;
        private System.Windows.Forms.LButton btnOk;
        private System.Windows.Forms.LLabel LLabel1;
        private System.Windows.Forms.LCheckBox cbOnlineAlert;
        private System.Windows.Forms.LCheckBox cbIdleAlert;
        private System.Windows.Forms.LCheckBox cbOfflineAlert;
        private System.Windows.Forms.LCheckBox cbMessageAlert;
        private System.Windows.Forms.LCheckBox cbAllowEmoticons;
        private System.Windows.Forms.LLabel lblTip;
        private System.Windows.Forms.LCheckBox cbIdleComeBack;
        private System.Windows.Forms.LCheckBox cbWindowShadows;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.LButton LButton1;
        private System.Windows.Forms.LLabel LLabel2;
        private System.Windows.Forms.LButton LButton2;
        private System.Windows.Forms.LCheckBox cbMessageHistory;
        private System.Windows.Forms.LLabel LLabel4;
        private System.Windows.Forms.LLabel LLabel6;
        /// <summary>
        /// Number of days as text; the key filter admits only digits and control keys, and
        /// SaveValues parses it into Settings.Values.CacheClear.
        /// </summary>
        private System.Windows.Forms.TextBox CacheClear;
        private System.Windows.Forms.LLabel LLabel5;
        private System.Windows.Forms.LButton LButton3;
        /// <summary>
        /// Read-only, so the folder dialog behind LButton3 is the only way the user can change this
        /// path.
        /// </summary>
        private System.Windows.Forms.TextBox AutomaticMessageSaveDir;
        private System.Windows.Forms.LCheckBox AutomaticMessageSave;
        private System.Windows.Forms.LLabel LLabel8;
        private System.Windows.Forms.TabPage tabPage5;
        private System.Windows.Forms.TabPage tabPage6;
        private System.Windows.Forms.LCheckBox ContactListFirstNameOnly;
        private System.Windows.Forms.LComboBox cbContactSort;
        private System.Windows.Forms.LLabel LLabel7;
        private System.Windows.Forms.LComboBox cbContactImageSize;
        private System.Windows.Forms.LLabel LLabel3;
        private System.Windows.Forms.LCheckBox cbStatusMessage;
        internal System.Windows.Forms.TabControl settingsTab;
        private System.Windows.Forms.LCheckBox IMWindowDisplayPics;
        private System.Windows.Forms.LComboBox updateMethod;
        private System.Windows.Forms.LLabel LLabel9;
        private System.Windows.Forms.LLabel LLabel10;
        private System.Windows.Forms.LCheckBox messageRecall;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.LRadioButton sound_message_classic;
        private System.Windows.Forms.LRadioButton sound_message_custom;
        private System.Windows.Forms.LButton LButton4;
        private System.Windows.Forms.TextBox MessageReceivedSoundPath;
        private System.Windows.Forms.LCheckBox MessageSound;
        private System.Windows.Forms.LRadioButton sound_message_modern;
        private System.Windows.Forms.LCheckBox ClearEventLogOut;
        private System.Windows.Forms.LCheckBox NotificationAlert;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.LCheckBox AlertSound;
        private System.Windows.Forms.LRadioButton AlertSoundCustom;
        private System.Windows.Forms.LButton LButton5;
        private System.Windows.Forms.TextBox AlertSoundPath;
        private System.Windows.Forms.LRadioButton AlertSoundDefault;
        private System.Windows.Forms.LCheckBox ContactSearchBox;
        private System.Windows.Forms.LComboBox cbLanguage;
        private System.Windows.Forms.LLabel lLabel11;
        private System.Windows.Forms.LLabel tlwikiLabel;
        private System.Windows.Forms.LLabel lLabel12;
        private System.Windows.Forms.LLabel lLabel13;
        internal System.Windows.Forms.LComboBox cbSkin;
        /// <summary>
        /// Navigation list whose item i stands for settingsTab.TabPages[i]; the two selection
        /// handlers depend on that index match.
        /// </summary>
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        #endregion

        #region Constructor
        public frmSettings()
        {            
            // LoadValues needs the controls created here, and it runs before the selection
            // handlers are attached below.
            InitializeComponent();
            LoadValues();
            TitleVisible = true;
            InnerFrame = false;
            PositionRemember.CenterForm(this);

            // Replaces the three blank designer items with one item per tab page, in page order:
            // General, Contact List, Alerts, Instant Messaging, Sounds, Cache.
            listView1.Items.Clear();
            foreach (TabPage tp in settingsTab.TabPages)
            {
                listView1.Items.Add(tp.Text);
            }

            listView1.SelectedIndexChanged += new EventHandler(listView1_SelectedIndexChanged);
            settingsTab.SelectedIndexChanged += new EventHandler(settingsTab_SelectedIndexChanged);
            // Fires listView1_SelectedIndexChanged, which opens the first tab. This assumes at
            // least one tab page exists.
            listView1.Items[0].Selected = true;
        }
        #endregion

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region InitializeComponent
        /// <summary>
        /// Designer layout. The items added to cbLanguage and cbSkin here are cleared and rebuilt
        /// by LoadValues. The order of settingsTab.Controls.Add sets the page order that the
        /// navigation list copies.
        /// </summary>
        private void InitializeComponent()
        {            
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("");
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("");
            System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem("");
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSettings));
            this.LLabel4 = new System.Windows.Forms.LLabel();
            this.btnOk = new System.Windows.Forms.LButton();
            this.btnCancel = new System.Windows.Forms.LButton();
            this.btnApply = new System.Windows.Forms.LButton();
            this.settingsTab = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tlwikiLabel = new System.Windows.Forms.LLabel();
            this.cbLanguage = new System.Windows.Forms.LComboBox();
            this.lLabel11 = new System.Windows.Forms.LLabel();
            this.ClearEventLogOut = new System.Windows.Forms.LCheckBox();
            this.updateMethod = new System.Windows.Forms.LComboBox();
            this.LLabel9 = new System.Windows.Forms.LLabel();
            this.cbWindowShadows = new System.Windows.Forms.LCheckBox();
            this.cbRunAtStartup = new System.Windows.Forms.LCheckBox();
            this.tabPage6 = new System.Windows.Forms.TabPage();
            this.ContactSearchBox = new System.Windows.Forms.LCheckBox();
            this.cbStatusMessage = new System.Windows.Forms.LCheckBox();
            this.ContactListFirstNameOnly = new System.Windows.Forms.LCheckBox();
            this.cbContactSort = new System.Windows.Forms.LComboBox();
            this.LLabel7 = new System.Windows.Forms.LLabel();
            this.cbContactImageSize = new System.Windows.Forms.LComboBox();
            this.LLabel3 = new System.Windows.Forms.LLabel();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.lLabel13 = new System.Windows.Forms.LLabel();
            this.cbSkin = new System.Windows.Forms.LComboBox();
            this.lLabel12 = new System.Windows.Forms.LLabel();
            this.NotificationAlert = new System.Windows.Forms.LCheckBox();
            this.LLabel8 = new System.Windows.Forms.LLabel();
            this.cbIdleComeBack = new System.Windows.Forms.LCheckBox();
            this.lblTip = new System.Windows.Forms.LLabel();
            this.cbMessageAlert = new System.Windows.Forms.LCheckBox();
            this.cbIdleAlert = new System.Windows.Forms.LCheckBox();
            this.cbOfflineAlert = new System.Windows.Forms.LCheckBox();
            this.LLabel1 = new System.Windows.Forms.LLabel();
            this.cbOnlineAlert = new System.Windows.Forms.LCheckBox();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.LLabel10 = new System.Windows.Forms.LLabel();
            this.messageRecall = new System.Windows.Forms.LCheckBox();
            this.IMWindowDisplayPics = new System.Windows.Forms.LCheckBox();
            this.LButton3 = new System.Windows.Forms.LButton();
            this.AutomaticMessageSaveDir = new System.Windows.Forms.TextBox();
            this.AutomaticMessageSave = new System.Windows.Forms.LCheckBox();
            this.cbMessageHistory = new System.Windows.Forms.LCheckBox();
            this.cbAllowEmoticons = new System.Windows.Forms.LCheckBox();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.AlertSoundCustom = new System.Windows.Forms.LRadioButton();
            this.LButton5 = new System.Windows.Forms.LButton();
            this.AlertSoundPath = new System.Windows.Forms.TextBox();
            this.AlertSoundDefault = new System.Windows.Forms.LRadioButton();
            this.AlertSound = new System.Windows.Forms.LCheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.sound_message_modern = new System.Windows.Forms.LRadioButton();
            this.MessageSound = new System.Windows.Forms.LCheckBox();
            this.LButton4 = new System.Windows.Forms.LButton();
            this.MessageReceivedSoundPath = new System.Windows.Forms.TextBox();
            this.sound_message_custom = new System.Windows.Forms.LRadioButton();
            this.sound_message_classic = new System.Windows.Forms.LRadioButton();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.LLabel6 = new System.Windows.Forms.LLabel();
            this.CacheClear = new System.Windows.Forms.TextBox();
            this.LLabel5 = new System.Windows.Forms.LLabel();
            this.LButton2 = new System.Windows.Forms.LButton();
            this.LButton1 = new System.Windows.Forms.LButton();
            this.LLabel2 = new System.Windows.Forms.LLabel();
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.settingsTab.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage6.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.tabPage5.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.SuspendLayout();
            // 
            // LLabel4
            // 
            this.LLabel4.AutoSize = true;
            this.LLabel4.BackColor = System.Drawing.Color.Transparent;
            this.LLabel4.Cursor = System.Windows.Forms.Cursors.Hand;
            this.LLabel4.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LLabel4.ForeColor = System.Drawing.Color.White;
            this.LLabel4.Location = new System.Drawing.Point(5, 452);
            this.LLabel4.Name = "LLabel4";
            this.LLabel4.Size = new System.Drawing.Size(39, 13);
            this.LLabel4.TabIndex = 4;
            this.LLabel4.Text = "About";
            this.LLabel4.Click += new System.EventHandler(this.label4_Click);
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(274, 443);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(100, 31);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(380, 443);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 31);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnApply
            // 
            this.btnApply.Enabled = false;
            this.btnApply.Location = new System.Drawing.Point(486, 443);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(100, 31);
            this.btnApply.TabIndex = 1;
            this.btnApply.Text = "Apply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // settingsTab
            // 
            this.settingsTab.Controls.Add(this.tabPage1);
            this.settingsTab.Controls.Add(this.tabPage6);
            this.settingsTab.Controls.Add(this.tabPage2);
            this.settingsTab.Controls.Add(this.tabPage3);
            this.settingsTab.Controls.Add(this.tabPage5);
            this.settingsTab.Controls.Add(this.tabPage4);
            this.settingsTab.Location = new System.Drawing.Point(142, 9);
            this.settingsTab.Name = "settingsTab";
            this.settingsTab.SelectedIndex = 0;
            this.settingsTab.Size = new System.Drawing.Size(446, 428);
            this.settingsTab.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.tlwikiLabel);
            this.tabPage1.Controls.Add(this.cbLanguage);
            this.tabPage1.Controls.Add(this.lLabel11);
            this.tabPage1.Controls.Add(this.ClearEventLogOut);
            this.tabPage1.Controls.Add(this.updateMethod);
            this.tabPage1.Controls.Add(this.LLabel9);
            this.tabPage1.Controls.Add(this.cbWindowShadows);
            this.tabPage1.Controls.Add(this.cbRunAtStartup);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(438, 402);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "General";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tlwikiLabel
            // 
            this.tlwikiLabel.AutoSize = true;
            this.tlwikiLabel.BackColor = System.Drawing.Color.White;
            this.tlwikiLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.tlwikiLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tlwikiLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.tlwikiLabel.Location = new System.Drawing.Point(199, 108);
            this.tlwikiLabel.Name = "tlwikiLabel";
            this.tlwikiLabel.Size = new System.Drawing.Size(114, 13);
            this.tlwikiLabel.TabIndex = 7;
            this.tlwikiLabel.Text = "Visit translation Wiki";
            this.tlwikiLabel.Click += new System.EventHandler(this.tlwikiLabel_Click);
            // 
            // cbLanguage
            // 
            this.cbLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLanguage.FormattingEnabled = true;
            this.cbLanguage.Items.AddRange(new object[] {
            "Automatic",
            "Ask me",
            "Don\'t update"});
            this.cbLanguage.Location = new System.Drawing.Point(9, 105);
            this.cbLanguage.Name = "cbLanguage";
            this.cbLanguage.Size = new System.Drawing.Size(184, 21);
            this.cbLanguage.TabIndex = 6;
            // 
            // lLabel11
            // 
            this.lLabel11.AutoSize = true;
            this.lLabel11.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lLabel11.Location = new System.Drawing.Point(6, 89);
            this.lLabel11.Name = "lLabel11";
            this.lLabel11.Size = new System.Drawing.Size(62, 13);
            this.lLabel11.TabIndex = 5;
            this.lLabel11.Text = "Language:";
            // 
            // ClearEventLogOut
            // 
            this.ClearEventLogOut.AutoSize = true;
            this.ClearEventLogOut.Location = new System.Drawing.Point(6, 52);
            this.ClearEventLogOut.Name = "ClearEventLogOut";
            this.ClearEventLogOut.Size = new System.Drawing.Size(202, 17);
            this.ClearEventLogOut.TabIndex = 4;
            this.ClearEventLogOut.Text = "Clear the event log when I log out";
            this.ClearEventLogOut.UseVisualStyleBackColor = true;
            this.ClearEventLogOut.Click += new System.EventHandler(this.cbOption_Click);
            // 
            // updateMethod
            // 
            this.updateMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.updateMethod.FormattingEnabled = true;
            this.updateMethod.Items.AddRange(new object[] {
            "Automatic",
            "Ask me",
            "Don\'t update"});
            this.updateMethod.Location = new System.Drawing.Point(9, 162);
            this.updateMethod.Name = "updateMethod";
            this.updateMethod.Size = new System.Drawing.Size(184, 21);
            this.updateMethod.TabIndex = 3;
            // 
            // LLabel9
            // 
            this.LLabel9.AutoSize = true;
            this.LLabel9.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LLabel9.Location = new System.Drawing.Point(6, 146);
            this.LLabel9.Name = "LLabel9";
            this.LLabel9.Size = new System.Drawing.Size(92, 13);
            this.LLabel9.TabIndex = 2;
            this.LLabel9.Text = "Update method:";
            // 
            // cbWindowShadows
            // 
            this.cbWindowShadows.AutoSize = true;
            this.cbWindowShadows.Location = new System.Drawing.Point(6, 29);
            this.cbWindowShadows.Name = "cbWindowShadows";
            this.cbWindowShadows.Size = new System.Drawing.Size(218, 17);
            this.cbWindowShadows.TabIndex = 1;
            this.cbWindowShadows.Text = "Show shadows underneath windows";
            this.cbWindowShadows.UseVisualStyleBackColor = true;
            this.cbWindowShadows.Click += new System.EventHandler(this.cbWindowShadows_Click);
            // 
            // cbRunAtStartup
            // 
            this.cbRunAtStartup.AutoSize = true;
            this.cbRunAtStartup.Location = new System.Drawing.Point(6, 6);
            this.cbRunAtStartup.Name = "cbRunAtStartup";
            this.cbRunAtStartup.Size = new System.Drawing.Size(271, 17);
            this.cbRunAtStartup.TabIndex = 0;
            this.cbRunAtStartup.Text = "Open FacebookDiscovery when Windows starts";
            this.cbRunAtStartup.UseVisualStyleBackColor = true;
            this.cbRunAtStartup.Click += new System.EventHandler(this.cbOption_Click);
            // 
            // tabPage6
            // 
            this.tabPage6.Controls.Add(this.ContactSearchBox);
            this.tabPage6.Controls.Add(this.cbStatusMessage);
            this.tabPage6.Controls.Add(this.ContactListFirstNameOnly);
            this.tabPage6.Controls.Add(this.cbContactSort);
            this.tabPage6.Controls.Add(this.LLabel7);
            this.tabPage6.Controls.Add(this.cbContactImageSize);
            this.tabPage6.Controls.Add(this.LLabel3);
            this.tabPage6.Location = new System.Drawing.Point(4, 22);
            this.tabPage6.Name = "tabPage6";
            this.tabPage6.Size = new System.Drawing.Size(438, 402);
            this.tabPage6.TabIndex = 5;
            this.tabPage6.Text = "Contact List";
            this.tabPage6.UseVisualStyleBackColor = true;
            // 
            // ContactSearchBox
            // 
            this.ContactSearchBox.AutoSize = true;
            this.ContactSearchBox.Location = new System.Drawing.Point(6, 52);
            this.ContactSearchBox.Name = "ContactSearchBox";
            this.ContactSearchBox.Size = new System.Drawing.Size(147, 17);
            this.ContactSearchBox.TabIndex = 14;
            this.ContactSearchBox.Text = "Show contact search box";
            this.ContactSearchBox.UseVisualStyleBackColor = true;
            this.ContactSearchBox.Click += new System.EventHandler(this.cbOption_Click);
            // 
            // cbStatusMessage
            // 
            this.cbStatusMessage.AutoSize = true;
            this.cbStatusMessage.Location = new System.Drawing.Point(6, 29);
            this.cbStatusMessage.Name = "cbStatusMessage";
            this.cbStatusMessage.Size = new System.Drawing.Size(134, 17);
            this.cbStatusMessage.TabIndex = 13;
            this.cbStatusMessage.Text = "Show status messages";
            this.cbStatusMessage.UseVisualStyleBackColor = true;
            this.cbStatusMessage.Click += new System.EventHandler(this.cbOption_Click);
            // 
            // ContactListFirstNameOnly
            // 
            this.ContactListFirstNameOnly.AutoSize = true;
            this.ContactListFirstNameOnly.Location = new System.Drawing.Point(6, 6);
            this.ContactListFirstNameOnly.Name = "ContactListFirstNameOnly";
            this.ContactListFirstNameOnly.Size = new System.Drawing.Size(128, 17);
            this.ContactListFirstNameOnly.TabIndex = 12;
            this.ContactListFirstNameOnly.Text = "Show only first names";
            this.ContactListFirstNameOnly.UseVisualStyleBackColor = true;
            this.ContactListFirstNameOnly.Click += new System.EventHandler(this.cbOption_Click);
            // 
            // cbContactSort
            // 
            this.cbContactSort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbContactSort.FormattingEnabled = true;
            this.cbContactSort.Items.AddRange(new object[] {
            "Status",
            "Name"});
            this.cbContactSort.Location = new System.Drawing.Point(6, 100);
            this.cbContactSort.Name = "cbContactSort";
            this.cbContactSort.Size = new System.Drawing.Size(194, 21);
            this.cbContactSort.TabIndex = 11;
            // 
            // LLabel7
            // 
            this.LLabel7.AutoSize = true;
            this.LLabel7.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LLabel7.Location = new System.Drawing.Point(3, 84);
            this.LLabel7.Name = "LLabel7";
            this.LLabel7.Size = new System.Drawing.Size(93, 13);
            this.LLabel7.TabIndex = 10;
            this.LLabel7.Text = "Sort contacts by:";
            // 
            // cbContactImageSize
            // 
            this.cbContactImageSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbContactImageSize.FormattingEnabled = true;
            this.cbContactImageSize.Items.AddRange(new object[] {
            "Status icon only",
            "Small profile picture",
            "Medium profile picture",
            "Large profile picture"});
            this.cbContactImageSize.Location = new System.Drawing.Point(6, 152);
            this.cbContactImageSize.Name = "cbContactImageSize";
            this.cbContactImageSize.Size = new System.Drawing.Size(194, 21);
            this.cbContactImageSize.TabIndex = 9;
            // 
            // LLabel3
            // 
            this.LLabel3.AutoSize = true;
            this.LLabel3.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LLabel3.Location = new System.Drawing.Point(3, 136);
            this.LLabel3.Name = "LLabel3";
            this.LLabel3.Size = new System.Drawing.Size(68, 13);
            this.LLabel3.TabIndex = 8;
            this.LLabel3.Text = "Picture size:";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.lLabel13);
            this.tabPage2.Controls.Add(this.cbSkin);
            this.tabPage2.Controls.Add(this.lLabel12);
            this.tabPage2.Controls.Add(this.NotificationAlert);
            this.tabPage2.Controls.Add(this.LLabel8);
            this.tabPage2.Controls.Add(this.cbIdleComeBack);
            this.tabPage2.Controls.Add(this.lblTip);
            this.tabPage2.Controls.Add(this.cbMessageAlert);
            this.tabPage2.Controls.Add(this.cbIdleAlert);
            this.tabPage2.Controls.Add(this.cbOfflineAlert);
            this.tabPage2.Controls.Add(this.LLabel1);
            this.tabPage2.Controls.Add(this.cbOnlineAlert);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(438, 402);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Alerts";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // lLabel13
            // 
            this.lLabel13.AutoSize = true;
            this.lLabel13.BackColor = System.Drawing.Color.White;
            this.lLabel13.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lLabel13.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lLabel13.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.lLabel13.Location = new System.Drawing.Point(196, 24);
            this.lLabel13.Name = "lLabel13";
            this.lLabel13.Size = new System.Drawing.Size(109, 13);
            this.lLabel13.TabIndex = 11;
            this.lLabel13.Text = "Get more alert skins";
            this.lLabel13.Visible = false;
            this.lLabel13.Click += new System.EventHandler(this.lLabel13_Click);
            // 
            // cbSkin
            // 
            this.cbSkin.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSkin.FormattingEnabled = true;
            this.cbSkin.Items.AddRange(new object[] {
            "Automatic",
            "Ask me",
            "Don\'t update"});
            this.cbSkin.Location = new System.Drawing.Point(6, 21);
            this.cbSkin.Name = "cbSkin";
            this.cbSkin.Size = new System.Drawing.Size(184, 21);
            this.cbSkin.TabIndex = 10;
            // 
            // lLabel12
            // 
            this.lLabel12.AutoSize = true;
            this.lLabel12.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lLabel12.Location = new System.Drawing.Point(3, 5);
            this.lLabel12.Name = "lLabel12";
            this.lLabel12.Size = new System.Drawing.Size(32, 13);
            this.lLabel12.TabIndex = 9;
            this.lLabel12.Text = "Skin:";
            // 
            // NotificationAlert
            // 
            this.NotificationAlert.AutoSize = true;
            this.NotificationAlert.Location = new System.Drawing.Point(6, 58);
            this.NotificationAlert.Name = "NotificationAlert";
            this.NotificationAlert.Size = new System.Drawing.Size(227, 17);
            this.NotificationAlert.TabIndex = 8;
            this.NotificationAlert.Text = "Show an alert when I receive a notification";
            this.NotificationAlert.UseVisualStyleBackColor = true;
            this.NotificationAlert.Click += new System.EventHandler(this.cbOption_Click);
            // 
            // LLabel8
            // 
            this.LLabel8.AutoSize = true;
            this.LLabel8.ForeColor = System.Drawing.Color.Gray;
            this.LLabel8.Location = new System.Drawing.Point(3, 256);
            this.LLabel8.Name = "LLabel8";
            this.LLabel8.Size = new System.Drawing.Size(275, 13);
            this.LLabel8.TabIndex = 7;
            this.LLabel8.Text = "Tip: change the sound for alerts on the \'sounds\' tab";
            // 
            // cbIdleComeBack
            // 
            this.cbIdleComeBack.AutoSize = true;
            this.cbIdleComeBack.Location = new System.Drawing.Point(16, 183);
            this.cbIdleComeBack.Name = "cbIdleComeBack";
            this.cbIdleComeBack.Size = new System.Drawing.Size(156, 17);
            this.cbIdleComeBack.TabIndex = 6;
            this.cbIdleComeBack.Text = "Comes back from being idle";
            this.cbIdleComeBack.UseVisualStyleBackColor = true;
            this.cbIdleComeBack.Click += new System.EventHandler(this.cbOption_Click);
            // 
            // lblTip
            // 
            this.lblTip.AutoSize = true;
            this.lblTip.ForeColor = System.Drawing.Color.Gray;
            this.lblTip.Location = new System.Drawing.Point(3, 279);
            this.lblTip.Name = "lblTip";
            this.lblTip.Size = new System.Drawing.Size(225, 13);
            this.lblTip.TabIndex = 5;
            this.lblTip.Text = "Tip: right or middle click an alert to close it";
            // 
            // cbMessageAlert
            // 
            this.cbMessageAlert.AutoSize = true;
            this.cbMessageAlert.Location = new System.Drawing.Point(16, 206);
            this.cbMessageAlert.Name = "cbMessageAlert";
            this.cbMessageAlert.Size = new System.Drawing.Size(127, 17);
            this.cbMessageAlert.TabIndex = 4;
            this.cbMessageAlert.Text = "Sends me a message";
            this.cbMessageAlert.UseVisualStyleBackColor = true;
            this.cbMessageAlert.Click += new System.EventHandler(this.cbOption_Click);
            // 
            // cbIdleAlert
            // 
            this.cbIdleAlert.AutoSize = true;
            this.cbIdleAlert.Location = new System.Drawing.Point(16, 160);
            this.cbIdleAlert.Name = "cbIdleAlert";
            this.cbIdleAlert.Size = new System.Drawing.Size(89, 17);
            this.cbIdleAlert.TabIndex = 3;
            this.cbIdleAlert.Text = "Becomes idle";
            this.cbIdleAlert.UseVisualStyleBackColor = true;
            this.cbIdleAlert.Click += new System.EventHandler(this.cbOption_Click);
            // 
            // cbOfflineAlert
            // 
            this.cbOfflineAlert.AutoSize = true;
            this.cbOfflineAlert.Location = new System.Drawing.Point(16, 137);
            this.cbOfflineAlert.Name = "cbOfflineAlert";
            this.cbOfflineAlert.Size = new System.Drawing.Size(67, 17);
            this.cbOfflineAlert.TabIndex = 2;
            this.cbOfflineAlert.Text = "Logs out";
            this.cbOfflineAlert.UseVisualStyleBackColor = true;
            this.cbOfflineAlert.Click += new System.EventHandler(this.cbOption_Click);
            // 
            // LLabel1
            // 
            this.LLabel1.AutoSize = true;
            this.LLabel1.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LLabel1.Location = new System.Drawing.Point(3, 88);
            this.LLabel1.Name = "LLabel1";
            this.LLabel1.Size = new System.Drawing.Size(163, 13);
            this.LLabel1.TabIndex = 1;
            this.LLabel1.Text = "Show an alert when a contact:";
            // 
            // cbOnlineAlert
            // 
            this.cbOnlineAlert.AutoSize = true;
            this.cbOnlineAlert.Location = new System.Drawing.Point(16, 114);
            this.cbOnlineAlert.Name = "cbOnlineAlert";
            this.cbOnlineAlert.Size = new System.Drawing.Size(60, 17);
            this.cbOnlineAlert.TabIndex = 0;
            this.cbOnlineAlert.Text = "Logs in";
            this.cbOnlineAlert.UseVisualStyleBackColor = true;
            this.cbOnlineAlert.Click += new System.EventHandler(this.cbOption_Click);
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.LLabel10);
            this.tabPage3.Controls.Add(this.messageRecall);
            this.tabPage3.Controls.Add(this.IMWindowDisplayPics);
            this.tabPage3.Controls.Add(this.LButton3);
            this.tabPage3.Controls.Add(this.AutomaticMessageSaveDir);
            this.tabPage3.Controls.Add(this.AutomaticMessageSave);
            this.tabPage3.Controls.Add(this.cbMessageHistory);
            this.tabPage3.Controls.Add(this.cbAllowEmoticons);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(438, 402);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Instant Messaging";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // LLabel10
            // 
            this.LLabel10.AutoSize = true;
            this.LLabel10.ForeColor = System.Drawing.Color.Gray;
            this.LLabel10.Location = new System.Drawing.Point(6, 196);
            this.LLabel10.Name = "LLabel10";
            this.LLabel10.Size = new System.Drawing.Size(411, 13);
            this.LLabel10.TabIndex = 8;
            this.LLabel10.Text = "Message recall is activated by using Ctrl+Up/Down to recall previous messages";
            // 
            // messageRecall
            // 
            this.messageRecall.AutoSize = true;
            this.messageRecall.Location = new System.Drawing.Point(6, 52);
            this.messageRecall.Name = "messageRecall";
            this.messageRecall.Size = new System.Drawing.Size(132, 17);
            this.messageRecall.TabIndex = 7;
            this.messageRecall.Text = "Enable message recall";
            this.messageRecall.UseVisualStyleBackColor = true;
            this.messageRecall.Click += new System.EventHandler(this.cbOption_Click);
            // 
            // IMWindowDisplayPics
            // 
            this.IMWindowDisplayPics.AutoSize = true;
            this.IMWindowDisplayPics.Location = new System.Drawing.Point(6, 6);
            this.IMWindowDisplayPics.Name = "IMWindowDisplayPics";
            this.IMWindowDisplayPics.Size = new System.Drawing.Size(198, 17);
            this.IMWindowDisplayPics.TabIndex = 6;
            this.IMWindowDisplayPics.Text = "Show display pictures in IM windows";
            this.IMWindowDisplayPics.UseVisualStyleBackColor = true;
            this.IMWindowDisplayPics.Click += new System.EventHandler(this.cbOption_Click);
            // 
            // LButton3
            // 
            this.LButton3.Location = new System.Drawing.Point(346, 119);
            this.LButton3.Name = "LButton3";
            this.LButton3.Size = new System.Drawing.Size(27, 22);
            this.LButton3.TabIndex = 5;
            this.LButton3.Text = "...";
            this.LButton3.UseVisualStyleBackColor = true;
            this.LButton3.Click += new System.EventHandler(this.button3_Click);
            // 
            // AutomaticMessageSaveDir
            // 
            this.AutomaticMessageSaveDir.Location = new System.Drawing.Point(21, 121);
            this.AutomaticMessageSaveDir.Name = "AutomaticMessageSaveDir";
            this.AutomaticMessageSaveDir.ReadOnly = true;
            this.AutomaticMessageSaveDir.Size = new System.Drawing.Size(319, 22);
            this.AutomaticMessageSaveDir.TabIndex = 4;
            // 
            // AutomaticMessageSave
            // 
            this.AutomaticMessageSave.AutoSize = true;
            this.AutomaticMessageSave.Location = new System.Drawing.Point(6, 98);
            this.AutomaticMessageSave.Name = "AutomaticMessageSave";
            this.AutomaticMessageSave.Size = new System.Drawing.Size(164, 17);
            this.AutomaticMessageSave.TabIndex = 3;
            this.AutomaticMessageSave.Text = "Automatically save messages";
            this.AutomaticMessageSave.UseVisualStyleBackColor = true;
            this.AutomaticMessageSave.Click += new System.EventHandler(this.cbOption_Click);
            // 
            // cbMessageHistory
            // 
            this.cbMessageHistory.AutoSize = true;
            this.cbMessageHistory.Location = new System.Drawing.Point(6, 29);
            this.cbMessageHistory.Name = "cbMessageHistory";
            this.cbMessageHistory.Size = new System.Drawing.Size(131, 17);
            this.cbMessageHistory.TabIndex = 2;
            this.cbMessageHistory.Text = "Show message history";
            this.cbMessageHistory.UseVisualStyleBackColor = true;
            this.cbMessageHistory.Click += new System.EventHandler(this.cbOption_Click);
            // 
            // cbAllowEmoticons
            // 
            this.cbAllowEmoticons.AutoSize = true;
            this.cbAllowEmoticons.Location = new System.Drawing.Point(6, 75);
            this.cbAllowEmoticons.Name = "cbAllowEmoticons";
            this.cbAllowEmoticons.Size = new System.Drawing.Size(184, 17);
            this.cbAllowEmoticons.TabIndex = 1;
            this.cbAllowEmoticons.Text = "Show emoticons in conversations";
            this.cbAllowEmoticons.UseVisualStyleBackColor = true;
            this.cbAllowEmoticons.Click += new System.EventHandler(this.cbOption_Click);
            // 
            // tabPage5
            // 
            this.tabPage5.Controls.Add(this.groupBox2);
            this.tabPage5.Controls.Add(this.groupBox1);
            this.tabPage5.Location = new System.Drawing.Point(4, 22);
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage5.Size = new System.Drawing.Size(438, 402);
            this.tabPage5.TabIndex = 4;
            this.tabPage5.Text = "Sounds";
            this.tabPage5.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.AlertSoundCustom);
            this.groupBox2.Controls.Add(this.LButton5);
            this.groupBox2.Controls.Add(this.AlertSoundPath);
            this.groupBox2.Controls.Add(this.AlertSoundDefault);
            this.groupBox2.Controls.Add(this.AlertSound);
            this.groupBox2.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox2.Location = new System.Drawing.Point(6, 136);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(375, 106);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            // 
            // AlertSoundCustom
            // 
            this.AlertSoundCustom.AutoSize = true;
            this.AlertSoundCustom.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AlertSoundCustom.Location = new System.Drawing.Point(17, 46);
            this.AlertSoundCustom.Name = "AlertSoundCustom";
            this.AlertSoundCustom.Size = new System.Drawing.Size(67, 17);
            this.AlertSoundCustom.TabIndex = 11;
            this.AlertSoundCustom.TabStop = true;
            this.AlertSoundCustom.Text = "Custom:";
            this.AlertSoundCustom.UseVisualStyleBackColor = true;
            this.AlertSoundCustom.Click += new System.EventHandler(this.cbOption_Click);
            // 
            // LButton5
            // 
            this.LButton5.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LButton5.Location = new System.Drawing.Point(313, 69);
            this.LButton5.Name = "LButton5";
            this.LButton5.Size = new System.Drawing.Size(24, 21);
            this.LButton5.TabIndex = 10;
            this.LButton5.Text = "...";
            this.LButton5.UseVisualStyleBackColor = true;
            this.LButton5.Click += new System.EventHandler(this.button5_Click);
            // 
            // AlertSoundPath
            // 
            this.AlertSoundPath.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AlertSoundPath.Location = new System.Drawing.Point(33, 69);
            this.AlertSoundPath.Name = "AlertSoundPath";
            this.AlertSoundPath.Size = new System.Drawing.Size(267, 22);
            this.AlertSoundPath.TabIndex = 9;
            // 
            // AlertSoundDefault
            // 
            this.AlertSoundDefault.AutoSize = true;
            this.AlertSoundDefault.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AlertSoundDefault.Location = new System.Drawing.Point(17, 23);
            this.AlertSoundDefault.Name = "AlertSoundDefault";
            this.AlertSoundDefault.Size = new System.Drawing.Size(163, 17);
            this.AlertSoundDefault.TabIndex = 8;
            this.AlertSoundDefault.TabStop = true;
            this.AlertSoundDefault.Text = "FacebookDiscovery default";
            this.AlertSoundDefault.UseVisualStyleBackColor = true;
            this.AlertSoundDefault.Click += new System.EventHandler(this.cbOption_Click);
            // 
            // AlertSound
            // 
            this.AlertSound.AutoSize = true;
            this.AlertSound.BackColor = System.Drawing.Color.White;
            this.AlertSound.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AlertSound.Location = new System.Drawing.Point(6, 0);
            this.AlertSound.Name = "AlertSound";
            this.AlertSound.Size = new System.Drawing.Size(92, 17);
            this.AlertSound.TabIndex = 7;
            this.AlertSound.Text = "Alert sounds";
            this.AlertSound.UseVisualStyleBackColor = false;
            this.AlertSound.Click += new System.EventHandler(this.cbOption_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.sound_message_modern);
            this.groupBox1.Controls.Add(this.MessageSound);
            this.groupBox1.Controls.Add(this.LButton4);
            this.groupBox1.Controls.Add(this.MessageReceivedSoundPath);
            this.groupBox1.Controls.Add(this.sound_message_custom);
            this.groupBox1.Controls.Add(this.sound_message_classic);
            this.groupBox1.Location = new System.Drawing.Point(6, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(378, 122);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            // 
            // sound_message_modern
            // 
            this.sound_message_modern.AutoSize = true;
            this.sound_message_modern.Location = new System.Drawing.Point(17, 44);
            this.sound_message_modern.Name = "sound_message_modern";
            this.sound_message_modern.Size = new System.Drawing.Size(152, 17);
            this.sound_message_modern.TabIndex = 5;
            this.sound_message_modern.TabStop = true;
            this.sound_message_modern.Text = "Facebook default (modern)";
            this.sound_message_modern.UseVisualStyleBackColor = true;
            this.sound_message_modern.Click += new System.EventHandler(this.cbOption_Click);
            // 
            // MessageSound
            // 
            this.MessageSound.AutoSize = true;
            this.MessageSound.BackColor = System.Drawing.Color.White;
            this.MessageSound.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MessageSound.Location = new System.Drawing.Point(6, 0);
            this.MessageSound.Name = "MessageSound";
            this.MessageSound.Size = new System.Drawing.Size(154, 17);
            this.MessageSound.TabIndex = 4;
            this.MessageSound.Text = "Message received sound";
            this.MessageSound.UseVisualStyleBackColor = false;
            this.MessageSound.Click += new System.EventHandler(this.cbOption_Click);
            // 
            // LButton4
            // 
            this.LButton4.Location = new System.Drawing.Point(313, 90);
            this.LButton4.Name = "LButton4";
            this.LButton4.Size = new System.Drawing.Size(24, 21);
            this.LButton4.TabIndex = 3;
            this.LButton4.Text = "...";
            this.LButton4.UseVisualStyleBackColor = true;
            this.LButton4.Click += new System.EventHandler(this.button4_Click);
            // 
            // MessageReceivedSoundPath
            // 
            this.MessageReceivedSoundPath.Location = new System.Drawing.Point(33, 90);
            this.MessageReceivedSoundPath.Name = "MessageReceivedSoundPath";
            this.MessageReceivedSoundPath.Size = new System.Drawing.Size(267, 22);
            this.MessageReceivedSoundPath.TabIndex = 2;
            // 
            // sound_message_custom
            // 
            this.sound_message_custom.AutoSize = true;
            this.sound_message_custom.Location = new System.Drawing.Point(17, 67);
            this.sound_message_custom.Name = "sound_message_custom";
            this.sound_message_custom.Size = new System.Drawing.Size(63, 17);
            this.sound_message_custom.TabIndex = 1;
            this.sound_message_custom.TabStop = true;
            this.sound_message_custom.Text = "Custom:";
            this.sound_message_custom.UseVisualStyleBackColor = true;
            this.sound_message_custom.Click += new System.EventHandler(this.cbOption_Click);
            // 
            // sound_message_classic
            // 
            this.sound_message_classic.AutoSize = true;
            this.sound_message_classic.Location = new System.Drawing.Point(17, 21);
            this.sound_message_classic.Name = "sound_message_classic";
            this.sound_message_classic.Size = new System.Drawing.Size(149, 17);
            this.sound_message_classic.TabIndex = 0;
            this.sound_message_classic.TabStop = true;
            this.sound_message_classic.Text = "Facebook default (classic)";
            this.sound_message_classic.UseVisualStyleBackColor = true;
            this.sound_message_classic.Click += new System.EventHandler(this.cbOption_Click);
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.LLabel6);
            this.tabPage4.Controls.Add(this.CacheClear);
            this.tabPage4.Controls.Add(this.LLabel5);
            this.tabPage4.Controls.Add(this.LButton2);
            this.tabPage4.Controls.Add(this.LButton1);
            this.tabPage4.Controls.Add(this.LLabel2);
            this.tabPage4.Location = new System.Drawing.Point(4, 22);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage4.Size = new System.Drawing.Size(438, 402);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "Cache";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // LLabel6
            // 
            this.LLabel6.AutoSize = true;
            this.LLabel6.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LLabel6.Location = new System.Drawing.Point(143, 37);
            this.LLabel6.Name = "LLabel6";
            this.LLabel6.Size = new System.Drawing.Size(31, 13);
            this.LLabel6.TabIndex = 5;
            this.LLabel6.Text = "days";
            // 
            // CacheClear
            // 
            this.CacheClear.Location = new System.Drawing.Point(108, 34);
            this.CacheClear.Name = "CacheClear";
            this.CacheClear.Size = new System.Drawing.Size(29, 22);
            this.CacheClear.TabIndex = 4;
            this.CacheClear.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox1_KeyPress);
            // 
            // LLabel5
            // 
            this.LLabel5.AutoSize = true;
            this.LLabel5.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LLabel5.Location = new System.Drawing.Point(6, 37);
            this.LLabel5.Name = "LLabel5";
            this.LLabel5.Size = new System.Drawing.Size(96, 13);
            this.LLabel5.TabIndex = 3;
            this.LLabel5.Text = "Clear cache every";
            // 
            // LButton2
            // 
            this.LButton2.Location = new System.Drawing.Point(120, 74);
            this.LButton2.Name = "LButton2";
            this.LButton2.Size = new System.Drawing.Size(105, 38);
            this.LButton2.TabIndex = 2;
            this.LButton2.Text = "Clear Cache";
            this.LButton2.UseVisualStyleBackColor = true;
            this.LButton2.Click += new System.EventHandler(this.button2_Click);
            // 
            // LButton1
            // 
            this.LButton1.Location = new System.Drawing.Point(6, 74);
            this.LButton1.Name = "LButton1";
            this.LButton1.Size = new System.Drawing.Size(105, 38);
            this.LButton1.TabIndex = 1;
            this.LButton1.Text = "Open Folder";
            this.LButton1.UseVisualStyleBackColor = true;
            this.LButton1.Click += new System.EventHandler(this.button1_Click);
            // 
            // LLabel2
            // 
            this.LLabel2.AutoSize = true;
            this.LLabel2.Location = new System.Drawing.Point(3, 6);
            this.LLabel2.Name = "LLabel2";
            this.LLabel2.Size = new System.Drawing.Size(340, 13);
            this.LLabel2.TabIndex = 0;
            this.LLabel2.Text = "FacebookDiscovery stores contact profile picture in a local cache.";
            // 
            // listView1
            // 
            this.listView1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.listView1.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listView1.FullRowSelect = true;
            this.listView1.HideSelection = false;
            this.listView1.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2,
            listViewItem3});
            this.listView1.LargeImageList = this.imageList1;
            this.listView1.Location = new System.Drawing.Point(8, 30);
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(128, 407);
            this.listView1.SmallImageList = this.imageList1;
            this.listView1.TabIndex = 5;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Width = 600;
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(32, 32);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // frmSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(48)))), ((int)(((byte)(68)))), ((int)(((byte)(116)))));
            this.CanResize = false;
            this.ClientSize = new System.Drawing.Size(597, 481);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.LLabel4);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.settingsTab);
            this.IconImage = ((System.Drawing.Image)(resources.GetObject("$this.IconImage")));
            this.InnerFrame = false;
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "frmSettings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Settings";
            this.TitleVisible = true;
            this.settingsTab.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage6.ResumeLayout(false);
            this.tabPage6.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.tabPage5.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabPage4.ResumeLayout(false);
            this.tabPage4.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Events

        #region settingsTab_SelectedIndexChanged
        private void settingsTab_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Mirrors a tab change into the list. Any exception is ignored, for example an
                // index of -1 or an index past the list's end, and the list selection then stays
                // as it was.
                listView1.Items[settingsTab.SelectedIndex].Selected = true;
            }
            catch { }
        }
        #endregion

        #region listView1_SelectedIndexChanged
        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Deselecting an item fires this handler with nothing selected; the count check
                // skips that case so the current tab stays.
                if (listView1.SelectedItems.Count > 0)
                {
                    settingsTab.SelectedIndex = listView1.SelectedItems[0].Index;
                }
            }
            catch { }
        }
        #endregion

        #region OnPaint
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Clip rectangle in listView1's own coordinates. With Left -30 and Top 10, the visible
            // part runs from x 7 to 161 and from y 36 to 336 on the form.
            Rectangle rect = new Rectangle(37, 26, 154, 300);

            // The list is widened to 1000 and shifted left so that only a strip inside its bounds
            // shows through the region, hiding its border and top rows.
            listView1.Left = -30;
            listView1.Width = 1000;
            listView1.Top = 10;
            settingsTab.Top = 15;
            settingsTab.Left = 166;
            // The tab control fills the form from x 166 to the right edge; for a form 597 wide it
            // is 431 wide.
            settingsTab.Width = Width - settingsTab.Left;
            listView1.Region = new Region(rect);
            // Starts the visible area at y 28 inside the tab control, below the page header strip
            // at 22, so the tab headers are hidden and only the page body shows.
            settingsTab.Region = new Region(new Rectangle(8, 28, settingsTab.Width - 30, settingsTab.Height - 40));
            // White panel behind both controls, from (4, 30) down to 45 pixels above the form's
            // bottom edge.
            using (SolidBrush white = new SolidBrush(Color.FromArgb(255, 255, 255, 255)))
                e.Graphics.FillRectangle(white, 4, 30, Width - 10, Height - 75);

            // A faint line (black at alpha 50) two pixels right of the tab control's left edge,
            // dividing the list from the page.
            using (SolidBrush line = new SolidBrush(Color.FromArgb(50, 0, 0, 0)))
            using (Pen pen = new Pen(line))
                e.Graphics.DrawLine(pen, new Point(settingsTab.Left + 2, 36), new Point(settingsTab.Left + 2, Height - 48));
            
        }
        #endregion

        #endregion

        #region LoadValues
        private void LoadValues()
        {
            cbLanguage.Items.Clear();

            if (Directory.Exists(Language.Directory))
            {
                // Each language file adds its name without extension, so "English.ini" becomes
                // "English". The entry whose full file name equals Language.File is selected. If
                // none matches, nothing is selected, and SaveValues then leaves the language
                // unchanged.
                foreach (string file in Directory.GetFiles(Language.Directory, "*.ini"))
                {
                    FileInfo info = new FileInfo(file);
                    cbLanguage.Items.Add(info.Name.Substring(0, info.Name.LastIndexOf(".")));
                    if (Language.File == info.Name)
                    {
                        cbLanguage.SelectedIndex = cbLanguage.Items.Count - 1;
                     }
                }
            }
            else
            {
                MessageBox.Show("Error loading lang directory");
            }

            cbSkin.Items.Clear();
            // "Default" at index 0 stays selected unless a .fdas file named after
            // Settings.Values.AlertSkin is found, so SaveValues always has a selected skin to
            // read.
            cbSkin.Items.Add("Default");
            cbSkin.SelectedIndex = 0;

            if (Directory.Exists(FacebookDiscoverySkin.AlertSkinDirectory))
            {
                foreach (string file in Directory.GetFiles(FacebookDiscoverySkin.AlertSkinDirectory, "*.fdas"))
                {
                    FileInfo info = new FileInfo(file);
                    cbSkin.Items.Add(info.Name.Substring(0, info.Name.LastIndexOf(".")));
                    if (Settings.Values.AlertSkin + ".fdas" == info.Name)
                    {
                        cbSkin.SelectedIndex = cbSkin.Items.Count - 1;
                    }
                }
            }
            else
            {
                MessageBox.Show("Error loading alert skin directory");
            }

            cbContactImageSize.LoadItems(4);

            // The startup choice comes from RunAtStartUp, not from Settings.Values, and is written
            // back through RunAtStartUp.Set.
            cbRunAtStartup.Checked = RunAtStartUp.Get();
            cbIdleAlert.Checked = Settings.Values.IdleAlert;
            cbOfflineAlert.Checked = Settings.Values.OfflineAlert;
            cbOnlineAlert.Checked = Settings.Values.OnlineAlert;
            cbMessageAlert.Checked = Settings.Values.MessageAlert;
            cbAllowEmoticons.Checked = Settings.Values.AllowEmoticons;
            cbIdleComeBack.Checked = Settings.Values.IdleComeBackAlert;
            cbWindowShadows.Checked = Settings.Values.WindowShadows;
            cbMessageHistory.Checked = Settings.Values.MessageHistory;
            cbStatusMessage.Checked = Settings.Values.ShowStatusMessages;
            IMWindowDisplayPics.Checked = Settings.Values.IMWindowDisplayPics;
            messageRecall.Checked = Settings.Values.MesssageRecall;
            MessageSound.Checked = Settings.Values.MessageSound;
            ClearEventLogOut.Checked = Settings.Values.ClearEventLogOut;
            NotificationAlert.Checked = Settings.Values.NotificationAlert;
            ContactSearchBox.Checked = Settings.Values.ContactListSearchBox;
            CacheClear.Text = Settings.Values.CacheClear.ToString();
            ContactListFirstNameOnly.Checked = Settings.Values.ContactListFirstNameOnly;
            AutomaticMessageSave.Checked = Settings.Values.AutomaticMessageSave;
            AutomaticMessageSaveDir.Text = Settings.Values.MessageLogDirectory;
            // Stored integers are used as list positions. For updateMethod, 0 is Automatic, 1 is
            // Ask me and 2 is Don't update. For cbContactSort, 0 is Status and 1 is Name. ComboBox
            // throws ArgumentOutOfRangeException for a value below -1 or at or past the item
            // count.
            updateMethod.SelectedIndex = Settings.Values.UpdateMethod;
            // Set after LoadItems(4) above has filled the list.
            cbContactImageSize.SelectedIndex = Settings.Values.ContactImageSize;
            cbContactSort.SelectedIndex = Settings.Values.ContactSort;

            _loadMessageSound();
            _loadAlertSound();
            MessageReceivedSoundPath.Text = Settings.Values.MessageReceivedSoundPath;
        }

        private void _loadAlertSound()
        {
            AlertSound.Checked = Settings.Values.AlertSound;
            AlertSoundPath.Text = Settings.Values.AlertSoundPath;
            // Index 0 selects the default alert sound and 1 the custom file. Any other value
            // leaves both radios as the designer set them.
            if (Settings.Values.AlertSoundIndex == 0)
            {
                AlertSoundDefault.Checked = true;
            }
            if (Settings.Values.AlertSoundIndex == 1)
            {
                AlertSoundCustom.Checked = true;
            }
        }

        private void _loadMessageSound()
        {
            // 0 is classic, 1 is modern and 2 is custom, which matches the top-to-bottom order of
            // the radios. Any other value checks none of them.
            if (Settings.Values.MessageReceivedSound == 0)
            {
                sound_message_classic.Checked = true;
            }
            if (Settings.Values.MessageReceivedSound == 1)
            {
                sound_message_modern.Checked = true;
            }
            if (Settings.Values.MessageReceivedSound == 2)
            {
                sound_message_custom.Checked = true;
            }

        }
        #endregion

        #region SaveValues
        private void SaveValues()
        {

            RunAtStartUp.Set(cbRunAtStartup.Checked);

            // Stores the shown skin name, for example "Default", which LoadValues later matches
            // against a file named that name plus ".fdas".
            Settings.Values.AlertSkin = cbSkin.SelectedItem.ToString();
            Settings.Values.IdleAlert = cbIdleAlert.Checked;
            Settings.Values.OfflineAlert = cbOfflineAlert.Checked;
            Settings.Values.OnlineAlert = cbOnlineAlert.Checked;
            Settings.Values.MessageAlert = cbMessageAlert.Checked;
            Settings.Values.MessageSound = MessageSound.Checked;
            Settings.Values.AllowEmoticons = cbAllowEmoticons.Checked;
            Settings.Values.IdleComeBackAlert = cbIdleComeBack.Checked;
            Settings.Values.WindowShadows = cbWindowShadows.Checked;
            Settings.Values.MessageHistory = cbMessageHistory.Checked;
            Settings.Values.MesssageRecall = messageRecall.Checked;
            Settings.Values.ClearEventLogOut = ClearEventLogOut.Checked;
            Settings.Values.NotificationAlert = NotificationAlert.Checked;
            Settings.Values.ContactListSearchBox = ContactSearchBox.Checked;
            _saveAlertSound();

            Settings.Values.UpdateMethod = updateMethod.SelectedIndex;
            Settings.Values.ContactImageSize = cbContactImageSize.SelectedIndex;
            Settings.Values.ContactSort = cbContactSort.SelectedIndex;

            Settings.Values.ContactListFirstNameOnly = ContactListFirstNameOnly.Checked;
            Settings.Values.AutomaticMessageSave = AutomaticMessageSave.Checked;
            Settings.Values.MessageLogDirectory = AutomaticMessageSaveDir.Text;
            Settings.Values.IMWindowDisplayPics = IMWindowDisplayPics.Checked;
            Settings.Values.ShowStatusMessages = cbStatusMessage.Checked;
            Settings.Values.MessageReceivedSoundPath = MessageReceivedSoundPath.Text;
            _saveMessageSound();

            // TryParse writes straight into the settings field and sets it to 0 when parsing
            // fails. An empty box or "99999999999" (beyond int range) therefore stores 0.
            int.TryParse(CacheClear.Text, out Settings.Values.CacheClear);

            if (cbLanguage.SelectedItem != null)
            {
                Language.File = cbLanguage.SelectedItem.ToString() + ".ini";
                Settings.Values.Language = Language.File;
            }
            // Saving comes after every field is assigned. The skin reload and window refreshes
            // follow, so they read the new values. The contact list refresh requires
            // frmContactList.CurrentWindow to be set.
            Settings.Save();
            FacebookDiscoverySkin.Load();

            IMWindows.IMWindowManager.RefreshLayout();
            frmContactList.CurrentWindow.UpdateContatItemHeight();
            frmContactList.CurrentWindow.UpdateContatItemSorting();
            frmContactList.CurrentWindow._contactListView.ShowFirstNameOnly = Settings.Values.ContactListFirstNameOnly;
            frmContactList.CurrentWindow._contactListView.ShowStatusMessages = Settings.Values.ShowStatusMessages;
            frmContactList.CurrentWindow.UpdateSearchBoxVisibility(true);
        }

        private void _saveAlertSound()
        {
            Settings.Values.AlertSound = AlertSound.Checked;
            Settings.Values.AlertSoundPath = AlertSoundPath.Text;
            // Any state other than Default checked, including neither radio checked, stores 1
            // (custom).
            Settings.Values.AlertSoundIndex = AlertSoundDefault.Checked ? 0 : 1;
        }

        private void _saveMessageSound()
        {
            // If no radio is checked, the stored value stays as it was.
            if (sound_message_classic.Checked)
            {
                Settings.Values.MessageReceivedSound = 0;
            }
            if (sound_message_modern.Checked)
            {
                Settings.Values.MessageReceivedSound = 1;
            }
            if (sound_message_custom.Checked)
            {
                Settings.Values.MessageReceivedSound = 2;
            }
        }
        #endregion

        #region OptionClick
        private void cbOption_Click(object sender, EventArgs e)
        {
            // Shared by every checkbox and radio; the combo boxes and path boxes do not call it,
            // but Ok still saves their values.
            btnApply.Enabled = true;
        }
        #endregion

        #region Buttons

        #region btnOk_Click
        private void btnOk_Click(object sender, EventArgs e)
        {
            SaveValues();
            // Saves before closing, so the values are stored even when Apply is disabled.
            Close();
        }
        #endregion

        #region btnCancel_Click
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Closes without saving; values already stored by Apply remain.
            Close();
        }
        #endregion

        #region btnApply_Click
        private void btnApply_Click(object sender, EventArgs e)
        {
            // Disabled before saving, so Apply stays off until the next option click.
            btnApply.Enabled = false;
            SaveValues();
        }
        #endregion

        private void button1_Click(object sender, EventArgs e)
        {
            Process.Start("explorer.exe", Cache.Path);
        }

        private void button2_Click(object sender, EventArgs e)
        {
            int deleted = 0;

            // Only .jpg files directly in the cache folder are removed. Each failed delete is
            // counted as in use, whatever the cause. For example, with 10 files of which 8 delete,
            // the message reports 8 deleted and 2 not.
            string[] files = Directory.GetFiles(Cache.Path, "*.jpg");
            foreach (string file in files)
            {
                try
                {
                    File.Delete(file);
                    deleted += 1;
                }
                catch { }
            }

            MessageBox.Show(this, String.Format("{0} file(s) were deleted.\r\n{1} file(s) were not deleted because they are in use.", deleted, files.Length - deleted), "FacebookDiscovery",
                MessageBoxButtons.OK, MessageBoxIcon.Information); 
        }

        #endregion



        private void label4_Click(object sender, EventArgs e)
        {
            WindowManager.ShowAbout();
        }

        private void textBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Lets through control keys such as Backspace and any character that Regex \d matches;
            // everything else is swallowed. Apply is enabled even when the key is rejected.
            if (!char.IsControl(e.KeyChar) && !Regex.IsMatch(e.KeyChar.ToString(), "\\d+"))
            {
                e.Handled = true;
            }
            btnApply.Enabled = true;
        }

        private void cbWindowShadows_Click(object sender, EventArgs e)
        {
            // Passes nulls because cbOption_Click ignores its arguments; it only enables Apply.
            cbOption_Click(null, null);
            MessageBox.Show(this, "For this setting to have full effect you will need to restart FacebookDiscovery.", "FacebookDiscovery",
                        MessageBoxButtons.OK, MessageBoxIcon.Information); 
        }

        private void button3_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            // Opens at the current save folder, and the text changes only when the dialog returns
            // OK.
            fbd.SelectedPath = AutomaticMessageSaveDir.Text;
            fbd.Description = "Select the folder where you want conversations to be saved to.";

            if (fbd.ShowDialog(this) == DialogResult.OK)
            {
                AutomaticMessageSaveDir.Text = fbd.SelectedPath;
            }
            fbd.Dispose();
        }

        private void button4_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();

            ofd.Filter = "wav files (*.wav)|*.wav";
            ofd.Title = "Select a sound file";

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                MessageReceivedSoundPath.Text = ofd.FileName;
                // Picking a file also selects the custom message sound radio, so saving stores
                // index 2.
                sound_message_custom.Checked = true;
            }
            ofd.Dispose();


        }

        private void button5_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();

            ofd.Filter = "wav files (*.wav)|*.wav";
            ofd.Title = "Select a sound file";

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                AlertSoundPath.Text = ofd.FileName;
                // Picking a file turns alert sounds on, but the Default/Custom radio choice stays
                // as it was.
                AlertSound.Checked = true;
            }
            ofd.Dispose();

        }

        private void tlwikiLabel_Click(object sender, EventArgs e)
        {
            // Hands the address to the shell, which opens it in the default browser.
            Process.Start("http://translation-wiki.example/tlwiki/");
        }

        private void lLabel13_Click(object sender, EventArgs e)
        {
            // lLabel13 starts hidden (Visible is false), so this runs only if other code shows it;
            // this form is passed as the owner.
            WindowManager.ShowAlertSkinBrowser(this);
        }



    }
}
