namespace com.ZensaRo.MailCheckIt
{
	internal partial class AccountSettingDialog
	{
		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.basicTabPage = new System.Windows.Forms.TabPage();
			this.nameLabel = new System.Windows.Forms.Label();
			this.nameTextBox = new System.Windows.Forms.TextBox();
			this.popGroupBox = new System.Windows.Forms.GroupBox();
			this.popLabel = new System.Windows.Forms.Label();
			this.popTextBox = new System.Windows.Forms.TextBox();
			this.portLabel = new System.Windows.Forms.Label();
			this.portTextBox = new System.Windows.Forms.TextBox();
			this.apopCheckBox = new System.Windows.Forms.CheckBox();
			this.userGroupBox = new System.Windows.Forms.GroupBox();
			this.userLabel = new System.Windows.Forms.Label();
			this.userTextBox = new System.Windows.Forms.TextBox();
			this.passLabel = new System.Windows.Forms.Label();
			this.passTextBox = new System.Windows.Forms.TextBox();
			this.optionTabPage = new System.Windows.Forms.TabPage();
			this.filterGroupBox = new System.Windows.Forms.GroupBox();
			this.filterDescLabel = new System.Windows.Forms.Label();
			this.filterButton = new System.Windows.Forms.Button();
			this.deleteLogCheckBox = new System.Windows.Forms.CheckBox();
			this.deleteLogHeaderOnlyCheckBox = new System.Windows.Forms.CheckBox();
			this.soundGroupBox = new System.Windows.Forms.GroupBox();
			this.soundCheckBox = new System.Windows.Forms.CheckBox();
			this.soundPathLabel = new System.Windows.Forms.Label();
			this.soundPathTextBox = new System.Windows.Forms.TextBox();
			this.soundPathButton = new System.Windows.Forms.Button();
			this.soundPlayButton = new System.Windows.Forms.Button();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.tabControl.SuspendLayout();
			this.basicTabPage.SuspendLayout();
			this.popGroupBox.SuspendLayout();
			this.userGroupBox.SuspendLayout();
			this.optionTabPage.SuspendLayout();
			this.filterGroupBox.SuspendLayout();
			this.soundGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.basicTabPage);
			this.tabControl.Controls.Add(this.optionTabPage);
			this.tabControl.Location = new System.Drawing.Point(8, 8);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(384, 288);
			this.tabControl.TabIndex = 0;
			// 
			// basicTabPage
			// 
			this.basicTabPage.Controls.Add(this.nameLabel);
			this.basicTabPage.Controls.Add(this.nameTextBox);
			this.basicTabPage.Controls.Add(this.popGroupBox);
			this.basicTabPage.Controls.Add(this.userGroupBox);
			this.basicTabPage.Location = new System.Drawing.Point(4, 21);
			this.basicTabPage.Name = "basicTabPage";
			this.basicTabPage.Size = new System.Drawing.Size(376, 263);
			this.basicTabPage.TabIndex = 0;
			this.basicTabPage.Text = "基本設定";
			// 
			// nameLabel
			// 
			this.nameLabel.Location = new System.Drawing.Point(16, 18);
			this.nameLabel.Name = "nameLabel";
			this.nameLabel.Size = new System.Drawing.Size(88, 16);
			this.nameLabel.TabIndex = 0;
			this.nameLabel.Text = "表示名(&N)";
			// 
			// nameTextBox
			// 
			this.nameTextBox.Location = new System.Drawing.Point(112, 16);
			this.nameTextBox.Name = "nameTextBox";
			this.nameTextBox.Size = new System.Drawing.Size(248, 19);
			this.nameTextBox.TabIndex = 1;
			this.nameTextBox.Text = "";
			// 
			// popGroupBox
			// 
			this.popGroupBox.Controls.Add(this.popLabel);
			this.popGroupBox.Controls.Add(this.popTextBox);
			this.popGroupBox.Controls.Add(this.portLabel);
			this.popGroupBox.Controls.Add(this.portTextBox);
			this.popGroupBox.Controls.Add(this.apopCheckBox);
			this.popGroupBox.Location = new System.Drawing.Point(8, 48);
			this.popGroupBox.Name = "popGroupBox";
			this.popGroupBox.Size = new System.Drawing.Size(360, 104);
			this.popGroupBox.TabIndex = 2;
			this.popGroupBox.TabStop = false;
			this.popGroupBox.Text = "POP3サーバ";
			// 
			// popLabel
			// 
			this.popLabel.Location = new System.Drawing.Point(16, 24);
			this.popLabel.Name = "popLabel";
			this.popLabel.Size = new System.Drawing.Size(80, 16);
			this.popLabel.TabIndex = 0;
			this.popLabel.Text = "サーバ名(&S)";
			// 
			// popTextBox
			// 
			this.popTextBox.Location = new System.Drawing.Point(104, 22);
			this.popTextBox.Name = "popTextBox";
			this.popTextBox.Size = new System.Drawing.Size(240, 19);
			this.popTextBox.TabIndex = 1;
			this.popTextBox.Text = "";
			// 
			// portLabel
			// 
			this.portLabel.Location = new System.Drawing.Point(16, 50);
			this.portLabel.Name = "portLabel";
			this.portLabel.Size = new System.Drawing.Size(80, 16);
			this.portLabel.TabIndex = 2;
			this.portLabel.Text = "ポート(&P)";
			// 
			// portTextBox
			// 
			this.portTextBox.Location = new System.Drawing.Point(104, 48);
			this.portTextBox.Name = "portTextBox";
			this.portTextBox.Size = new System.Drawing.Size(56, 19);
			this.portTextBox.TabIndex = 3;
			this.portTextBox.Text = "110";
			// 
			// apopCheckBox
			// 
			this.apopCheckBox.Location = new System.Drawing.Point(16, 76);
			this.apopCheckBox.Name = "apopCheckBox";
			this.apopCheckBox.Size = new System.Drawing.Size(328, 16);
			this.apopCheckBox.TabIndex = 4;
			this.apopCheckBox.Text = "APOP認証を使用する(&A)";
			// 
			// userGroupBox
			// 
			this.userGroupBox.Controls.Add(this.userLabel);
			this.userGroupBox.Controls.Add(this.userTextBox);
			this.userGroupBox.Controls.Add(this.passLabel);
			this.userGroupBox.Controls.Add(this.passTextBox);
			this.userGroupBox.Location = new System.Drawing.Point(8, 160);
			this.userGroupBox.Name = "userGroupBox";
			this.userGroupBox.Size = new System.Drawing.Size(360, 80);
			this.userGroupBox.TabIndex = 3;
			this.userGroupBox.TabStop = false;
			this.userGroupBox.Text = "ユーザー";
			// 
			// userLabel
			// 
			this.userLabel.Location = new System.Drawing.Point(16, 24);
			this.userLabel.Name = "userLabel";
			this.userLabel.Size = new System.Drawing.Size(80, 16);
			this.userLabel.TabIndex = 0;
			this.userLabel.Text = "ユーザー名(&U)";
			// 
			// userTextBox
			// 
			this.userTextBox.Location = new System.Drawing.Point(104, 22);
			this.userTextBox.Name = "userTextBox";
			this.userTextBox.Size = new System.Drawing.Size(240, 19);
			this.userTextBox.TabIndex = 1;
			this.userTextBox.Text = "";
			// 
			// passLabel
			// 
			this.passLabel.Location = new System.Drawing.Point(16, 50);
			this.passLabel.Name = "passLabel";
			this.passLabel.Size = new System.Drawing.Size(80, 16);
			this.passLabel.TabIndex = 2;
			this.passLabel.Text = "パスワード(&W)";
			// 
			// passTextBox
			// 
			this.passTextBox.Location = new System.Drawing.Point(104, 48);
			this.passTextBox.Name = "passTextBox";
			this.passTextBox.PasswordChar = '*';
			this.passTextBox.Size = new System.Drawing.Size(240, 19);
			this.passTextBox.TabIndex = 3;
			this.passTextBox.Text = "";
			// 
			// optionTabPage
			// 
			this.optionTabPage.Controls.Add(this.filterGroupBox);
			this.optionTabPage.Controls.Add(this.soundGroupBox);
			this.optionTabPage.Location = new System.Drawing.Point(4, 21);
			this.optionTabPage.Name = "optionTabPage";
			this.optionTabPage.Size = new System.Drawing.Size(376, 263);
			this.optionTabPage.TabIndex = 1;
			this.optionTabPage.Text = "オプション";
			// 
			// filterGroupBox
			// 
			this.filterGroupBox.Controls.Add(this.filterDescLabel);
			this.filterGroupBox.Controls.Add(this.filterButton);
			this.filterGroupBox.Controls.Add(this.deleteLogCheckBox);
			this.filterGroupBox.Controls.Add(this.deleteLogHeaderOnlyCheckBox);
			this.filterGroupBox.Location = new System.Drawing.Point(8, 16);
			this.filterGroupBox.Name = "filterGroupBox";
			this.filterGroupBox.Size = new System.Drawing.Size(360, 112);
			this.filterGroupBox.TabIndex = 0;
			this.filterGroupBox.TabStop = false;
			this.filterGroupBox.Text = "フィルタ";
			// 
			// filterDescLabel
			// 
			this.filterDescLabel.Location = new System.Drawing.Point(16, 20);
			this.filterDescLabel.Name = "filterDescLabel";
			this.filterDescLabel.Size = new System.Drawing.Size(224, 28);
			this.filterDescLabel.TabIndex = 0;
			this.filterDescLabel.Text = "通知・非通知・削除するメールの条件を設定します";
			// 
			// filterButton
			// 
			this.filterButton.Location = new System.Drawing.Point(256, 20);
			this.filterButton.Name = "filterButton";
			this.filterButton.Size = new System.Drawing.Size(88, 24);
			this.filterButton.TabIndex = 1;
			this.filterButton.Text = "フィルタ(&F)...";
			this.filterButton.Click += new System.EventHandler(this.filterButton_Click);
			// 
			// deleteLogCheckBox
			// 
			this.deleteLogCheckBox.Location = new System.Drawing.Point(16, 60);
			this.deleteLogCheckBox.Name = "deleteLogCheckBox";
			this.deleteLogCheckBox.Size = new System.Drawing.Size(328, 16);
			this.deleteLogCheckBox.TabIndex = 2;
			this.deleteLogCheckBox.Text = "削除したメールをログに記録する(&L)";
			this.deleteLogCheckBox.CheckedChanged += new System.EventHandler(this.deleteLogCheckBox_CheckedChanged);
			// 
			// deleteLogHeaderOnlyCheckBox
			// 
			this.deleteLogHeaderOnlyCheckBox.Enabled = false;
			this.deleteLogHeaderOnlyCheckBox.Location = new System.Drawing.Point(32, 84);
			this.deleteLogHeaderOnlyCheckBox.Name = "deleteLogHeaderOnlyCheckBox";
			this.deleteLogHeaderOnlyCheckBox.Size = new System.Drawing.Size(312, 16);
			this.deleteLogHeaderOnlyCheckBox.TabIndex = 3;
			this.deleteLogHeaderOnlyCheckBox.Text = "ヘッダのみ記録する(&H)";
			// 
			// soundGroupBox
			// 
			this.soundGroupBox.Controls.Add(this.soundCheckBox);
			this.soundGroupBox.Controls.Add(this.soundPathLabel);
			this.soundGroupBox.Controls.Add(this.soundPathTextBox);
			this.soundGroupBox.Controls.Add(this.soundPathButton);
			this.soundGroupBox.Controls.Add(this.soundPlayButton);
			this.soundGroupBox.Location = new System.Drawing.Point(8, 136);
			this.soundGroupBox.Name = "soundGroupBox";
			this.soundGroupBox.Size = new System.Drawing.Size(360, 112);
			this.soundGroupBox.TabIndex = 1;
			this.soundGroupBox.TabStop = false;
			this.soundGroupBox.Text = "サウンド";
			// 
			// soundCheckBox
			// 
			this.soundCheckBox.Location = new System.Drawing.Point(16, 20);
			this.soundCheckBox.Name = "soundCheckBox";
			this.soundCheckBox.Size = new System.Drawing.Size(328, 16);
			this.soundCheckBox.TabIndex = 0;
			this.soundCheckBox.Text = "着信時にサウンドを鳴らす(&S)";
			this.soundCheckBox.CheckedChanged += new System.EventHandler(this.soundCheckBox_CheckedChanged);
			// 
			// soundPathLabel
			// 
			this.soundPathLabel.Enabled = false;
			this.soundPathLabel.Location = new System.Drawing.Point(16, 50);
			this.soundPathLabel.Name = "soundPathLabel";
			this.soundPathLabel.Size = new System.Drawing.Size(32, 16);
			this.soundPathLabel.TabIndex = 1;
			this.soundPathLabel.Text = "パス";
			// 
			// soundPathTextBox
			// 
			this.soundPathTextBox.Enabled = false;
			this.soundPathTextBox.Location = new System.Drawing.Point(48, 48);
			this.soundPathTextBox.Name = "soundPathTextBox";
			this.soundPathTextBox.Size = new System.Drawing.Size(264, 19);
			this.soundPathTextBox.TabIndex = 2;
			this.soundPathTextBox.Text = "";
			// 
			// soundPathButton
			// 
			this.soundPathButton.Enabled = false;
			this.soundPathButton.Location = new System.Drawing.Point(320, 46);
			this.soundPathButton.Name = "soundPathButton";
			this.soundPathButton.Size = new System.Drawing.Size(24, 24);
			this.soundPathButton.TabIndex = 3;
			this.soundPathButton.Text = "...";
			this.soundPathButton.Click += new System.EventHandler(this.soundPathButton_Click);
			// 
			// soundPlayButton
			// 
			this.soundPlayButton.Enabled = false;
			this.soundPlayButton.Location = new System.Drawing.Point(256, 78);
			this.soundPlayButton.Name = "soundPlayButton";
			this.soundPlayButton.Size = new System.Drawing.Size(88, 24);
			this.soundPlayButton.TabIndex = 4;
			this.soundPlayButton.Text = "再生(&P)";
			this.soundPlayButton.Click += new System.EventHandler(this.soundPlayButton_Click);
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(192, 304);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(88, 24);
			this.okButton.TabIndex = 1;
			this.okButton.Text = "確認(&O)";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(296, 304);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(88, 24);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "キャンセル(&C)";
			// 
			// AccountSettingDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(402, 335);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.tabControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AccountSettingDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "アカウント設定";
			this.tabControl.ResumeLayout(false);
			this.basicTabPage.ResumeLayout(false);
			this.popGroupBox.ResumeLayout(false);
			this.userGroupBox.ResumeLayout(false);
			this.optionTabPage.ResumeLayout(false);
			this.filterGroupBox.ResumeLayout(false);
			this.soundGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
