/*
 * A modal form that edits one Account's POP3 connection, log deletion and sound settings, plus the
 * three filter lists of a MailFilterManager. Setting Account copies its values into the controls.
 * Setting MailFilterManager clones its lists into a working copy, and the filter button hands only
 * that copy to FilterSettingDialog. okButton_Click checks the fields in a fixed order and stops at
 * the first failure with a warning, switching tabs and focusing the field. Only when every check
 * passes does it write the controls back to the account, move the copied lists onto the original
 * manager, set IsOKButtonClicked and close.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;

namespace com.ZensaRo.MailCheckIt
{
	internal partial class AccountSettingDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Becomes true only once okButton_Click passes every check; closing the form any other way
		/// leaves it false, so the caller can tell whether the account and filters were changed.
		/// </summary>
		internal bool IsOKButtonClicked {
			get { return this.isOKButtonClicked; }
		}
		/// <summary>
		/// The setter fills the controls at once, and okButton_Click reads and writes this object,
		/// so it must be set before the form is shown.
		/// </summary>
		internal Account Account {
			get { return this.account; }
			set {
				this.account = value;

				this.SetValues();
			}
		}
		/// <summary>
		/// The original lists stay untouched until OK succeeds; ArrayList.Clone is shallow, so the
		/// copies hold the same entry objects. A null value or a null list throws
		/// NullReferenceException here.
		/// </summary>
		internal MailFilterManager MailFilterManager {
			get { return this.mailFilterManager; }
			set {
				this.mailFilterManager = value;
				
				this.copyMailFilterManager = new MailFilterManager();
				this.copyMailFilterManager.NotifyFilterList = (ArrayList)this.mailFilterManager.NotifyFilterList.Clone();
				this.copyMailFilterManager.NotNotifyFilterList = (ArrayList)this.mailFilterManager.NotNotifyFilterList.Clone();
				this.copyMailFilterManager.DeleteFilterList = (ArrayList)this.mailFilterManager.DeleteFilterList.Clone();
			}
		}
		/// <summary>
		/// False means a new account, so the duplicate-name check always runs; true runs it only
		/// when the display name was changed.
		/// </summary>
		internal bool IsEdit {
			set { this.isEdit = value; }
		}
	
		private System.Windows.Forms.Label nameLabel;
		private System.Windows.Forms.TextBox nameTextBox;
		private System.Windows.Forms.Label popLabel;
		private System.Windows.Forms.Label portLabel;
		private System.Windows.Forms.GroupBox popGroupBox;
		private System.Windows.Forms.TextBox popTextBox;
		private System.Windows.Forms.TextBox portTextBox;
		private System.Windows.Forms.Label userLabel;
		private System.Windows.Forms.TextBox userTextBox;
		private System.Windows.Forms.Label passLabel;
		private System.Windows.Forms.TextBox passTextBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.GroupBox filterGroupBox;
		private System.Windows.Forms.Label filterDescLabel;
		private System.Windows.Forms.Button filterButton;
		private CheckBox apopCheckBox;
		private GroupBox userGroupBox;
		private MailFilterManager mailFilterManager;
		private bool isOKButtonClicked = false;
		private CheckBox deleteLogCheckBox;
		private bool isEdit = false;
		private TabControl tabControl;
		private TabPage basicTabPage;
		private TabPage optionTabPage;
		private Label soundPathLabel;
		private Button soundPlayButton;
		private Button soundPathButton;
		private TextBox soundPathTextBox;
		private CheckBox soundCheckBox;
		private GroupBox soundGroupBox;
		private Account account = null;
		private ImageList imageList;
		private OpenFileDialog openFileDialog;
		private CheckBox deleteLogHeaderOnlyCheckBox;
		private MailFilterManager copyMailFilterManager;

		internal AccountSettingDialog()
		{
			InitializeComponent();
		}

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		/// <summary>
		/// Also sets the Enabled state of the dependent controls. Assigning Checked raises
		/// CheckedChanged only when the value actually changes, so the handlers cannot be relied on
		/// to do this.
		/// </summary>
		private void SetValues() {
			this.nameTextBox.Text = this.account.DisplayName;
			this.popTextBox.Text = this.account.ServerName;
			this.portTextBox.Text = this.account.Port;
			this.apopCheckBox.Checked = this.account.IsAPOP;
			this.userTextBox.Text = this.account.User;
			this.passTextBox.Text = this.account.Password;
			this.deleteLogCheckBox.Checked = this.account.IsDeleteLog;
			if (this.deleteLogCheckBox.Checked) {
				this.deleteLogHeaderOnlyCheckBox.Enabled = true;
			} else {
				this.deleteLogHeaderOnlyCheckBox.Enabled = false;
			}
			// The header-only value is loaded and later saved even while its box is disabled.
			this.deleteLogHeaderOnlyCheckBox.Checked = this.account.IsDeleteLogHeaderOnly;
			this.soundCheckBox.Checked = this.account.IsSoundPlay;
			if (this.soundCheckBox.Checked) {
				this.soundPathButton.Enabled = true;
				this.soundPathLabel.Enabled = true;
				this.soundPathTextBox.Enabled = true;
				this.soundPlayButton.Enabled = true;
			} else {
				this.soundPathButton.Enabled = false;
				this.soundPathLabel.Enabled = false;
				this.soundPathTextBox.Enabled = false;
				this.soundPlayButton.Enabled = false;
			}
			this.soundPathTextBox.Text = account.SoundFilePath;
		}

		private void okButton_Click(object sender, System.EventArgs e) {
			if (this.nameTextBox.Text.Length == 0) {
				MessageBox.Show(this, "表示名が入力されていません。", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				this.tabControl.SelectedIndex = 0;
				this.nameTextBox.Focus();
				return;
			}
			// When editing, an unchanged name skips the check so the account is not reported as a
			// duplicate of itself; for example, keeping "Work" skips it, while renaming it to
			// "Home" asks the owner.
			if (!this.isEdit || (this.isEdit && !this.account.DisplayName.Equals(this.nameTextBox.Text))) {
				// The owner must be a SettingDialog: any other owner throws InvalidCastException,
				// and a null owner throws NullReferenceException on the next line.
				SettingDialog d = (SettingDialog)this.Owner;
				if (d.IsDuplicationAccount(this.nameTextBox.Text)) {
					MessageBox.Show(this, "入力した表示名はすでに登録されています。", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					this.tabControl.SelectedIndex = 0;
					this.nameTextBox.Focus();
					return;
				}
			}
			if (this.popTextBox.Text.Length == 0) {
				MessageBox.Show(this, "POP3サーバが指定されていません。", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				this.tabControl.SelectedIndex = 0;
				this.popTextBox.Focus();
				return;
			}
			// An empty port shows the same message as a non-numeric one.
			if (this.portTextBox.Text.Length == 0) {
				MessageBox.Show(this, "POP3サーバのポートに半角数字以外の文字が使用されています。", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				this.tabControl.SelectedIndex = 0;
				this.portTextBox.Focus();
				return;
			}
			// ushort.Parse also accepts surrounding white space and a sign, so " 110 " passes and
			// is saved with its spaces.
			try {
				// The parse proves the text is a port number from 0 to 65535; values outside that
				// range get the same message. Port is saved as the original text.
				ushort.Parse(this.portTextBox.Text);
			} catch (Exception) {
				MessageBox.Show(this, "POP3サーバのポートに半角数字以外の文字が使用されています。", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				this.tabControl.SelectedIndex = 0;
				this.portTextBox.Focus();
				return;
			}
			if (this.userTextBox.Text.Length == 0) {
				MessageBox.Show(this, "ユーザー名が入力されていません。", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				this.tabControl.SelectedIndex = 0;
				this.userTextBox.Focus();
				return;
			}
			if (this.passTextBox.Text.Length == 0) {
				MessageBox.Show(this, "パスワードが入力されていません。", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				this.tabControl.SelectedIndex = 0;
				this.passTextBox.Focus();
				return;
			}
			// The sound path is checked only while sound is enabled; otherwise any text in the box
			// is saved unchecked.
			if (this.soundCheckBox.Checked) {
				if (this.soundPathTextBox.Text.Length > 0) {
					// File.Exists is false, rather than throwing, for text that is no path at all.
					if (!File.Exists(this.soundPathTextBox.Text)) {
						MessageBox.Show(this, "サウンドファイルのパスが不正です。", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						this.tabControl.SelectedIndex = 1;
						this.soundPathTextBox.Focus();
						return;
					}
				} else {
					MessageBox.Show(this, "サウンドファイルが指定されていません。", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					this.tabControl.SelectedIndex = 1;
					this.soundPathTextBox.Focus();
					return;
				}
			}
			// Nothing is written until every check has passed, so a failed attempt leaves the
			// account as it was.
			this.account.DisplayName = this.nameTextBox.Text;
			this.account.ServerName = this.popTextBox.Text;
			this.account.Port = this.portTextBox.Text;
			this.account.IsAPOP = this.apopCheckBox.Checked;
			this.account.User = this.userTextBox.Text;
			this.account.Password = this.passTextBox.Text;
			this.account.IsDeleteLog = this.deleteLogCheckBox.Checked;
			this.account.IsDeleteLogHeaderOnly = this.deleteLogHeaderOnlyCheckBox.Checked;
			this.account.IsSoundPlay = this.soundCheckBox.Checked;
			this.account.SoundFilePath = this.soundPathTextBox.Text;
			// The original manager now holds the very list instances that the working copy had.
			this.mailFilterManager.NotifyFilterList = this.copyMailFilterManager.NotifyFilterList;
			this.mailFilterManager.NotNotifyFilterList = this.copyMailFilterManager.NotNotifyFilterList;
			this.mailFilterManager.DeleteFilterList = this.copyMailFilterManager.DeleteFilterList;
			this.isOKButtonClicked = true;
			this.Close();
		}

		/// <summary>
		/// The filter dialog edits only the working copy; its changes reach the real manager only
		/// when OK succeeds here.
		/// </summary>
		private void filterButton_Click(object sender, System.EventArgs e) {
			FilterSettingDialog d = new FilterSettingDialog();
			d.MailFilterManager = this.copyMailFilterManager;
			d.ShowDialog(this);
			// A form shown with ShowDialog is not disposed when it closes, so it is disposed
			// explicitly.
			d.Dispose();
		}

		private void deleteLogCheckBox_CheckedChanged(object sender, EventArgs e) {
			this.deleteLogHeaderOnlyCheckBox.Enabled = this.deleteLogCheckBox.Checked;
		}

		private void soundCheckBox_CheckedChanged(object sender, EventArgs e) {
			if (this.soundCheckBox.Checked) {
				this.soundPathButton.Enabled = true;
				this.soundPathLabel.Enabled = true;
				this.soundPathTextBox.Enabled = true;
				this.soundPlayButton.Enabled = true;
			} else {
				this.soundPathButton.Enabled = false;
				this.soundPathLabel.Enabled = false;
				this.soundPathTextBox.Enabled = false;
				this.soundPlayButton.Enabled = false;
			}
		}

		/// <summary>
		/// Starts the file dialog at the current path when there is one; the filter offers .wav
		/// files first, then all files.
		/// </summary>
		private void soundPathButton_Click(object sender, EventArgs e) {
			if (this.soundPathTextBox.Text.Length > 0) {
				this.openFileDialog.FileName = this.soundPathTextBox.Text;
			}
			this.openFileDialog.Filter = "サウンドファイル (*.wav)|*.wav|すべてのファイル (*.*)|*.*";
			if (this.openFileDialog.ShowDialog(this) == DialogResult.OK) {
				this.soundPathTextBox.Text = this.openFileDialog.FileName;
			}
		}

		/// <summary>
		/// Empty text does nothing at all, and a missing file only warns. The sound checkbox is not
		/// tested because this button is disabled while it is unchecked.
		/// </summary>
		private void soundPlayButton_Click(object sender, EventArgs e) {
			if (this.soundPathTextBox.Text.Length > 0) {
				if (!File.Exists(this.soundPathTextBox.Text)) {
					MessageBox.Show(this, "サウンドファイルのパスが不正です。", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				SoundPlayer p = new SoundPlayer();
				p.Play4Sound(this.soundPathTextBox.Text);
			}
		}
	}
}
