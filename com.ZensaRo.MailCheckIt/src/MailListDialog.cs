/*
 * Shows the mail held on a POP3 server for one account picked from a combo box, and lets the user
 * open the details of selected messages or delete them. The connect button works as a toggle.
 * GetMailList either connects, logs in, lists and reads every message, sorts the messages into
 * three groups and fills the list view, or, if a session is already open, ends that session. Long
 * work is queued with BeginInvoke while the shared processDialog is shown modally, and that work
 * closes the dialog when it ends. The isConnected flag, which only DoChange4Connect sets, decides
 * which branch connect takes and which controls are enabled.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
 
namespace com.ZensaRo.MailCheckIt
{
	/// <summary>
	/// メール一覧画面
	/// </summary>
	internal class MailListDialog : System.Windows.Forms.Form
	{

		//メールリスト表示用カラム定義
		private System.Windows.Forms.ColumnHeader fromColumnHeader;
		private System.Windows.Forms.ColumnHeader subjectColumnHeader;
		private System.Windows.Forms.ColumnHeader sizeColumnHeader;
		private System.Windows.Forms.Label accountLabel;
		private System.Windows.Forms.ComboBox accountComboBox;
		private System.Windows.Forms.ListView mailListView;
		private System.Windows.Forms.Button okButton;
		internal System.Windows.Forms.Button mailerButton;
		private System.Windows.Forms.Button logButton;
		private System.Windows.Forms.ColumnHeader dateColumnHeader;
		private System.Windows.Forms.Button connectButton;
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.Button detailButton;
		private System.Windows.Forms.Button deleteButton;
		private System.Windows.Forms.Button selectAllButton;
		private System.Windows.Forms.StatusBarPanel mainStatusBarPanel;
		private System.Windows.Forms.ColumnHeader stateColumnHeader;
		private System.Windows.Forms.Button settingButton;


		//コンポーネント
		private System.ComponentModel.Container components = null;

		//プライベートメンバ
		private ArrayList filtedMailInfoList = new ArrayList();
		/// <summary>
		/// Holds Account objects in the same order as the combo box items, so the combo's
		/// SelectedIndex is also an index into this list.
		/// </summary>
		private ArrayList accountList = new ArrayList();
		/// <summary>
		/// Holds one MailFilterManager per account, matched to accountList by position; GetMailList
		/// reads both lists at the same index.
		/// </summary>
		private ArrayList mailFilterManagerList= new ArrayList();

		/// <summary>
		/// Its column and direction are set on each header click, before mailListView.Sort is
		/// called.
		/// </summary>
		private ListViewColumComparer listViewColumComparer = new ListViewColumComparer();		//リストビュー比較クラス
		/// <summary>
		/// The column sorted last; a click on this same column flips the direction instead of
		/// restarting at ascending.
		/// </summary>
		private int sortedColumIndex = 0;		//上回と同じカラムインデックスならソート
		private bool columAscending = true;		//昇順ならtrue、降順ならfalse
		/// <summary>
		/// True while a session is open; GetMailList takes its disconnect branch when this is set.
		/// </summary>
		private bool isConnected = false;
		/// <summary>
		/// The one server session used by connect, delete and disconnect.
		/// </summary>
		private POP3Manager pop3Manager = new POP3Manager();
		/// <summary>
		/// Detail windows that are still open. Each one leaves this list when it closes, and any
		/// left here are disposed when this form closes.
		/// </summary>
		private ArrayList detailDialogList = new ArrayList();
		/// <summary>
		/// A single progress dialog reused for both the listing and the deletion work; each of them
		/// closes it at its end.
		/// </summary>
		private ProcessDialog processDialog = new ProcessDialog();
		private System.Windows.Forms.ColumnHeader attachColumnHeader;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		internal MailListDialog()
		{
			InitializeComponent();
			this.Text = Application.ProductName + " - メール一覧";

			// Header clicks then sort through the comparer.
			mailListView.ListViewItemSorter = listViewColumComparer;
		}

		/// <summary>
		/// リソースのクリーンアップ
		/// </summary>
		protected override void Dispose(bool disposing )
		{
			try {
				// While connected, running the list work takes the disconnect branch of
				// GetMailList, which quits and closes the session. Exceptions are swallowed so
				// that the rest of disposal still runs.
				if (isConnected)DoLaunch4MailList();
			} catch (Exception) {
			}
			// Cleared only after the session is shut above, since GetMailList needs pop3Manager
			// and these lists.
			pop3Manager = null;
			filtedMailInfoList = null;
			accountList = null;
			mailFilterManagerList = null;

			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MailListDialog));
			this.accountLabel = new System.Windows.Forms.Label();
			this.accountComboBox = new System.Windows.Forms.ComboBox();
			this.mailListView = new System.Windows.Forms.ListView();
			this.stateColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.attachColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.subjectColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.fromColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.dateColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.sizeColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.okButton = new System.Windows.Forms.Button();
			this.mailerButton = new System.Windows.Forms.Button();
			this.logButton = new System.Windows.Forms.Button();
			this.detailButton = new System.Windows.Forms.Button();
			this.deleteButton = new System.Windows.Forms.Button();
			this.selectAllButton = new System.Windows.Forms.Button();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.mainStatusBarPanel = new System.Windows.Forms.StatusBarPanel();
			this.connectButton = new System.Windows.Forms.Button();
			this.settingButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.mainStatusBarPanel)).BeginInit();
			this.SuspendLayout();
			// 
			// accountLabel
			// 
			this.accountLabel.Location = new System.Drawing.Point(8, 16);
			this.accountLabel.Name = "accountLabel";
			this.accountLabel.Size = new System.Drawing.Size(72, 16);
			this.accountLabel.TabIndex = 0;
			this.accountLabel.Text = "アカウント:";
			// 
			// accountComboBox
			// 
			this.accountComboBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.accountComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.accountComboBox.Location = new System.Drawing.Point(80, 16);
			this.accountComboBox.Name = "accountComboBox";
			this.accountComboBox.Size = new System.Drawing.Size(472, 20);
			this.accountComboBox.TabIndex = 1;
			// 
			// mailListView
			// 
			this.mailListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mailListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							this.stateColumnHeader,
																							this.attachColumnHeader,
																							this.subjectColumnHeader,
																							this.fromColumnHeader,
																							this.dateColumnHeader,
																							this.sizeColumnHeader});
			this.mailListView.Enabled = false;
			this.mailListView.FullRowSelect = true;
			this.mailListView.HideSelection = false;
			this.mailListView.Location = new System.Drawing.Point(0, 56);
			this.mailListView.Name = "mailListView";
			this.mailListView.Size = new System.Drawing.Size(552, 328);
			this.mailListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.mailListView.TabIndex = 3;
			this.mailListView.View = System.Windows.Forms.View.Details;
			this.mailListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.mailListView_KeyDown);
			this.mailListView.DoubleClick += new System.EventHandler(this.mailListView_DoubleClick);
			this.mailListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.mailListView_ColumnClick);
			this.mailListView.SelectedIndexChanged += new System.EventHandler(this.mailListView_SelectedIndexChanged);
			// 
			// stateColumnHeader
			// 
			this.stateColumnHeader.Text = "フィルタ";
			this.stateColumnHeader.Width = 22;
			// 
			// attachColumnHeader
			// 
			this.attachColumnHeader.Text = "添付ファイル";
			this.attachColumnHeader.Width = 22;
			// 
			// subjectColumnHeader
			// 
			this.subjectColumnHeader.Text = "件名";
			this.subjectColumnHeader.Width = 180;
			// 
			// fromColumnHeader
			// 
			this.fromColumnHeader.Text = "差出人";
			this.fromColumnHeader.Width = 125;
			// 
			// dateColumnHeader
			// 
			this.dateColumnHeader.Text = "日付";
			this.dateColumnHeader.Width = 120;
			// 
			// sizeColumnHeader
			// 
			this.sizeColumnHeader.Text = "サイズ";
			this.sizeColumnHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// okButton
			// 
			this.okButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.okButton.Location = new System.Drawing.Point(560, 264);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(112, 23);
			this.okButton.TabIndex = 11;
			this.okButton.Text = "確認(&O)";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			this.okButton.Enter += new System.EventHandler(this.okButton_Enter);
			this.okButton.MouseEnter += new System.EventHandler(this.okButton_Enter);
			this.okButton.Leave += new System.EventHandler(this.okButton_Leave);
			this.okButton.MouseLeave += new System.EventHandler(this.okButton_Leave);
			// 
			// mailerButton
			// 
			this.mailerButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.mailerButton.Location = new System.Drawing.Point(560, 160);
			this.mailerButton.Name = "mailerButton";
			this.mailerButton.Size = new System.Drawing.Size(112, 24);
			this.mailerButton.TabIndex = 8;
			this.mailerButton.Text = "メーラー起動(&M)";
			this.mailerButton.Click += new System.EventHandler(this.mailerButton_Click);
			this.mailerButton.Enter += new System.EventHandler(this.mailerButton_Enter);
			this.mailerButton.MouseEnter += new System.EventHandler(this.mailerButton_Enter);
			this.mailerButton.Leave += new System.EventHandler(this.mailerButton_Leave);
			this.mailerButton.MouseLeave += new System.EventHandler(this.mailerButton_Leave);
			// 
			// logButton
			// 
			this.logButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.logButton.Location = new System.Drawing.Point(560, 192);
			this.logButton.Name = "logButton";
			this.logButton.Size = new System.Drawing.Size(112, 24);
			this.logButton.TabIndex = 9;
			this.logButton.Text = "ログの表示(&G)";
			this.logButton.Click += new System.EventHandler(this.logButton_Click);
			this.logButton.Enter += new System.EventHandler(this.logButton_Enter);
			this.logButton.MouseEnter += new System.EventHandler(this.logButton_Enter);
			this.logButton.Leave += new System.EventHandler(this.logButton_Leave);
			this.logButton.MouseLeave += new System.EventHandler(this.logButton_Leave);
			// 
			// detailButton
			// 
			this.detailButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.detailButton.Enabled = false;
			this.detailButton.Location = new System.Drawing.Point(560, 56);
			this.detailButton.Name = "detailButton";
			this.detailButton.Size = new System.Drawing.Size(112, 24);
			this.detailButton.TabIndex = 5;
			this.detailButton.Text = "詳細(&E)";
			this.detailButton.Click += new System.EventHandler(this.detailButton_Click);
			this.detailButton.Enter += new System.EventHandler(this.detailButton_Enter);
			this.detailButton.MouseEnter += new System.EventHandler(this.detailButton_Enter);
			this.detailButton.Leave += new System.EventHandler(this.detailButton_Leave);
			this.detailButton.MouseLeave += new System.EventHandler(this.detailButton_Leave);
			// 
			// deleteButton
			// 
			this.deleteButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.deleteButton.Enabled = false;
			this.deleteButton.Location = new System.Drawing.Point(560, 88);
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.Size = new System.Drawing.Size(112, 24);
			this.deleteButton.TabIndex = 6;
			this.deleteButton.Text = "削除(&D)";
			this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
			this.deleteButton.Enter += new System.EventHandler(this.deleteButton_Enter);
			this.deleteButton.MouseEnter += new System.EventHandler(this.deleteButton_Enter);
			this.deleteButton.Leave += new System.EventHandler(this.deleteButton_Leave);
			this.deleteButton.MouseLeave += new System.EventHandler(this.deleteButton_Leave);
			// 
			// selectAllButton
			// 
			this.selectAllButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.selectAllButton.Enabled = false;
			this.selectAllButton.Location = new System.Drawing.Point(560, 120);
			this.selectAllButton.Name = "selectAllButton";
			this.selectAllButton.Size = new System.Drawing.Size(112, 24);
			this.selectAllButton.TabIndex = 7;
			this.selectAllButton.Text = "すべて選択(&A)";
			this.selectAllButton.Click += new System.EventHandler(this.selectAllButton_Click);
			this.selectAllButton.Enter += new System.EventHandler(this.selectAllButton_Enter);
			this.selectAllButton.MouseEnter += new System.EventHandler(this.selectAllButton_Enter);
			this.selectAllButton.Leave += new System.EventHandler(this.selectAllButton_Leave);
			this.selectAllButton.MouseLeave += new System.EventHandler(this.selectAllButton_Leave);
			// 
			// statusBar
			// 
			this.statusBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.statusBar.Dock = System.Windows.Forms.DockStyle.None;
			this.statusBar.Location = new System.Drawing.Point(0, 384);
			this.statusBar.Name = "statusBar";
			this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						 this.mainStatusBarPanel});
			this.statusBar.ShowPanels = true;
			this.statusBar.Size = new System.Drawing.Size(680, 24);
			this.statusBar.TabIndex = 10;
			// 
			// mainStatusBarPanel
			// 
			this.mainStatusBarPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.mainStatusBarPanel.Width = 664;
			// 
			// connectButton
			// 
			this.connectButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.connectButton.Location = new System.Drawing.Point(560, 16);
			this.connectButton.Name = "connectButton";
			this.connectButton.Size = new System.Drawing.Size(112, 24);
			this.connectButton.TabIndex = 4;
			this.connectButton.Text = "接続(&C)";
			this.connectButton.Click += new System.EventHandler(this.connectButton_Click);
			this.connectButton.Enter += new System.EventHandler(this.connectButton_Enter);
			this.connectButton.MouseEnter += new System.EventHandler(this.connectButton_Enter);
			this.connectButton.Leave += new System.EventHandler(this.connectButton_Leave);
			this.connectButton.MouseLeave += new System.EventHandler(this.connectButton_Leave);
			// 
			// settingButton
			// 
			this.settingButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.settingButton.Location = new System.Drawing.Point(560, 224);
			this.settingButton.Name = "settingButton";
			this.settingButton.Size = new System.Drawing.Size(112, 24);
			this.settingButton.TabIndex = 10;
			this.settingButton.Text = "設定(&S)";
			this.settingButton.Click += new System.EventHandler(this.settingButton_Click);
			this.settingButton.Enter += new System.EventHandler(this.settingButton_Enter);
			this.settingButton.MouseEnter += new System.EventHandler(this.settingButton_Enter);
			this.settingButton.Leave += new System.EventHandler(this.settingButton_Leave);
			this.settingButton.MouseLeave += new System.EventHandler(this.settingButton_Leave);
			// 
			// MailListDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.okButton;
			this.ClientSize = new System.Drawing.Size(680, 405);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.settingButton,
																		  this.connectButton,
																		  this.statusBar,
																		  this.selectAllButton,
																		  this.logButton,
																		  this.mailerButton,
																		  this.okButton,
																		  this.mailListView,
																		  this.accountComboBox,
																		  this.accountLabel,
																		  this.detailButton,
																		  this.deleteButton});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MailListDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MailListDialog_Closing);
			((System.ComponentModel.ISupportInitialize)(this.mainStatusBarPanel)).EndInit();
			this.ResumeLayout(false);

		}
		#region プロパティ

		internal ArrayList AccountList
		{
			get{
				return this.accountList;
			}
			set{
				// The combo items are rebuilt so that position i names accountList[i].
				this.accountList = value;
				//アカウントリスト作成
				this.accountComboBox.Items.Clear();
				for (int i = 0; i < this.accountList.Count; i ++){
					Account accountInfo = (Account)accountList[i];
					accountComboBox.Items.Add(accountInfo.DisplayName);
				}
				// Needs at least one account; with an empty list the combo has no item 0 to
				// select.
				this.accountComboBox.SelectedIndex = 0;

			}
		}

		internal ArrayList MailFilterManagerList
		{
			// Has no getter. It must hold one entry per account, in the same order as AccountList,
			// because GetMailList indexes both with one combo position.
			set{
				this.mailFilterManagerList = value;
			}
		}
		#endregion

		/// <summary>
		/// メール一覧map情報をクリアする
		/// </summary>
		internal void Clear(){
			//メールリスト情報クリア
			this.mailListView.Items.Clear();
			// Row data, sort state and button state all go back to their start. After this, a
			// click on column 0 counts as a repeat and sorts descending; the comparer itself keeps
			// its last column and direction.
			filtedMailInfoList.Clear();
			this.sortedColumIndex = 0;
			this.columAscending = true;
			//ボタンの使用状態変更
			this.detailButton.Enabled = false;
			this.deleteButton.Enabled = false;
			this.selectAllButton.Enabled = false;

		}

		/// <summary>
		/// メールをリストにセットする
		/// </summary>
		private void SetMailList(){
			//リストクリア
			this.mailListView.Items.Clear();

			//ターゲットフォルダにコピー
			ArrayList array = (ArrayList)filtedMailInfoList[0];
			// filtedMailInfoList holds three ArrayLists of MailInfo, returned by DoMailFilter.
			// Each MailInfo is wrapped in a MailListViewItem, which carries it for the detail and
			// delete actions.
			for (int i = 0; i < array.Count; i++){
				MailListViewItem listItem = new MailListViewItem();
				MailInfo mailInfo = (MailInfo)array[i];
				listItem.MailInfo = mailInfo;
				this.mailListView.Items.Add(listItem);
			}

			//キープフォルダにコピー
			array = (ArrayList)filtedMailInfoList[1];
			for (int i = 0; i < array.Count; i++){
				MailListViewItem listItem = new MailListViewItem();
				MailInfo mailInfo = (MailInfo)array[i];
				listItem.MailInfo = mailInfo;
				this.mailListView.Items.Add(listItem);
			}
			
			//フィルター対象外フォルダにコピー
			array = (ArrayList)filtedMailInfoList[2];
			for (int i = 0; i < array.Count; i++){
				MailListViewItem listItem = new MailListViewItem();
				MailInfo mailInfo = (MailInfo)array[i];
				listItem.MailInfo = mailInfo;
				this.mailListView.Items.Add(listItem);
			}
		}
		
		/// <summary>
		/// OKボタンクリック
		/// </summary>
		private void okButton_Click(object sender, System.EventArgs e)
		{
			// Closing the form raises MailListDialog_Closing, which disposes the detail windows.
			this.Close();
		}

		/// <summary>
		/// メーラー起動ボタンクリック
		/// </summary>
		private void mailerButton_Click(object sender, System.EventArgs e)
		{
			MainForm.MainOwnerForm.DoMailerLaunch();
		}

		/// <summary>
		/// メールリストビュー カラムクリック
		/// </summary>
		private void mailListView_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Example: the list is sorted on column 0 and the user clicks column 2, giving
			// ascending; clicking 2 again gives descending; a third click gives ascending again.
			this.listViewColumComparer.ColumIndex = e.Column;

			//同じカラムをクリックした場合はソートを反転、違う場合は昇順
			if (sortedColumIndex != e.Column){
				this.listViewColumComparer.IsAscending = true;
				columAscending = true;
			}else {
				columAscending = !columAscending;
				this.listViewColumComparer.IsAscending = columAscending;
			}
			//今回のクリックしたカラムインデックスを保持する
			sortedColumIndex = e.Column;

			//ソート実行
			this.mailListView.Sort();
		}

		#region ***画面ロード&クローズ処理***

		/// <summary>
		/// ウィンドウクローズ時処理
		/// </summary>
		private void MailListDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Disposes every detail window still open, so none outlives this list.
			for (int i = 0; i < this.detailDialogList.Count; i ++){
				MailDetailDialog closeForm = (MailDetailDialog)this.detailDialogList[i];
				closeForm.Dispose();
			}
			//メインフォームのメソッドを呼び出す
			MainForm.MainOwnerForm.MailListDialogHid();

		}
		#endregion


		#region ***画面関連メソッド***

		/// <summary>
		/// ログビュー起動処理
		/// </summary>
		private void logButton_Click(object sender, System.EventArgs e)
		{
			MainForm.MainOwnerForm.DoLogViewerLaunch();
		}
		#endregion


		#region　***メールの詳細表示`削除など***

		/// <summary>
		/// メール詳細画面表示
		/// </summary>
		private void detailButton_Click(object sender, System.EventArgs e)
		{
			// Opens a separate detail window for each selected row. A failure on one row shows an
			// error and moves on to the next row.
			System.Collections.ICollection collection = this.mailListView.SelectedItems;
			System.Collections.IEnumerator e2 = collection.GetEnumerator();
			while (e2.MoveNext()) {
				try{
					MailListViewItem listItem = (MailListViewItem)e2.Current;
					//新規ウィンドウ作成
					MailDetailDialog newWindow = new MailDetailDialog();
					// Added to the list before it is shown, so it can be disposed on close even if
					// a later step throws.
					this.detailDialogList.Add(newWindow);

					// DetailWindows_Closed removes the window from detailDialogList and disposes
					// it.
					newWindow.Closed += new EventHandler(DetailWindows_Closed);

					newWindow.Show();
					newWindow.MailInfo = listItem.MailInfo;
				} catch (Exception){
					MessageBox.Show(this, "メールの詳細表示に失敗しました", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

			}
			
		}
		
		/// <summary>
		/// 選択したメールをサーバから削除する
		/// </summary>
		private void deleteButton_Click(object sender, System.EventArgs e)
		{
			// Anything other than Yes leaves the server untouched.
			DialogResult result = MessageBox.Show(this, "選択したメールを削除しますか？", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (result != DialogResult.Yes){
				return;
			}
			// DoDelete runs from the modal dialog's message loop, on this thread, once the dialog is
			// shown (on a worker it changed the list from another thread, and could close the
			// dialog before it was shown). ShowDialog blocks until DoDelete closes processDialog,
			// so every path in DoDelete must end the dialog.
			this.BeginInvoke(new MethodInvoker(DoDelete));
			processDialog.ShowDialog(this);
		}


		/// <summary>
		/// 選択したメールをサーバから削除する
		/// </summary>
		private void DoDelete()
		{
			this.Cursor = Cursors.WaitCursor;
			processDialog.ProcessValue = 0;
			//再度サーバに接続する
			try{
				// Checks that the session is still alive before any delete is sent.
				pop3Manager.DoNoop();
			} catch (Exception){
				//接続失敗したら切断ボタンにして終了
				MessageBox.Show(this, "サーバ接続に失敗しました。\n接続を切断します。", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				pop3Manager.DoDisConnect();
				this.DoChange4Connect(false);
				// This path returns before the later try, so its finally does not run. The dialog
				// is closed (as the finally does) and the cursor reset here by hand.
				this.processDialog.Close();
				this.Cursor = Cursors.Default;
				Clear();
				return;
			}
			//接続に成功していればデータ取得を継続して行う
			try{
				
				//メール一覧のリストの取得
				System.Collections.ICollection collection = this.mailListView.SelectedItems;
				System.Collections.IEnumerator e2 = collection.GetEnumerator();
				
				//処理バー用
				int targetCount = collection.Count;
				int currentNo = 1;
				// Example: with 3 rows selected, unitValue is 33 and the bar shows 0, 33 and 66,
				// then 100. With more than 100 rows, unitValue is 0 and the bar stays at 0 until
				// the final 100.
				int unitValue = 100 / targetCount;
				int counter = 0;



				//画面に表示された各データを取得する
				while (e2.MoveNext()) {
					processDialog.Message = "メールを削除しています... (" + currentNo + "/" + targetCount + ")";

					MailListViewItem listItem = (MailListViewItem)e2.Current;

					// The delete is sent for the message's MailNo, and the row is then taken out
					// of the view.
					pop3Manager.DoDelete(listItem.MailInfo.MailNo);
					this.mailListView.Items.Remove(listItem);
					currentNo ++;
					processDialog.ProcessValue = counter;
					counter = counter + unitValue;
				}
				processDialog.ProcessValue = 100;
				
			}catch(Exception exception){
				// Rows deleted before the failure stay out of the list. The session is closed and
				// the controls return to the not-connected state.
				MessageBox.Show(this, exception.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				//切断処理
				pop3Manager.DoDisConnect();
				//切断処理のGUI変更
				this.DoChange4Connect(false);
			}finally{
				this.Cursor = Cursors.Default;
				processDialog.Close();
			}
		}
		#endregion


		#region ***接続処理***

		/// <summary>
		/// すべてのメールを選択する
		/// </summary>
		private void selectAllButton_Click(object sender, System.EventArgs e)
		{
			// Selecting each item raises SelectedIndexChanged, which enables the detail and delete
			// buttons.
			for (int i = 0; i < this.mailListView.Items.Count; i ++){
				this.mailListView.Items[i].Selected = true;
			}
		}

		/// <summary>
		/// メール一覧取得処理開始
		/// </summary>
		private void connectButton_Click(object sender, System.EventArgs e)
		{
			// Either connects or disconnects, depending on isConnected.
			DoLaunch4MailList();
		}


		/// <summary>
		/// 処理中ウィンドウを表示してメール一覧処理を開始する
		/// </summary>
		private void DoLaunch4MailList(){
			// GetMailList runs from the dialog's message loop, on this thread, as DoDelete does.
			this.BeginInvoke(new MethodInvoker(GetMailList));
			//プロセスィンドウ表示
			processDialog.ShowDialog(this);
		}

		/// <summary>
		/// メールの一覧を取得
		/// </summary>
		private void GetMailList()
		{
			// The finally block below closes processDialog on every path, including the early
			// return, so the ShowDialog in DoLaunch4MailList always returns.
			try{
				this.Cursor = Cursors.WaitCursor;
				//リストをクリアする
				Clear();
				//接続済みの場合は切断する
				if (isConnected){
					try{
						processDialog.Message = "接続を切断中...";
						processDialog.ProcessValue = 10;
						// Under POP3, messages marked for deletion are removed only when the
						// session ends with QUIT, so QUIT is sent before the socket is closed.
						pop3Manager.DoQuit();
						pop3Manager.DoDisConnect();
						//切断処理のGUI変更
						this.DoChange4Connect(false);
						processDialog.ProcessValue = 100;
					}catch(Exception){
						// A session the server already dropped fails QUIT; it is closed all the same.
						pop3Manager.DoDisConnect();
						this.DoChange4Connect(false);
					}
					// Ends the disconnect branch. The list was already cleared above, and the
					// finally block still resets the cursor and closes the dialog.
					return;
				}
				//***プロセスィンドウ表示***
				processDialog.Message = "サーバに接続中...";
				processDialog.ProcessValue = 10;

				//プロパティ情報を渡す
				Account selectedAccount = (Account)this.accountList[this.accountComboBox.SelectedIndex];
				pop3Manager.Account = selectedAccount;												//アカウント情報セット
				pop3Manager.MailFilterManager = (MailFilterManager)this.mailFilterManagerList[this.accountComboBox.SelectedIndex];	//メールフィルターセット
				pop3Manager.DoConnect();															//サーバと接続

				//ログイン認証処理
				processDialog.Message = "認証処理中...";
				processDialog.ProcessValue = 30;
				//APOP認証の場合はここでAPOP認証処理
				if (selectedAccount.IsAPOP){
					pop3Manager.DoAPOPLogin();
				}else{
					//認証主
					pop3Manager.DoLogin();													//ログイン認証を行う
				}

				//ログイン成功したらデータ取得を継続して行う
				processDialog.Message = "メール一覧取得中...";
				processDialog.ProcessValue = 50;
				// Progress moves from 10 at connect to 30 at login and 50 at listing, and the loop
				// below spreads the rest up to 90.
				ArrayList listTemp = pop3Manager.DoList();													//メール一覧の取得を行う

				//メール情報があればメール情報を作成
				if (listTemp.Count > 0){
					// Example: for 4 messages, unit is 10, so the bar reads 60, 70, 80 and 90,
					// then 100. With more than 40 messages, unit is 0 and the bar stays at 50
					// until the end.
					int unit = 40 / listTemp.Count;
					int countTemp = 50;
					for (int i = 0; i < listTemp.Count; i ++){
						//プロセス情報
						processDialog.Message = "メール解析中... (" + (i + 1) + "/" + listTemp.Count + ")";
						//メール一覧情報から１件情報取出
						MailInfo mailInfo = (MailInfo)listTemp[i];
						// Each listed message goes through DoRetr4Content before DoMailFilter
						// receives the list.
						pop3Manager.DoRetr4Content(mailInfo);
						processDialog.ProcessValue = countTemp + (unit * (i + 1));
					}

					//フィルター情報を取得
					this.filtedMailInfoList = pop3Manager.DoMailFilter(listTemp, new ArrayList(), new ArrayList());	

					//メール情報がセットされたArrayListをリストにセットする
					SetMailList();
					// The three groups are now in filtedMailInfoList and in the view.
					processDialog.Message = "メール一覧取得終了...";
					processDialog.ProcessValue = 100;

				}else {
					processDialog.Message = "メールはありませんでした";
					processDialog.ProcessValue = 100;
					// Blocks this thread for half a second so that the no-mail message is visible
					// before the dialog closes.
					System.Threading.Thread.Sleep(500);
				}
				//画面情報変更
				this.DoChange4Connect(true);
			} catch (Exception){
				//接続失敗メッセージ提示
				MessageBox.Show(this, "サーバ接続に失敗しました。\n接続を切断します。", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				//切断処理のGUI変更
				this.DoChange4Connect(false);
				//接続失敗したら切断
				pop3Manager.DoDisConnect();
			}finally{
				// The cursor and the dialog are reset whether the listing succeeded or failed.
				this.Cursor = Cursors.Default;
				processDialog.Close();
			}
		}



		/// <summary>
		/// 接続中、非接続中でのGUIチェンジ
		/// </summary>
		/// <param name="isConnected">接続中／非接続中</param>
		private void DoChange4Connect(bool isConnected){
			//接続中は切断ボタンに変更
			this.isConnected = isConnected;
			// The detail and delete buttons are not turned on here; they follow the selection
			// through mailListView_SelectedIndexChanged.
			if (isConnected){
				//接続したらボタンを接続→切断に変更
				this.connectButton.Text = "切断(&C)";
				//接続中なのでアカウント選択ボックスは無効にする
				this.accountComboBox.Enabled = false;
				// The list view and the select-all button stay disabled when the server returned
				// no mail.
				if (this.mailListView.Items.Count > 0){
					this.selectAllButton.Enabled = true;
					this.mailListView.Enabled = true;
					this.selectAllButton.Enabled = true;
				}else {
					this.selectAllButton.Enabled = false;
					this.mailListView.Enabled = false;
					this.selectAllButton.Enabled = false;
				}
			}else {
				//未接続なら切断→接続に戻す
				this.connectButton.Text = "接続(&C)";
				//未接続なのでアカウント選択ボックスは有効にする
				this.accountComboBox.Enabled = true;
				// All controls that act on rows are disabled, because any later action would need
				// the closed session.
				this.selectAllButton.Enabled = false;
				this.mailListView.Enabled = false;
				this.detailButton.Enabled = false;
				this.deleteButton.Enabled = false;

			}
		}

		#endregion
		
		#region 画面コントロール、GUI関連

		/// <summary>
		/// アイテムの選択状況検知
		/// </summary>
		private void mailListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The detail and delete buttons are usable only while at least one row is selected.
			if (this.mailListView.SelectedIndices.Count > 0){
				this.detailButton.Enabled = true;
				this.deleteButton.Enabled = true;
			}else{
				this.detailButton.Enabled = false;
				this.deleteButton.Enabled = false;
			}
		}

		/// <summary>
		/// マウスオーバーの処理
		/// </summary>
		private void connectButton_Enter(object sender, System.EventArgs e)
		{
			// The hint follows isConnected, since this button both connects and disconnects.
			if (!this.isConnected){
				this.statusBar.Panels[0].Text = "サーバに接続してメールの一覧を取得します";
			}else{
				this.statusBar.Panels[0].Text = "サーバとの接続を切断します";
			}
		}

		/// <summary>
		/// マウスエスケープの処理
		/// </summary>
		private void connectButton_Leave(object sender, System.EventArgs e)
		{
			this.statusBar.Panels[0].Text = "";
		}

		/// <summary>
		/// マウスオーバーの処理
		/// </summary>
		private void okButton_Enter(object sender, System.EventArgs e)
		{
			this.statusBar.Panels[0].Text = "ウィンドウを閉じます";
		}

		/// <summary>
		/// マウスエスケープの処理
		/// </summary>
		private void okButton_Leave(object sender, System.EventArgs e)
		{
			this.statusBar.Panels[0].Text = "";
		}

		/// <summary>
		/// マウスオーバーの処理
		/// </summary>
		private void mailerButton_Enter(object sender, System.EventArgs e)
		{
			this.statusBar.Panels[0].Text = "設定されているメーラーを起動します";
		}

		/// <summary>
		/// マウスエスケープの処理
		/// </summary>
		private void mailerButton_Leave(object sender, System.EventArgs e)
		{
			this.statusBar.Panels[0].Text = "";
		}

		/// <summary>
		/// マウスオーバーの処理
		/// </summary>
		private void detailButton_Enter(object sender, System.EventArgs e)
		{
			this.statusBar.Panels[0].Text = "選択したメールの詳細を表示します";
		}

		/// <summary>
		/// マウスエスケープの処理
		/// </summary>
		private void detailButton_Leave(object sender, System.EventArgs e)
		{
			this.statusBar.Panels[0].Text = "";
		}

		/// <summary>
		/// マウスオーバーの処理
		/// </summary>
		private void deleteButton_Enter(object sender, System.EventArgs e)
		{
			this.statusBar.Panels[0].Text = "選択したメールを削除します";
		}

		/// <summary>
		/// マウスエスケープの処理
		/// </summary>
		private void deleteButton_Leave(object sender, System.EventArgs e)
		{
			this.statusBar.Panels[0].Text = "";
		}

		/// <summary>
		/// マウスオーバーの処理
		/// </summary>
		private void selectAllButton_Enter(object sender, System.EventArgs e)
		{
			this.statusBar.Panels[0].Text = "すべてのメールを選択します";
		}

		/// <summary>
		/// マウスエスケープの処理
		/// </summary>
		private void selectAllButton_Leave(object sender, System.EventArgs e)
		{
			this.statusBar.Panels[0].Text = "";
		}

		/// <summary>
		/// マウスオーバーの処理
		/// </summary>
		private void logButton_Enter(object sender, System.EventArgs e)
		{
			this.statusBar.Panels[0].Text = "ログを表示します";
		}

		/// <summary>
		/// マウスエスケープの処理
		/// </summary>
		private void logButton_Leave(object sender, System.EventArgs e)
		{
			this.statusBar.Panels[0].Text = "";
		}

		/// <summary>
		/// マウスオーバーの処理
		/// </summary>
		private void settingButton_Enter(object sender, System.EventArgs e)
		{
			this.statusBar.Panels[0].Text = "設定ダイアログを表示します";
		}

		/// <summary>
		/// マウスエスケープの処理
		/// </summary>
		private void settingButton_Leave(object sender, System.EventArgs e)
		{
			this.statusBar.Panels[0].Text = "";
		}

		/// <summary>
		/// リスト行ダブルクリック処理
		/// </summary>
		private void mailListView_DoubleClick(object sender, System.EventArgs e)
		{
			// A double click acts like the detail button for every selected row.
			this.detailButton_Click(sender, e);
		}
		#endregion

		#region　メール詳細ウィンドウクローズ処理
		/// <summary>
		/// Removing the window first stops the Closing handler from disposing it a second time.
		/// </summary>
		internal void DetailWindows_Closed(object sender, EventArgs e){
			this.detailDialogList.Remove(sender);
			((Form)sender).Dispose();
		}		
		#endregion

		#region キーコントロール処理

		/// <summary>
		/// メール一覧リストでのキーコントロール処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void mailListView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			//CTRL+A
			if (e.Modifiers.CompareTo(Keys.Control) == 0){
				// Modifiers must be exactly Control, so Ctrl+Shift+A does not match.
				if (e.KeyCode.CompareTo(Keys.A) == 0){
					this.selectAllButton_Click(sender, e);
				}
			}else {
				//アプリケーションのみのキーコントロールモードの時
				if (this.mailListView.SelectedItems.Count > 0){
					// The else branch runs for any modifier state other than Control alone, so
					// Shift+Delete also deletes. Delete still asks for confirmation first.
					if (e.KeyCode.CompareTo(Keys.Delete) == 0){
						this.deleteButton_Click(sender, e);
					//Enterキー押下
					}else if (e.KeyCode.CompareTo(Keys.Return) == 0){
						this.detailButton_Click(sender, e);
					}
				}
			}
			
		}
		#endregion

		/// <summary>
		/// 設定クリック
		/// </summary>
		private void settingButton_Click(object sender, System.EventArgs e)
		{
			// Only one settings dialog is allowed at a time; the flag is kept on the main form.
			if (MainForm.MainOwnerForm.isSetting){
				MessageBox.Show(this, @"設定ダイアログはすでに表示されています", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			MainForm.MainOwnerForm.DoSetting();
		}
		
	}
}
