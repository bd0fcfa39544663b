/*
 * A modal Windows Forms dialog that edits two things: a table of string settings, and a list of
 * accounts paired index-for-index with a list of mail filter managers. The caller constructs it,
 * then assigns SettingList and AccountList, whose setters load the controls, and
 * MailFilterManagerList, which the account buttons need. The settings table is rewritten only when
 * OK passes its mailer-path check, which then sets IsOKButtonClicked and closes. Account add,
 * edit, delete, move and check changes act at once on the assigned lists, so Cancel does not undo
 * them. Throughout, row i of the list box, accountList[i] and mailFilterManagerList[i] must
 * describe the same account.
 */
using System;
using System.IO;
using System.Drawing;
using System.Xml.XPath;
using System.Collections;
using System.Windows.Forms;

namespace com.ZensaRo.MailCheckIt {
  internal class SettingDialog : System.Windows.Forms.Form
  {
    private System.Windows.Forms.TabControl tabControl;
    private System.Windows.Forms.TabPage basicTabPage;
    private System.Windows.Forms.TabPage accountTabPage;
    private System.Windows.Forms.GroupBox timerGroupBox;
    private System.Windows.Forms.CheckBox checkAtLaunchCheckBox;
    private System.Windows.Forms.Label intervalMinuteLabel;
    private System.Windows.Forms.NumericUpDown intervalNumericUpDown;
    private System.Windows.Forms.Label intervalLabel;
    private System.Windows.Forms.OpenFileDialog openFileDialog;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.CheckedListBox accountCheckedListBox;
    private System.Windows.Forms.GroupBox mailerGroupBox;
    private System.Windows.Forms.Label mailerPathLabel;
    private System.Windows.Forms.GroupBox notifyGroupBox;
    private System.Windows.Forms.Label autoHideRangeLabel;
    private System.Windows.Forms.Label autoHideSecLabel;
    private System.Windows.Forms.NumericUpDown autoHideNumericUpDown;
    private System.Windows.Forms.CheckBox autoHideCheckBox;
    private System.Windows.Forms.CheckBox popupCheckBox;
    private System.Windows.Forms.Label intervalRangeLabel;
    private System.Windows.Forms.Button mailerPathButton;
    private System.Windows.Forms.TextBox mailerPathTextBox;
    private System.Windows.Forms.Label accountLabel;
    private System.Windows.Forms.Button accountAddButton;
    private System.Windows.Forms.Button accountDelButton;
    private System.Windows.Forms.Button accountEditButton;
    private System.Windows.Forms.ImageList imageList;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label mailerDescLabel;
    /// <summary>
    /// The caller's table, holding only string values; SetValues reads it and okButton_Click clears
    /// and refills this same object, so the caller sees the new values through its own reference.
    /// </summary>
    private System.Collections.Hashtable settingList = null;
    /// <summary>
    /// Account objects in list-box row order; the list box rows hold only display names, so the
    /// index is the only link back to an account.
    /// </summary>
    private System.Collections.ArrayList accountList = null;
    /// <summary>
    /// One filter manager per account at the same index as accountList; it must be assigned before
    /// any account button is used, since those handlers index or append to it without a null check.
    /// </summary>
    private System.Collections.ArrayList mailFilterManagerList = null;
    private System.Windows.Forms.GroupBox accountGroupBox;
    private System.Windows.Forms.Button accountUpButton;
    private System.Windows.Forms.Button accountDownButton;
    /// <summary>
    /// Set only at the end of okButton_Click, after the mailer path has passed its check.
    /// </summary>
    private bool isOKButtonClicked = false;
    private System.Windows.Forms.CheckBox deleteMailNotNotifyCheckBox;
    private System.Windows.Forms.CheckBox notifyedCheckBox;
    private System.Windows.Forms.CheckBox errorDialogCheckBox;

    /// <summary>
    /// OK ボタン が押されたかどうかを取得します。
    /// </summary>
    internal bool IsOKButtonClicked
    {
      get{ return this.isOKButtonClicked; }
    }

    /// <summary>
    /// 内部で使用する設定を取得または読み込みます。
    /// </summary>
    internal Hashtable SettingList
    {
      // Assign only after the form is built; this setter pushes the values straight into the
      // controls.
      set
      {
        this.settingList = value;
        this.SetValues();
      }
    }

    /// <summary>
    /// 内部で使用する AccountList を取得または読み込みます。
    /// </summary>
    internal ArrayList AccountList
    {
      get{ return this.accountList;}
      set
      {
        // Stores the reference, not a copy, so every later add, delete, move or IsUse change is
        // visible to the caller immediately.
        this.accountList = value;
        this.SetAccountValues();
      }
    }

    /// <summary>
    /// 内部で使用する MailFilterManagerList を取得または読み込みます。
    /// </summary>
    internal ArrayList MailFilterManagerList
    {
      get{ return this.mailFilterManagerList;}
      // Unlike the other two setters this updates no control; the list must already line up with
      // AccountList by index.
      set{ this.mailFilterManagerList = value;}
    }

    /// <summary>
    /// SettingDialog の新しいインスタンスを初期化します。
    /// </summary>
    internal SettingDialog()
    {
      // Builds every control, which the SettingList and AccountList setters write into, so they
      // must be assigned after construction.
      InitializeComponent();
    }

    /// <summary>
    /// 使用しているリソースをすべてクリーンアップします。
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        // The container owns imageList, which was created with it, so disposing the container
        // releases the up and down arrow images.
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

		#region Windows フォーム コンポーネント ジェネレータ の生成したコード 
    /// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
      this.components = new System.ComponentModel.Container();
      System.Resources.ResourceManager resources =
        new System.Resources.ResourceManager(typeof(SettingDialog));
      this.tabControl = new System.Windows.Forms.TabControl();
      this.basicTabPage = new System.Windows.Forms.TabPage();
      this.mailerGroupBox = new System.Windows.Forms.GroupBox();
      this.mailerDescLabel = new System.Windows.Forms.Label();
      this.mailerPathButton = new System.Windows.Forms.Button();
      this.mailerPathLabel = new System.Windows.Forms.Label();
      this.mailerPathTextBox = new System.Windows.Forms.TextBox();
      this.notifyGroupBox = new System.Windows.Forms.GroupBox();
      this.errorDialogCheckBox = new System.Windows.Forms.CheckBox();
      this.notifyedCheckBox = new System.Windows.Forms.CheckBox();
      this.deleteMailNotNotifyCheckBox = new System.Windows.Forms.CheckBox();
      this.autoHideRangeLabel = new System.Windows.Forms.Label();
      this.autoHideSecLabel = new System.Windows.Forms.Label();
      this.autoHideNumericUpDown = new System.Windows.Forms.NumericUpDown();
      this.autoHideCheckBox = new System.Windows.Forms.CheckBox();
      this.popupCheckBox = new System.Windows.Forms.CheckBox();
      this.timerGroupBox = new System.Windows.Forms.GroupBox();
      this.intervalMinuteLabel = new System.Windows.Forms.Label();
      this.checkAtLaunchCheckBox = new System.Windows.Forms.CheckBox();
      this.intervalRangeLabel = new System.Windows.Forms.Label();
      this.intervalNumericUpDown = new System.Windows.Forms.NumericUpDown();
      this.intervalLabel = new System.Windows.Forms.Label();
      this.accountTabPage = new System.Windows.Forms.TabPage();
      this.accountGroupBox = new System.Windows.Forms.GroupBox();
      this.accountDownButton = new System.Windows.Forms.Button();
      this.imageList = new System.Windows.Forms.ImageList(this.components);
      this.accountUpButton = new System.Windows.Forms.Button();
      this.accountLabel = new System.Windows.Forms.Label();
      this.accountDelButton = new System.Windows.Forms.Button();
      this.accountAddButton = new System.Windows.Forms.Button();
      this.accountEditButton = new System.Windows.Forms.Button();
      this.accountCheckedListBox = new System.Windows.Forms.CheckedListBox();
      this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
      this.okButton = new System.Windows.Forms.Button();
      this.cancelButton = new System.Windows.Forms.Button();
      this.tabControl.SuspendLayout();
      this.basicTabPage.SuspendLayout();
      this.mailerGroupBox.SuspendLayout();
      this.notifyGroupBox.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.autoHideNumericUpDown)).BeginInit();
      this.timerGroupBox.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.intervalNumericUpDown)).BeginInit();
      this.accountTabPage.SuspendLayout();
      this.accountGroupBox.SuspendLayout();
      this.SuspendLayout();
      // 
      // tabControl
      // 
      this.tabControl.Controls.Add(this.basicTabPage);
      this.tabControl.Controls.Add(this.accountTabPage);
      this.tabControl.Location = new System.Drawing.Point(8, 8);
      this.tabControl.Name = "tabControl";
      this.tabControl.SelectedIndex = 0;
      this.tabControl.Size = new System.Drawing.Size(384, 352);
      this.tabControl.TabIndex = 0;
      // 
      // basicTabPage
      // 
      this.basicTabPage.Controls.Add(this.mailerGroupBox);
      this.basicTabPage.Controls.Add(this.notifyGroupBox);
      this.basicTabPage.Controls.Add(this.timerGroupBox);
      this.basicTabPage.Location = new System.Drawing.Point(4, 21);
      this.basicTabPage.Name = "basicTabPage";
      this.basicTabPage.Size = new System.Drawing.Size(376, 327);
      this.basicTabPage.TabIndex = 0;
      this.basicTabPage.Text = "基本設定";
      // 
      // mailerGroupBox
      // 
      this.mailerGroupBox.Controls.Add(this.mailerDescLabel);
      this.mailerGroupBox.Controls.Add(this.mailerPathButton);
      this.mailerGroupBox.Controls.Add(this.mailerPathLabel);
      this.mailerGroupBox.Controls.Add(this.mailerPathTextBox);
      this.mailerGroupBox.Location = new System.Drawing.Point(8, 240);
      this.mailerGroupBox.Name = "mailerGroupBox";
      this.mailerGroupBox.Size = new System.Drawing.Size(360, 80);
      this.mailerGroupBox.TabIndex = 3;
      this.mailerGroupBox.TabStop = false;
      this.mailerGroupBox.Text = "メーラー";
      // 
      // mailerDescLabel
      // 
      this.mailerDescLabel.Location = new System.Drawing.Point(16, 16);
      this.mailerDescLabel.Name = "mailerDescLabel";
      this.mailerDescLabel.Size = new System.Drawing.Size(328, 16);
      this.mailerDescLabel.TabIndex = 3;
      this.mailerDescLabel.Text = "起動するメーラーのパスを指定します";
      // 
      // mailerPathButton
      // 
      this.mailerPathButton.Location = new System.Drawing.Point(328, 44);
      this.mailerPathButton.Name = "mailerPathButton";
      this.mailerPathButton.Size = new System.Drawing.Size(24, 24);
      this.mailerPathButton.TabIndex = 2;
      this.mailerPathButton.Text = "...";
      this.mailerPathButton.Click += new System.EventHandler(this.mailerPathButton_Click);
      // 
      // mailerPathLabel
      // 
      this.mailerPathLabel.Location = new System.Drawing.Point(8, 48);
      this.mailerPathLabel.Name = "mailerPathLabel";
      this.mailerPathLabel.Size = new System.Drawing.Size(32, 16);
      this.mailerPathLabel.TabIndex = 1;
      this.mailerPathLabel.Text = "パス";
      // 
      // mailerPathTextBox
      // 
      this.mailerPathTextBox.Location = new System.Drawing.Point(48, 46);
      this.mailerPathTextBox.Name = "mailerPathTextBox";
      this.mailerPathTextBox.Size = new System.Drawing.Size(272, 19);
      this.mailerPathTextBox.TabIndex = 0;
      this.mailerPathTextBox.Text = "";
      // 
      // notifyGroupBox
      // 
      this.notifyGroupBox.Controls.Add(this.errorDialogCheckBox);
      this.notifyGroupBox.Controls.Add(this.notifyedCheckBox);
      this.notifyGroupBox.Controls.Add(this.deleteMailNotNotifyCheckBox);
      this.notifyGroupBox.Controls.Add(this.autoHideRangeLabel);
      this.notifyGroupBox.Controls.Add(this.autoHideSecLabel);
      this.notifyGroupBox.Controls.Add(this.autoHideNumericUpDown);
      this.notifyGroupBox.Controls.Add(this.autoHideCheckBox);
      this.notifyGroupBox.Controls.Add(this.popupCheckBox);
      this.notifyGroupBox.Location = new System.Drawing.Point(8, 96);
      this.notifyGroupBox.Name = "notifyGroupBox";
      this.notifyGroupBox.Size = new System.Drawing.Size(360, 136);
      this.notifyGroupBox.TabIndex = 2;
      this.notifyGroupBox.TabStop = false;
      this.notifyGroupBox.Text = "着信報告";
      // 
      // errorDialogCheckBox
      // 
      this.errorDialogCheckBox.Location = new System.Drawing.Point(16, 112);
      this.errorDialogCheckBox.Name = "errorDialogCheckBox";
      this.errorDialogCheckBox.Size = new System.Drawing.Size(328, 16);
      this.errorDialogCheckBox.TabIndex = 9;
      this.errorDialogCheckBox.Text = "通信エラー時にエラーダイアログを表示する";
      // 
      // notifyedCheckBox
      // 
      this.notifyedCheckBox.Location = new System.Drawing.Point(16, 64);
      this.notifyedCheckBox.Name = "notifyedCheckBox";
      this.notifyedCheckBox.Size = new System.Drawing.Size(328, 16);
      this.notifyedCheckBox.TabIndex = 7;
      this.notifyedCheckBox.Text = "着信報告済みメールは着信報告しない";
      // 
      // deleteMailNotNotifyCheckBox
      // 
      this.deleteMailNotNotifyCheckBox.Location = new System.Drawing.Point(16, 88);
      this.deleteMailNotNotifyCheckBox.Name = "deleteMailNotNotifyCheckBox";
      this.deleteMailNotNotifyCheckBox.Size = new System.Drawing.Size(328, 16);
      this.deleteMailNotNotifyCheckBox.TabIndex = 8;
      this.deleteMailNotNotifyCheckBox.Text = "削除メールのみの時にはアイコンを変更しない";
      // 
      // autoHideRangeLabel
      // 
      this.autoHideRangeLabel.Enabled = false;
      this.autoHideRangeLabel.Location = new System.Drawing.Point(248, 40);
      this.autoHideRangeLabel.Name = "autoHideRangeLabel";
      this.autoHideRangeLabel.Size = new System.Drawing.Size(64, 16);
      this.autoHideRangeLabel.TabIndex = 6;
      this.autoHideRangeLabel.Text = "(1～300)";
      // 
      // autoHideSecLabel
      // 
      this.autoHideSecLabel.Enabled = false;
      this.autoHideSecLabel.Location = new System.Drawing.Point(208, 40);
      this.autoHideSecLabel.Name = "autoHideSecLabel";
      this.autoHideSecLabel.Size = new System.Drawing.Size(32, 16);
      this.autoHideSecLabel.TabIndex = 5;
      this.autoHideSecLabel.Text = "秒";
      // 
      // autoHideNumericUpDown
      // 
      this.autoHideNumericUpDown.Enabled = false;
      this.autoHideNumericUpDown.Location = new System.Drawing.Point(160, 38);
      this.autoHideNumericUpDown.Maximum = new System.Decimal(new int[] {
                                                                          300,
                                                                          0,
                                                                          0,
                                                                          0});
      this.autoHideNumericUpDown.Minimum = new System.Decimal(new int[] {
                                                                          1,
                                                                          0,
                                                                          0,
                                                                          0});
      this.autoHideNumericUpDown.Name = "autoHideNumericUpDown";
      this.autoHideNumericUpDown.Size = new System.Drawing.Size(48, 19);
      this.autoHideNumericUpDown.TabIndex = 4;
      this.autoHideNumericUpDown.Value = new System.Decimal(new int[] {
                                                                        10,
                                                                        0,
                                                                        0,
                                                                        0});
      // 
      // autoHideCheckBox
      // 
      this.autoHideCheckBox.Enabled = false;
      this.autoHideCheckBox.Location = new System.Drawing.Point(32, 40);
      this.autoHideCheckBox.Name = "autoHideCheckBox";
      this.autoHideCheckBox.Size = new System.Drawing.Size(128, 16);
      this.autoHideCheckBox.TabIndex = 3;
      this.autoHideCheckBox.Text = "自動的に消去";
      this.autoHideCheckBox.CheckedChanged += new System.EventHandler(this.autoHideCheckBox_CheckedChanged);
      // 
      // popupCheckBox
      // 
      this.popupCheckBox.Location = new System.Drawing.Point(16, 16);
      this.popupCheckBox.Name = "popupCheckBox";
      this.popupCheckBox.Size = new System.Drawing.Size(328, 16);
      this.popupCheckBox.TabIndex = 2;
      this.popupCheckBox.Text = "着信時にポップアップ表示";
      this.popupCheckBox.CheckedChanged += new System.EventHandler(this.popupCheckBox_CheckedChanged);
      // 
      // timerGroupBox
      // 
      this.timerGroupBox.Controls.Add(this.intervalMinuteLabel);
      this.timerGroupBox.Controls.Add(this.checkAtLaunchCheckBox);
      this.timerGroupBox.Controls.Add(this.intervalRangeLabel);
      this.timerGroupBox.Controls.Add(this.intervalNumericUpDown);
      this.timerGroupBox.Controls.Add(this.intervalLabel);
      this.timerGroupBox.Location = new System.Drawing.Point(8, 16);
      this.timerGroupBox.Name = "timerGroupBox";
      this.timerGroupBox.Size = new System.Drawing.Size(360, 72);
      this.timerGroupBox.TabIndex = 1;
      this.timerGroupBox.TabStop = false;
      this.timerGroupBox.Text = "監視タイマー";
      // 
      // intervalMinuteLabel
      // 
      this.intervalMinuteLabel.Location = new System.Drawing.Point(160, 16);
      this.intervalMinuteLabel.Name = "intervalMinuteLabel";
      this.intervalMinuteLabel.Size = new System.Drawing.Size(24, 16);
      this.intervalMinuteLabel.TabIndex = 3;
      this.intervalMinuteLabel.Text = "分";
      // 
      // checkAtLaunchCheckBox
      // 
      this.checkAtLaunchCheckBox.Location = new System.Drawing.Point(16, 48);
      this.checkAtLaunchCheckBox.Name = "checkAtLaunchCheckBox";
      this.checkAtLaunchCheckBox.Size = new System.Drawing.Size(328, 16);
      this.checkAtLaunchCheckBox.TabIndex = 5;
      this.checkAtLaunchCheckBox.Text = "起動時にチェックする";
      // 
      // intervalRangeLabel
      // 
      this.intervalRangeLabel.Location = new System.Drawing.Point(184, 16);
      this.intervalRangeLabel.Name = "intervalRangeLabel";
      this.intervalRangeLabel.Size = new System.Drawing.Size(56, 16);
      this.intervalRangeLabel.TabIndex = 4;
      this.intervalRangeLabel.Text = "(1～1440)";
      // 
      // intervalNumericUpDown
      // 
      this.intervalNumericUpDown.Location = new System.Drawing.Point(104, 12);
      this.intervalNumericUpDown.Maximum = new System.Decimal(new int[] {
                                                                          1440,
                                                                          0,
                                                                          0,
                                                                          0});
      this.intervalNumericUpDown.Minimum = new System.Decimal(new int[] {
                                                                          1,
                                                                          0,
                                                                          0,
                                                                          0});
      this.intervalNumericUpDown.Name = "intervalNumericUpDown";
      this.intervalNumericUpDown.Size = new System.Drawing.Size(56, 19);
      this.intervalNumericUpDown.TabIndex = 2;
      this.intervalNumericUpDown.Value = new System.Decimal(new int[] {
                                                                        10,
                                                                        0,
                                                                        0,
                                                                        0});
      // 
      // intervalLabel
      // 
      this.intervalLabel.Location = new System.Drawing.Point(16, 16);
      this.intervalLabel.Name = "intervalLabel";
      this.intervalLabel.Size = new System.Drawing.Size(96, 16);
      this.intervalLabel.TabIndex = 1;
      this.intervalLabel.Text = "チェック間隔";
      // 
      // accountTabPage
      // 
      this.accountTabPage.Controls.Add(this.accountGroupBox);
      this.accountTabPage.Location = new System.Drawing.Point(4, 21);
      this.accountTabPage.Name = "accountTabPage";
      this.accountTabPage.Size = new System.Drawing.Size(376, 327);
      this.accountTabPage.TabIndex = 2;
      this.accountTabPage.Text = "アカウント設定";
      // 
      // accountGroupBox
      // 
      this.accountGroupBox.Controls.Add(this.accountDownButton);
      this.accountGroupBox.Controls.Add(this.accountUpButton);
      this.accountGroupBox.Controls.Add(this.accountLabel);
      this.accountGroupBox.Controls.Add(this.accountDelButton);
      this.accountGroupBox.Controls.Add(this.accountAddButton);
      this.accountGroupBox.Controls.Add(this.accountEditButton);
      this.accountGroupBox.Controls.Add(this.accountCheckedListBox);
      this.accountGroupBox.Location = new System.Drawing.Point(8, 16);
      this.accountGroupBox.Name = "accountGroupBox";
      this.accountGroupBox.Size = new System.Drawing.Size(360, 280);
      this.accountGroupBox.TabIndex = 7;
      this.accountGroupBox.TabStop = false;
      this.accountGroupBox.Text = "アカウント";
      // 
      // accountDownButton
      // 
      this.accountDownButton.Enabled = false;
      this.accountDownButton.ImageIndex = 1;
      this.accountDownButton.ImageList = this.imageList;
      this.accountDownButton.Location = new System.Drawing.Point(328, 56);
      this.accountDownButton.Name = "accountDownButton";
      this.accountDownButton.Size = new System.Drawing.Size(24, 24);
      this.accountDownButton.TabIndex = 3;
      this.accountDownButton.Click += new System.EventHandler(this.accountDownButton_Click);
      // 
      // imageList
      // 
      this.imageList.ImageSize = new System.Drawing.Size(16, 16);
      this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
      this.imageList.TransparentColor = System.Drawing.Color.Teal;
      // 
      // accountUpButton
      // 
      this.accountUpButton.Enabled = false;
      this.accountUpButton.ImageIndex = 0;
      this.accountUpButton.ImageList = this.imageList;
      this.accountUpButton.Location = new System.Drawing.Point(328, 32);
      this.accountUpButton.Name = "accountUpButton";
      this.accountUpButton.Size = new System.Drawing.Size(24, 24);
      this.accountUpButton.TabIndex = 2;
      this.accountUpButton.Click += new System.EventHandler(this.accountUpButton_Click);
      // 
      // accountLabel
      // 
      this.accountLabel.Location = new System.Drawing.Point(16, 16);
      this.accountLabel.Name = "accountLabel";
      this.accountLabel.Size = new System.Drawing.Size(328, 16);
      this.accountLabel.TabIndex = 5;
      this.accountLabel.Text = "登録されているアカウント (着信監視する場合はチェック)";
      // 
      // accountDelButton
      // 
      this.accountDelButton.Enabled = false;
      this.accountDelButton.Location = new System.Drawing.Point(248, 240);
      this.accountDelButton.Name = "accountDelButton";
      this.accountDelButton.Size = new System.Drawing.Size(88, 24);
      this.accountDelButton.TabIndex = 6;
      this.accountDelButton.Text = "削除(&D)";
      this.accountDelButton.Click += new System.EventHandler(this.accountDelButton_Click);
      // 
      // accountAddButton
      // 
      this.accountAddButton.Location = new System.Drawing.Point(24, 240);
      this.accountAddButton.Name = "accountAddButton";
      this.accountAddButton.Size = new System.Drawing.Size(88, 24);
      this.accountAddButton.TabIndex = 4;
      this.accountAddButton.Text = "追加(&A)";
      this.accountAddButton.Click += new System.EventHandler(this.accountAddButton_Click);
      // 
      // accountEditButton
      // 
      this.accountEditButton.Enabled = false;
      this.accountEditButton.Location = new System.Drawing.Point(136, 240);
      this.accountEditButton.Name = "accountEditButton";
      this.accountEditButton.Size = new System.Drawing.Size(88, 24);
      this.accountEditButton.TabIndex = 5;
      this.accountEditButton.Text = "編集(&E)";
      this.accountEditButton.Click += new System.EventHandler(this.accountEditButton_Click);
      // 
      // accountCheckedListBox
      // 
      this.accountCheckedListBox.Location = new System.Drawing.Point(16, 32);
      this.accountCheckedListBox.Name = "accountCheckedListBox";
      this.accountCheckedListBox.ScrollAlwaysVisible = true;
      this.accountCheckedListBox.Size = new System.Drawing.Size(304, 200);
      this.accountCheckedListBox.TabIndex = 1;
      this.accountCheckedListBox.SelectedIndexChanged += new System.EventHandler(this.accountCheckedListBox_SelectedIndexChanged);
      this.accountCheckedListBox.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.accountCheckedListBox_ItemCheck);
      // 
      // okButton
      // 
      this.okButton.Location = new System.Drawing.Point(192, 368);
      this.okButton.Name = "okButton";
      this.okButton.Size = new System.Drawing.Size(88, 24);
      this.okButton.TabIndex = 1;
      this.okButton.Text = "確認(&O)";
      this.okButton.Click += new System.EventHandler(this.okButton_Click);
      // 
      // cancelButton
      // 
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.Location = new System.Drawing.Point(296, 368);
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.Size = new System.Drawing.Size(88, 24);
      this.cancelButton.TabIndex = 2;
      this.cancelButton.Text = "キャンセル(&C)";
      this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
      // 
      // SettingDialog
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
      this.CancelButton = this.cancelButton;
      this.ClientSize = new System.Drawing.Size(402, 399);
      this.Controls.Add(this.cancelButton);
      this.Controls.Add(this.okButton);
      this.Controls.Add(this.tabControl);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SettingDialog";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "設定";
      this.tabControl.ResumeLayout(false);
      this.basicTabPage.ResumeLayout(false);
      this.mailerGroupBox.ResumeLayout(false);
      this.notifyGroupBox.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.autoHideNumericUpDown)).EndInit();
      this.timerGroupBox.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.intervalNumericUpDown)).EndInit();
      this.accountTabPage.ResumeLayout(false);
      this.accountGroupBox.ResumeLayout(false);
      this.ResumeLayout(false);
    }
		#endregion

    /// <summary>
    /// Copies settingList into the controls; boolean settings count as true only when the text
    /// equals bool.TrueString exactly, so "True" checks a box while "true" or "1" leaves it
    /// unchecked. okButton_Click writes bool.ToString(), which round-trips.
    /// </summary>
    private void SetValues(){
      // The stored text must parse as an integer within 1 to 1440, or setting Value throws.
      this.intervalNumericUpDown.Value = 
        int.Parse(this.settingList["TimerIntervalMin"].ToString());
      this.checkAtLaunchCheckBox.Checked = 
        this.settingList["CheckAtLaunch"].ToString().Equals(bool.TrueString);
      // Popup is set before auto-hide so the auto-hide handler sees the final popup state; if the
      // value stays false no CheckedChanged fires and the auto-hide controls keep their
      // designer-disabled state.
      this.popupCheckBox.Checked =
        this.settingList["PopupAtReceive"].ToString().Equals(bool.TrueString);
      // Setting Checked here raises CheckedChanged, whose handler enables the seconds controls only
      // while popupCheckBox, set above, is checked too.
      this.autoHideCheckBox.Checked =
        this.settingList["AutoHidePopup"].ToString().Equals(bool.TrueString);
      // The value must fall within 1 to 300, the range of the up-down control, or setting Value
      // throws.
      this.autoHideNumericUpDown.Value =
        int.Parse(this.settingList["AutoHidePopupSec"].ToString());
      // This key, DeleteMailNotNotify and ErrorDialog may be absent from the table, and then the
      // check box keeps its designer default; the keys read above must be present or ToString
      // throws.
      if(this.settingList["NotifyedMailNotNotify"] != null){
        this.notifyedCheckBox.Checked =
          this.settingList["NotifyedMailNotNotify"].ToString().Equals(bool.TrueString);
      }
      if(this.settingList["DeleteMailNotNotify"] != null){
        this.deleteMailNotNotifyCheckBox.Checked =
          this.settingList["DeleteMailNotNotify"].ToString().Equals(bool.TrueString);
      }
      if(this.settingList["ErrorDialog"] != null){
        this.errorDialogCheckBox.Checked =
          this.settingList["ErrorDialog"].ToString().Equals(bool.TrueString);
      }
      // MailerPath is also required; a missing key makes ToString throw here.
      this.mailerPathTextBox.Text =
        this.settingList["MailerPath"].ToString();
    }

    /// <summary>
    /// Rebuilds the rows from accountList in order, so row i shows account i with its IsUse as the
    /// check state.
    /// </summary>
    private void SetAccountValues(){
      // Clearing first lets AccountList be reassigned without duplicating rows.
      this.accountCheckedListBox.Items.Clear();
      for(int i = 0; i < this.accountList.Count; i++){
        Account wAccount = (Account)this.accountList[i];
        this.accountCheckedListBox.Items.Add(
          wAccount.DisplayName, wAccount.IsUse);
      }
    }

    private void okButton_Click(object sender, System.EventArgs e)
    {
      // An empty path is accepted and saved as is; only a non-empty path has to name an existing
      // file.
      if(this.mailerPathTextBox.Text.Length > 0){
        // FileInfo.Exists is false for a directory, so a folder path is rejected the same as a
        // missing file.
        FileInfo file = new FileInfo(this.mailerPathTextBox.Text);
        if(!file.Exists){
          MessageBox.Show(this, "メーラーのパスが不正です。",
            "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
          // Switches to the first tab so the text box being focused is visible.
          this.tabControl.SelectedIndex = 0;
          this.mailerPathTextBox.Focus();
          return;
        }
      }
      // The table is cleared and refilled with every key, so the caller always gets the three
      // optional keys back even when they were absent on input.
      this.settingList.Clear();
      // Hashtable.Add throws on a duplicate key, which is why the table was cleared first; a
      // decimal Value of 15 is stored as "15" and parses back with int.Parse in SetValues.
      this.settingList.Add("TimerIntervalMin",
        this.intervalNumericUpDown.Value.ToString());
      this.settingList.Add("CheckAtLaunch",
        this.checkAtLaunchCheckBox.Checked.ToString());
      this.settingList.Add("PopupAtReceive",
        this.popupCheckBox.Checked.ToString());
      this.settingList.Add("AutoHidePopup",
        this.autoHideCheckBox.Checked.ToString());
      this.settingList.Add("AutoHidePopupSec",
        this.autoHideNumericUpDown.Value.ToString());
      this.settingList.Add("NotifyedMailNotNotify",
        this.notifyedCheckBox.Checked.ToString());
      this.settingList.Add("DeleteMailNotNotify",
        this.deleteMailNotNotifyCheckBox.Checked.ToString());
      this.settingList.Add("ErrorDialog",
        this.errorDialogCheckBox.Checked.ToString());
      this.settingList.Add("MailerPath",
        this.mailerPathTextBox.Text);
      // The caller reads IsOKButtonClicked rather than DialogResult, because okButton sets no
      // DialogResult.
      this.isOKButtonClicked = true;
      // Close is called without a DialogResult; the flag set just above is the only signal of
      // acceptance.
      this.Close();
    }

    private void popupCheckBox_CheckedChanged(object sender, System.EventArgs e)
    {
      // Auto-hide makes sense only with pop-ups on, and its seconds box is enabled only when both
      // boxes are checked.
      if(this.popupCheckBox.Checked){
        this.autoHideCheckBox.Enabled = true;
        if(this.autoHideCheckBox.Checked){
          this.autoHideNumericUpDown.Enabled = true;
          this.autoHideRangeLabel.Enabled = true;
          this.autoHideSecLabel.Enabled = true;
        }else{
          this.autoHideNumericUpDown.Enabled = false;
          this.autoHideRangeLabel.Enabled = false;
          this.autoHideSecLabel.Enabled = false;
        }
      }else{
        this.autoHideCheckBox.Enabled = false;
        this.autoHideNumericUpDown.Enabled = false;
        this.autoHideRangeLabel.Enabled = false;
        this.autoHideSecLabel.Enabled = false;
      }
    }

    /// <summary>
    /// Opens a file picker and writes the chosen path into the text box; nothing is checked until
    /// OK.
    /// </summary>
    private void mailerPathButton_Click(object sender, System.EventArgs e)
    {
      if(this.mailerPathTextBox.Text.Length > 0){
        // Seeds the picker with the current path so it opens at the existing choice.
        this.openFileDialog.FileName = this.mailerPathTextBox.Text;
      }
      // The first entry is the default filter, so executables are listed first.
      this.openFileDialog.Filter =
        "実行ファイル (*.exe)|*.exe|すべてのファイル (*.*)|*.*";
      // Only an OK result replaces the text; cancelling the picker leaves the path unchanged.
      if(this.openFileDialog.ShowDialog(this) == DialogResult.OK){
        this.mailerPathTextBox.Text =
          this.openFileDialog.FileName;
      }
    }

    /// <summary>
    /// The sub-dialog edits a fresh Account and MailFilterManager; nothing reaches the lists unless
    /// its OK was pressed.
    /// </summary>
    private void accountAddButton_Click(object sender, System.EventArgs e)
    {
      AccountSettingDialog dlg = new AccountSettingDialog();
      dlg.Account = new Account();
      dlg.MailFilterManager = new MailFilterManager();
      dlg.ShowDialog(this);
      if(dlg.IsOKButtonClicked){
        // accountList grows before the row is added, so if the checked add raises ItemCheck the
        // handler finds the new account at that index.
        this.accountList.Add(dlg.Account);
        // A new account is added checked, and the filter manager is appended at the same index to
        // keep the lists aligned.
        this.accountCheckedListBox.Items.Add(dlg.Account.DisplayName, true);
        this.mailFilterManagerList.Add(dlg.MailFilterManager);
      }
      // Results are read before Dispose.
      dlg.Dispose();
      dlg = null;
    }

    /// <summary>
    /// Edit is enabled only while a row is selected, so SelectedIndex is valid here; the sub-dialog
    /// receives the same Account and MailFilterManager objects held in the lists.
    /// </summary>
    private void accountEditButton_Click(object sender, System.EventArgs e)
    {
      AccountSettingDialog dlg = new AccountSettingDialog();
      dlg.Account =
        (Account)this.accountList[this.accountCheckedListBox.SelectedIndex];
      dlg.MailFilterManager =
        (MailFilterManager)mailFilterManagerList[this.accountCheckedListBox.SelectedIndex];
      // Marks the sub-dialog as editing an existing account instead of creating one.
      dlg.IsEdit = true;
      dlg.ShowDialog(this);
      // The Account object is shared with accountList, so only the row has to be refreshed
      // here: its name, and its check, which Mono's list box drops when a row is replaced.
      if(dlg.IsOKButtonClicked){
        int selectedIndex = this.accountCheckedListBox.SelectedIndex;
        this.accountCheckedListBox.Items[selectedIndex] = dlg.Account.DisplayName;
        this.accountCheckedListBox.SetItemChecked(selectedIndex, dlg.Account.IsUse);
      }
      dlg.Dispose();
      dlg = null;
    }

    private void accountDelButton_Click(object sender, System.EventArgs e)
    {
      if(MessageBox.Show(this, "選択したアカウントを削除しますか？", "確認",
        MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes){
        // Delete is enabled only while a row is selected, so this index is valid.
        int wSelectedIndex = this.accountCheckedListBox.SelectedIndex;
        // All three collections are trimmed at the same index to keep them aligned. For example,
        // with three rows and row 2 deleted, two rows remain and row 1 becomes selected; with row
        // 0 deleted, the former row 1 is selected at index 0.
        this.accountList.RemoveAt(wSelectedIndex);
        this.mailFilterManagerList.RemoveAt(wSelectedIndex);
        this.accountCheckedListBox.Items.RemoveAt(wSelectedIndex);
        // After removal the same index now points at the next row; when the last row was removed,
        // the selection falls back to the new last row, and when the list is empty, nothing is
        // selected.
        if(this.accountCheckedListBox.Items.Count > wSelectedIndex){
          this.accountCheckedListBox.SelectedIndex = wSelectedIndex;
        }else if(this.accountCheckedListBox.Items.Count > 0){
          this.accountCheckedListBox.SelectedIndex = 
            this.accountCheckedListBox.Items.Count - 1;
        }
      }
    }

    /// <summary>
    /// The comparison is exact and case-sensitive on DisplayName.
    /// </summary>
    internal bool IsDuplicationAccount(string name){
      // Returns on the first match; an empty account list yields false.
      for(int i = 0; i < accountList.Count; i++){
        Account account = (Account)accountList[i];
        if(account.DisplayName.Equals(name)){
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Keeps the Edit, Delete, Up and Down buttons consistent with the current selection. For
    /// example, with three rows, selecting row 0 enables only Down, selecting row 2 enables only
    /// Up, and a single row disables both.
    /// </summary>
    private void accountCheckedListBox_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      if(this.accountCheckedListBox.SelectedItems.Count > 0){
        this.accountEditButton.Enabled = true;
        this.accountDelButton.Enabled = true;
        int wSelectedIndex =
          this.accountCheckedListBox.SelectedIndices[0];
        // Up is allowed from row 1 onward and Down up to the second-to-last row, which keeps the
        // index-1 and index+1 reads in the move handlers in range.
        if(wSelectedIndex > 0){
          this.accountUpButton.Enabled = true;
        }else{
          this.accountUpButton.Enabled = false;
        }
        if(wSelectedIndex !=
          this.accountCheckedListBox.Items.Count - 1){
          this.accountDownButton.Enabled = true;
        }else{
          this.accountDownButton.Enabled = false;
        }
      }else{
        this.accountEditButton.Enabled = false;
        this.accountDelButton.Enabled = false;
      }
    }

    private void autoHideCheckBox_CheckedChanged(object sender, System.EventArgs e)
    {
      // Applies the same rule as the popup handler, so the seconds box is enabled only when both
      // boxes are checked, whichever box changed.
      if(this.autoHideCheckBox.Checked && this.popupCheckBox.Checked){
        this.autoHideNumericUpDown.Enabled = true;
        this.autoHideRangeLabel.Enabled = true;
        this.autoHideSecLabel.Enabled = true;
      }else{
        this.autoHideNumericUpDown.Enabled = false;
        this.autoHideRangeLabel.Enabled = false;
        this.autoHideSecLabel.Enabled = false;
      }
    }

    private void accountCheckedListBox_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
    {
      // Rows of the list box match accountList by index, so every add, delete or move must change
      // both in step or this writes IsUse onto the wrong account.
      Account wAccount = (Account)accountList[e.Index];
      // NewValue is used because the list box has not yet applied the change when ItemCheck runs;
      // an Indeterminate state maps to false.
      wAccount.IsUse = e.NewValue == CheckState.Checked ? true : false;
    }

    /// <summary>
    /// ArrayList.Reverse(start, 2) swaps exactly two neighbours; with row 2 selected it swaps
    /// entries 1 and 2 of both lists, and the rows are then rewritten to match. Up is enabled only
    /// from row 1 onward, so wIndex - 1 is never negative.
    /// </summary>
    private void accountUpButton_Click(object sender, System.EventArgs e)
    {
      // 親列を現在の位置に下して取得
      int wIndex =
        this.accountCheckedListBox.SelectedIndices[0];
      // Rows hold display-name strings, so ToString returns the name shown.
      string wString =
        this.accountCheckedListBox.Items[wIndex].ToString();
      string wAboveString =
        this.accountCheckedListBox.Items[wIndex - 1].ToString();
      // Both check states are captured before any row is replaced, because replacing a row can
      // reset its check.
      bool wChecked =
        this.accountCheckedListBox.GetItemChecked(wIndex);
      bool wAboveChecked =
        this.accountCheckedListBox.GetItemChecked(wIndex - 1);

      // ArrayListおよび破棄防止用のArrayListのAccountの入れ換え
      accountList.Reverse(wIndex - 1, 2);
      // mailFilterManagerList is indexed the same way as accountList and the list rows, so it must
      // be swapped along with them.
      mailFilterManagerList.Reverse(wIndex - 1, 2);

      // 場合位置入れ換え
      this.accountCheckedListBox.Items[wIndex] = wAboveString;
      // SetItemChecked raises ItemCheck, which writes IsUse into accountList by index; the lists
      // were already reversed above, so each flag lands on the account that now sits at that row
      // and keeps its own value.
      this.accountCheckedListBox.SetItemChecked(wIndex, wAboveChecked);
      // The second row is rewritten only after the first one's check is restored, so each
      // SetItemChecked targets the row that now holds its name.
      this.accountCheckedListBox.Items[wIndex - 1] = wString;
      this.accountCheckedListBox.SetItemChecked(wIndex - 1, wChecked);
      // Setting SelectedIndex raises SelectedIndexChanged, which recomputes Up and Down for the
      // moved row's new position.
      this.accountCheckedListBox.SelectedIndex = wIndex - 1;
    }

    /// <summary>
    /// Mirrors accountUpButton_Click one row lower; Down is enabled only below the last row, so
    /// index + 1 stays in range.
    /// </summary>
    private void accountDownButton_Click(object sender, System.EventArgs e)
    {
      // 親列を現在の位置からの取得
      int index =
        this.accountCheckedListBox.SelectedIndices[0];
      // Names and check states of both rows are read before the lists and rows are swapped.
      string wString =
        this.accountCheckedListBox.Items[index].ToString();
      string wUnderString =
        this.accountCheckedListBox.Items[index + 1].ToString();
      bool wChecked =
        this.accountCheckedListBox.GetItemChecked(index);
      bool wUnderChecked =
        this.accountCheckedListBox.GetItemChecked(index + 1);

      // ArrayListおよび破棄防止用のArrayListのAccountの入れ換え
      accountList.Reverse(index, 2);
      // mailFilterManagerList is indexed the same way as accountList and the list rows, so it must
      // be swapped along with them.
      mailFilterManagerList.Reverse(index, 2);

      // 場合位置入れ換え
      this.accountCheckedListBox.Items[index] = wUnderString;
      // SetItemChecked raises ItemCheck, which writes IsUse into accountList by index; the lists
      // were already reversed above, so each flag follows its account to the new row.
      this.accountCheckedListBox.SetItemChecked(index, wUnderChecked);
      // The lower row is written second, after the upper row's check is restored.
      this.accountCheckedListBox.Items[index + 1] = wString;
      this.accountCheckedListBox.SetItemChecked(index + 1, wChecked);
      // Moving the selection refreshes the button states through SelectedIndexChanged; for
      // example, moving into the last row disables Down.
      this.accountCheckedListBox.SelectedIndex = index + 1;
    }

    /// <summary>
    /// Closes without setting the flag, so settingList keeps its input values; any account changes
    /// already made remain in the lists.
    /// </summary>
    private void cancelButton_Click(object sender, System.EventArgs e)
    {
      this.Close();
    }
  }
}
