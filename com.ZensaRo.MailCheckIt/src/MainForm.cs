/*
 * Runs a tray mail checker: a hidden, borderless form owns a NotifyIcon whose context menu starts
 * checks, the mailer, the mail list, the log viewer, settings and exit. On load it reads the popup
 * layout and a start value from one resource file and key/value settings from another, applies a
 * day limit, loads four tray icons, and then either checks at once or starts checkTimer. Each
 * check walks the accounts from AccountManager through one POP3Manager, sorts the mails into four
 * filter lists, deletes some of them, fills NotifyDialog and sets the icon and tooltip. Menu items
 * are disabled while a check or any dialog is active and come back only through
 * DoContextMenuEnable once none is open. The layout is written back on Dispose, and settings only
 * when SettingDialog closes with OK.
 */
namespace com.ZensaRo.MailCheckIt
{
	using System;
	using System.IO;
	using System.Drawing;
	using System.Resources;
	using System.Resources.Tools;
	using System.ComponentModel;
	using System.Collections;
	using System.Globalization;
	using System.Windows.Forms;
	using System.Threading;

	/// <summary>
	/// MainForm の概要の説明です。
	/// </summary>
	internal class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Tray icon that is the program's only visible presence; its Icon switches among the four
		/// icons loaded in MainForm_Load, and its Text carries the progress and the last result.
		/// </summary>
		private System.Windows.Forms.NotifyIcon notifyIcon;
		// 必要なデザイナ変数です。
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Drives timed checks; its Interval comes from TimerIntervalMin in minutes, and it is
		/// stopped during a check and restarted at the end, so each interval counts from the end of
		/// the last check.
		/// </summary>
		private System.Windows.Forms.Timer checkTimer;
		/// <summary>
		/// Hides the popup after AutoHidePopupSec seconds when AutoHidePopup is on; only
		/// DoShowPopup starts it.
		/// </summary>
		private System.Windows.Forms.Timer popupTimer;
		// リソース格納
		private Hashtable settingList = new Hashtable();
		private Icon defualtIcon;
		private Icon mailIcon;
		private Icon checkIcon;
		private Icon errorIcon;
		/// <summary>
		/// Holds the popup size, column widths and the "l" value; read in MainForm_Load and
		/// rewritten by DoMainResourceWrite on every Dispose.
		/// </summary>
		private readonly string MAIN_RESOURCE_FILE = "MailCheckIt.resources";
		/// <summary>
		/// Holds user settings; read once at load and written only after SettingDialog closes with
		/// OK.
		/// </summary>
		private readonly string SETTING_RESOURCE_FILE = "MailCheckIt_Setting.resources";
		/// <summary>
		/// Created with the form and reused for every check, so its lists and labels carry the last
		/// result from one check to the next.
		/// </summary>
		private NotifyDialog notifyDialog = new NotifyDialog();
		private System.Windows.Forms.ContextMenu iconContextMenu;
		private System.Windows.Forms.MenuItem confirmMenuItem;
		private System.Windows.Forms.MenuItem checkMenuItem;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem mailerMenuItem;
		private System.Windows.Forms.MenuItem mailListMenuItem;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem settingMenuItem;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem aboutMenuItem;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem exitMenuItem;
		// MailListDialog
		private MailListDialog mailListDialog = null;
		// SettingDialog
		internal bool isSetting = false;
		// AboutDialog
		private AboutDialog aboutDialog = null;
		/// <summary>
		/// Number of days added to the stored start day in MainForm_Load; a today later than that
		/// sum stops start-up.
		/// </summary>
		private readonly int L_C = 7;
		/// <summary>
		/// Stays -1 until MainForm_Load sets it from the "l" key or from today; DoMainResourceWrite
		/// saves whatever it holds under "l".
		/// </summary>
		private int L_D = -1;

		/// <summary>
		/// While this is false, MainForm_Load runs the start-day check on every start.
		/// </summary>
		internal static readonly bool H_L = false;

		private System.Windows.Forms.MenuItem logMenuItem;
		private System.Windows.Forms.MenuItem menuItem3;
		internal static readonly string APPLICATION_PROCESS_NAME = "MailCheckIt";

		/// <summary>
		/// Set once in Main, just before Application.Run.
		/// </summary>
		internal static MainForm MainOwnerForm = null;

		internal static readonly string APPLICATION_URL = "http://www.vendor.example/japan/products/mailcheckit/index.html";

		internal MainForm()
		{
			// Win フォーム デザイナ サポートに必要です。
			InitializeComponent();
			// Gives the popup a reference back to this form.
			notifyDialog.ParentMainForm = this;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Runs before the components are disposed, while notifyDialog still has its size and
			// columns; an exception from the write propagates out of Dispose.
			DoMainResourceWrite();

			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.iconContextMenu = new System.Windows.Forms.ContextMenu();
			this.confirmMenuItem = new System.Windows.Forms.MenuItem();
			this.checkMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.mailerMenuItem = new System.Windows.Forms.MenuItem();
			this.mailListMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.logMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.settingMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.aboutMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.exitMenuItem = new System.Windows.Forms.MenuItem();
			this.checkTimer = new System.Windows.Forms.Timer(this.components);
			this.popupTimer = new System.Windows.Forms.Timer(this.components);
			// 
			// notifyIcon
			// 
			this.notifyIcon.ContextMenu = iconContextMenu;
			this.notifyIcon.Text = "";
			this.notifyIcon.Visible = true;
			this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIcon_DoubleClick);
			this.notifyIcon.Click += new System.EventHandler(this.notifyIcon_Click);
			// 
			// iconContextMenu
			// 
			this.iconContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.confirmMenuItem,
																							this.checkMenuItem,
																							this.menuItem1,
																							this.mailerMenuItem,
																							this.mailListMenuItem,
																							this.menuItem2,
																							this.logMenuItem,
																							this.menuItem3,
																							this.settingMenuItem,
																							this.menuItem4,
																							this.aboutMenuItem,
																							this.menuItem5,
																							this.exitMenuItem});
			this.iconContextMenu.Popup += new System.EventHandler(this.iconContextMenu_Popup);
			// 
			// confirmMenuItem
			// 
			this.confirmMenuItem.Index = 0;
			this.confirmMenuItem.Text = "報告を確認(&N)";
			this.confirmMenuItem.Click += new System.EventHandler(this.confirmMenuItem_Click);
			// 
			// checkMenuItem
			// 
			this.checkMenuItem.Index = 1;
			this.checkMenuItem.Text = "今すぐチェック(&C)";
			this.checkMenuItem.Click += new System.EventHandler(this.checkMenuItem_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 2;
			this.menuItem1.Text = "-";
			// 
			// mailerMenuItem
			// 
			this.mailerMenuItem.Index = 3;
			this.mailerMenuItem.Text = "メーラーを起動(&M)";
			this.mailerMenuItem.Click += new System.EventHandler(this.mailerMenuItem_Click);
			// 
			// mailListMenuItem
			// 
			this.mailListMenuItem.Index = 4;
			this.mailListMenuItem.Text = "メール一覧取得(&L)";
			this.mailListMenuItem.Click += new System.EventHandler(this.mailListMenuItem_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 5;
			this.menuItem2.Text = "-";
			// 
			// logMenuItem
			// 
			this.logMenuItem.Index = 6;
			this.logMenuItem.Text = "ログを表示(&G)";
			this.logMenuItem.Click += new System.EventHandler(this.logMenuItem_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 7;
			this.menuItem3.Text = "-";
			// 
			// settingMenuItem
			// 
			this.settingMenuItem.Index = 8;
			this.settingMenuItem.Text = "設定(&S)";
			this.settingMenuItem.Click += new System.EventHandler(this.settingMenuItem_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 9;
			this.menuItem4.Text = "-";
			// 
			// aboutMenuItem
			// 
			this.aboutMenuItem.Index = 10;
			this.aboutMenuItem.Text = "バージョン情報(&A)";
			this.aboutMenuItem.Click += new System.EventHandler(this.aboutMenuItem_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 11;
			this.menuItem5.Text = "-";
			// 
			// exitMenuItem
			// 
			this.exitMenuItem.Index = 12;
			this.exitMenuItem.Text = "終了(&X)";
			this.exitMenuItem.Click += new System.EventHandler(this.exitMenuItem_Click);
			// 
			// checkTimer
			// 
			this.checkTimer.Enabled = false;
			this.checkTimer.Tick += new System.EventHandler(this.checkTimer_Tick);
			// 
			// popupTimer
			// 
			this.popupTimer.Tick += new System.EventHandler(this.popupTimer_Tick);
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(8, 8);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = new System.Drawing.Point(-10, -10);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MainForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Mail Check It!";
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.VisibleChanged += new System.EventHandler(this.MainForm_VisibleChanged);
		}
		#endregion

		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// The count includes the current process.
			System.Diagnostics.Process[] pr = System.Diagnostics.Process.GetProcessesByName(APPLICATION_PROCESS_NAME);
			// The form runs only when this is the sole process with that name; a second start
			// finds two and Main returns at once.
			if (pr.Length == 1)
			{
				pr = null;
				MainOwnerForm = new MainForm();
				Application.Run(MainOwnerForm);
			}
		}

		#region メイン画面設定処理
		private void DoMainResourceWrite()
		{
			IResourceWriter resourceWriter = null;

			try
			{
				// ResourceWriter replaces the whole file, so every key that must survive has to be
				// written again here.
				resourceWriter = new ResourceWriter(Application.StartupPath+System.IO.Path.DirectorySeparatorChar+MAIN_RESOURCE_FILE);
				resourceWriter.AddResource("width", notifyDialog.Width.ToString());
				resourceWriter.AddResource("height", notifyDialog.Height.ToString());
				// One key per column, popupColumnWidth0, popupColumnWidth1 and so on, matching the
				// lookup by index in MainForm_Load.
				for (int i = 0; i < notifyDialog.mailListView.Columns.Count; i++)
				{
					resourceWriter.AddResource("popupColumnWidth" + i, notifyDialog.mailListView.Columns[i].Width.ToString());
				}
				// These three values are written unchanged on every save.
				resourceWriter.AddResource("x", "1");
				resourceWriter.AddResource("y", "2");
				resourceWriter.AddResource("z", "5");
				// Persists the value computed on first start, so later starts compare against that
				// same day.
				resourceWriter.AddResource("l", L_D.ToString());
				resourceWriter.AddResource("ShowDetail4Popup", false.ToString());
				// Close writes the file; the finally block calls Close again inside its own try,
				// so an error there is ignored.
				resourceWriter.Close();
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				if (resourceWriter != null)
				{
					try
					{
						resourceWriter.Close();
						resourceWriter = null;
					}
					catch (Exception)
					{
					}
				}
			}
		}
		private void DoSettingRead()
		{
			IResourceReader resourceReader = null;

			// Cleared first so a reread replaces the table instead of merging into it;
			// Hashtable.Add would throw on a key that is already present.
			settingList.Clear();
			try
			{
				resourceReader = new ResourceReader(Application.StartupPath+System.IO.Path.DirectorySeparatorChar+SETTING_RESOURCE_FILE);

				IDictionaryEnumerator n = resourceReader.GetEnumerator();
				while (n.MoveNext())
				{
					string val = n.Value.ToString();
					// A lone carriage return stands for an empty value.
					if (val.Equals("\r"))
					{
						val = "";
					}
					else
					{
						// Undoes the doubling done by DoSettingWrite: on Windows a path saved as
						// C:\\Mail\\m.exe comes back as C:\Mail\m.exe.
						val = val.Replace(System.IO.Path.DirectorySeparatorChar+""+System.IO.Path.DirectorySeparatorChar, ""+System.IO.Path.DirectorySeparatorChar);
					}
					settingList.Add(n.Key, val);
				}
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				if (resourceReader != null)
				{
					try
					{
						resourceReader.Close();
						resourceReader = null;
					}
					catch (Exception)
					{
					}
				}
			}
		}
		private void DoSettingWrite()
		{
			IResourceWriter resourceWriter = null;

			try
			{
				resourceWriter = new ResourceWriter(Application.StartupPath+System.IO.Path.DirectorySeparatorChar+SETTING_RESOURCE_FILE);

				IDictionaryEnumerator n = settingList.GetEnumerator();
				while (n.MoveNext())
				{
					// Every directory separator is doubled on write, so the collapse in
					// DoSettingRead restores the original text.
					resourceWriter.AddResource(n.Key.ToString(), n.Value.ToString().Replace(System.IO.Path.DirectorySeparatorChar+"", System.IO.Path.DirectorySeparatorChar+""+System.IO.Path.DirectorySeparatorChar));
				}
				resourceWriter.Close();
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				if (resourceWriter != null)
				{
					try
					{
						resourceWriter.Close();
						resourceWriter = null;
					}
					catch (Exception)
					{
					}
				}
			}
		}
		/// <summary>
		/// A new AccountManager per call; the lists come from it, not from any field of this form.
		/// </summary>
		private ArrayList getAccountList()
		{
			AccountManager accountManager = new AccountManager();
			return accountManager.GetAccountList();
		}
		private ArrayList getMailFilterManagerList()
		{
			try
			{
				AccountManager accountManager = new AccountManager();
				return accountManager.GetMailFilterManagerList();
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		/// <summary>
		/// Accounts are written before the filter managers.
		/// </summary>
		private void DoAccountSettingWrite(ArrayList accountList, ArrayList mailFilterManagerList)
		{
			AccountManager accountManager = new AccountManager();
			accountManager.DoAccountListWrite(accountList);
			accountManager.DoMailFilterManagerListWrite(mailFilterManagerList);
		}
		#endregion

		#region コンテキストメニューイベント処理
		/// <summary>
		/// Shows the popup with the last result, without checking again.
		/// </summary>
		private void confirmMenuItem_Click(object sender, System.EventArgs e)
		{
			DoShowPopup();
		}
		/** 今すぐチェック */
		internal void checkMenuItem_Click(object sender, System.EventArgs e)
		{
			// Stopped so no tick can start a second check; DoMailCheck restarts the timer at its
			// end, and passing true makes the popup open whatever the result.
			checkTimer.Stop();
			DoMailCheck(true);
		}
		/** メーラー起動 */
		private void mailerMenuItem_Click(object sender, System.EventArgs e)
		{
			// The mailer is started on this thread: DoMailerLaunch touches this form's properties,
			// which from another thread hangs Mono's X11 driver.
			DoMailerLaunch();

			// Resets a new-mail or error icon once the launch has been tried, even when it failed.
			notifyIcon.Icon = defualtIcon;
		}
		/** メール一覧取得 */
		private void mailListMenuItem_Click(object sender, System.EventArgs e)
		{
			ShowMailList();
		}
		/** 設定 */
		private void settingMenuItem_Click(object sender, System.EventArgs e)
		{
			DoSetting();
		}
		/** バージョン情報 */
		private void aboutMenuItem_Click(object sender, System.EventArgs e)
		{
			// The about box is modal; aboutDialog stays non-null while it is open, which keeps
			// DoContextMenuEnable from acting until it is cleared here.
			DoContextMenuDisable();
			aboutDialog = new AboutDialog();
			aboutDialog.ShowDialog();
			aboutDialog.Dispose();
			aboutDialog = null;
			DoContextMenuEnable();
			DoMemoryDispose();
		}
		/** 終了 */
		private void exitMenuItem_Click(object sender, System.EventArgs e)
		{
			// Stopping first keeps a tick from starting a check during disposal; Dispose also
			// saves the layout through DoMainResourceWrite.
			checkTimer.Stop();
			// Hidden before Dispose: under Mono a NotifyIcon still marked visible is hidden again by
			// its finalizer at exit, which blocks on the X connection and keeps the process alive.
			notifyIcon.Visible = false;
			this.Dispose();
		}
		#endregion

		#region コンテキストメニュー処理
		private void DoMailCheck(bool isConfirm)
		{
			DoContextMenuDisable();

			// Both lists are taken from the dialog before DoClear is called on it, so the previous
			// result feeds this check's filtering; notifyMailInfos stays empty unless
			// NotifyedMailNotNotify is True.
			ArrayList deleteingMailInfos = notifyDialog.GetDeleteingMailInfos();
			ArrayList notifyMailInfos = new ArrayList();
			if (settingList["NotifyedMailNotNotify"] != null && settingList["NotifyedMailNotNotify"].ToString().Equals(true.ToString()))
			{
				notifyMailInfos = notifyDialog.GetNofityMailInfos();
			}

			notifyDialog.DoClear();
			notifyDialog.mainMessageLabel.Text = "メールのチェック中です";
			notifyDialog.mainMessageLabel.Refresh();
			// The popup's controls are disabled for the duration of the check and re-enabled after
			// it.
			notifyDialog.okButton.Enabled = false;
			notifyDialog.mailerButton.Enabled = false;
			notifyDialog.logviewButton.Enabled = false;
			notifyDialog.mailListView.Enabled = false;

			notifyIcon.Icon = checkIcon;
			notifyIcon.Text = "メールチェック中...";

			// One POP3Manager serves every account; only its Account and MailFilterManager are
			// switched.
			POP3Manager pop3Manager = new POP3Manager();
			int notifyCount = 0;
			int notNotifyCount = 0;
			int deleteCount = 0;
			int keepCount = 0;
			bool isError = false;
			String errorMessage = "";
			// Stays true only if every account that had mail had all of it deleted; accounts with
			// no mail leave it unchanged.
			bool allFiltered = true;
			bool errorDialog = false;
			try
			{
				bool deleteMailNotNotify = false;
				if (settingList["DeleteMailNotNotify"] != null)
				{
					deleteMailNotNotify = settingList["DeleteMailNotNotify"].ToString().Equals(true.ToString());
				}
				if (settingList["ErrorDialog"] != null)
				{
					errorDialog = settingList["ErrorDialog"].ToString().Equals(true.ToString());
				}
				AccountManager accountManager = new AccountManager();
				// Mail Check
				ArrayList accountList = accountManager.GetAccountList();
				// Index i also selects the account's filter manager, so the account order and the
				// filter manager order must match.
				for (int i = 0; i < accountList.Count; i++)
				{
					notifyIcon.Icon = checkIcon;

					Account account = (Account)accountList[i];
					try
					{
						// Unused accounts are not connected, but the finally block still calls
						// DoDisConnect for them.
						if (account.IsUse)
						{
							pop3Manager.Account = account;

							notifyIcon.Text = "("+account.DisplayName+") サーバ接続中...";
							notifyDialog.mainMessageLabel.Text = notifyIcon.Text;
							notifyDialog.mainMessageLabel.Refresh();
							pop3Manager.DoConnect();
							notifyIcon.Text = "("+account.DisplayName+") 認証中...";
							notifyDialog.mainMessageLabel.Text = notifyIcon.Text;
							notifyDialog.mainMessageLabel.Refresh();
							// APOP or plain login is chosen per account.
							if (account.IsAPOP)
							{
								pop3Manager.DoAPOPLogin();
							}
							else
							{
								pop3Manager.DoLogin();
							}
							notifyIcon.Text = "("+account.DisplayName+") メール一覧取得中...";
							notifyDialog.mainMessageLabel.Text = notifyIcon.Text;
							notifyDialog.mainMessageLabel.Refresh();
							ArrayList mailInfoList = pop3Manager.DoList();
							if (mailInfoList.Count > 0)
							{
								notifyIcon.Text = "("+account.DisplayName+") メール受信中("+mailInfoList.Count+"通)";
								notifyDialog.mainMessageLabel.Text = notifyIcon.Text;
								notifyDialog.mainMessageLabel.Refresh();
								notifyIcon.Text = "("+account.DisplayName+") フィルタ処理中("+mailInfoList.Count+"通)";
								pop3Manager.MailFilterManager = accountManager.GetMailFilterManager(i);
								ArrayList mailFilterList = pop3Manager.DoMailFilter(mailInfoList, deleteingMailInfos, notifyMailInfos);
								// DoMailFilter's result is read by position: 0 notify, 1 not
								// notified, 2 delete, 3 keep.
								ArrayList notifyMailInfoList = (ArrayList)mailFilterList[0];
								ArrayList notNotifyMailInfoList = (ArrayList)mailFilterList[1];
								ArrayList deleteMailInfoList = (ArrayList)mailFilterList[2];
								ArrayList keepMailInfoList = (ArrayList)mailFilterList[3];
								int nlist = notifyMailInfoList.Count;
								int nnlist = notNotifyMailInfoList.Count;
								int ndlist = deleteMailInfoList.Count;
								int nklist = keepMailInfoList.Count;
								// Kept mails count as notified in notifyCount and are also tallied
								// in keepCount. That lets the auto-popup test below subtract them.
								// For example, 3 notify and 2 keep give notifyCount = 5 and
								// keepCount = 2, so notifyCount - keepCount = 3.
								notifyCount += nlist + nklist;
								notNotifyCount += nnlist;
								deleteCount += ndlist;
								keepCount += nklist;
								if (deleteMailInfoList.Count > 0)
								{
									notifyDialog.mainMessageLabel.Text = notifyIcon.Text;
									notifyDialog.mainMessageLabel.Refresh();
									for (int j = 0; j < deleteMailInfoList.Count; j++)
									{
										MailInfo mailInfo = (MailInfo)deleteMailInfoList[j];
										pop3Manager.DoDeleteAndLog(mailInfo.MailNo, mailInfo.FilterCondition);
										// The counter shows the zero-based index, so three
										// deletions display 0/3, 1/3 and 2/3.
										notifyIcon.Text = "("+account.DisplayName+") メール削除中("+j+"/"+deleteMailInfoList.Count+")";
									}
								}
								#region ダイアログにメール設定情報を格納
								// The dialog receives the whole four-list result for this account.
								notifyDialog.AddMailInfosList(account, mailFilterList);
								#endregion
								// Only notify mails, not kept ones, trigger the account's sound.
								if (nlist > 0 && account.IsSoundPlay)
								{
									new SoundPlayer().Play4Sound(account.SoundFilePath);
								}
								// One mail left undeleted in any account is enough to clear
								// allFiltered.
								if (mailInfoList.Count != deleteMailInfoList.Count)
								{
									allFiltered = false;
								}
								// Only the outer four-slot list is cleared; the inner lists handed
								// to the dialog are not touched here.
								mailFilterList.Clear();
								mailFilterList.TrimToSize();
								mailFilterList = null;
								pop3Manager.MailFilterManager = null;
							}

							notifyIcon.Text = "("+account.DisplayName+") サーバ接続を切断中...";
							notifyDialog.mainMessageLabel.Text = notifyIcon.Text;
							notifyDialog.mainMessageLabel.Refresh();
							// QUIT ends the session; DoDisConnect in the finally block then runs
							// for every account, failed ones included, and its errors are ignored.
							pop3Manager.DoQuit();
							mailInfoList.Clear();
							mailInfoList.TrimToSize();
							mailInfoList = null;
						}
					}
					catch (Exception ex)
					{
						// A failing account shows an optional dialog and is recorded, and the loop
						// then goes on with the next account.
						if (errorDialog)
						{
							// ShowInTaskbar is set before Visible so MainForm_VisibleChanged does
							// not hide the form again; this gives the MessageBox a visible owner,
							// and the steps are undone in reverse afterwards.
							this.ShowInTaskbar = true;
							this.Visible = true;
							this.TopMost = true;
							MessageBox.Show(this, "("+account.DisplayName+") "+ex.Message+Environment.NewLine+ex.StackTrace, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
							Focus();
							this.ShowInTaskbar = false;
							this.Visible = false;
							this.TopMost = false;
						}
						isError = true;
						if (errorMessage.Length > 0)
						{
							errorMessage += " / ";
						}
						// Messages are joined with " / ", so failing accounts A and B give
						// "(A)サーバ接続に失敗 / (B)サーバ接続に失敗".
						errorMessage += "("+account.DisplayName+")サーバ接続に失敗";
					}
					finally
					{
						try
						{
							pop3Manager.DoDisConnect();
						}
						catch (Exception)
						{
						}
					}
				}

				DateTime dati = DateTime.Now;
				notifyIcon.Text = "通知 "+notifyCount+"/非通知 "+notNotifyCount+"/削除 "+deleteCount+" \""+dati.ToString("HH:mm:ss")+"\"";
				// Any mail at all, whether notified, not notified or deleted, shows the count
				// labels, even when notifyCount is 0.
				if ((notifyCount+notNotifyCount+deleteCount) > 0)
				{
					if (notifyCount > 0)
					{
						notifyDialog.mainMessageLabel.Text = "新着通知メールがあります ("+dati.ToString("HH:mm:ss")+")";
					}
					else
					{
						notifyDialog.mainMessageLabel.Text = "新着通知メールはありません ("+dati.ToString("HH:mm:ss")+")";
					}
					notifyDialog.notifyLabel.Visible = true;
					notifyDialog.notifyCountLabel.Visible = true;
					notifyDialog.notifyCountLabel.Text = notifyCount+"通";
					notifyDialog.notNotifyLabel.Visible = true;
					notifyDialog.notNotifyCountLabel.Visible = true;
					notifyDialog.notNotifyCountLabel.Text = notNotifyCount+"通";
					notifyDialog.deleteLabel.Visible = true;
					notifyDialog.deleteCountLabel.Visible = true;
					notifyDialog.deleteCountLabel.Text = deleteCount+"通";
					// Icon priority: error first, then the default icon when DeleteMailNotNotify
					// is on and all mail was deleted, otherwise the new-mail icon.
					if (isError)
					{
						notifyIcon.Icon = errorIcon;
						notifyDialog.subMessageLabel.Visible = true;
						notifyDialog.subMessageLabel.Text = "エラー内容: "+errorMessage;
					}
					else if (deleteMailNotNotify && allFiltered)
					{
						notifyIcon.Icon = defualtIcon;
					}
					else
					{
						notifyIcon.Icon = mailIcon;
					}
				}
				else
				{
					if (isError)
					{
						notifyIcon.Icon = errorIcon;
						notifyDialog.subMessageLabel.Visible = true;
						notifyDialog.subMessageLabel.Text = "エラー内容: "+errorMessage;
					}
					else
					{
						notifyIcon.Icon = defualtIcon;
					}
					notifyDialog.mainMessageLabel.Text = "新着通知メールはありません ("+dati.ToString("HH:mm:ss")+")";
					notifyDialog.notifyLabel.Visible = false;
					notifyDialog.notifyCountLabel.Visible = false;
					notifyDialog.notNotifyLabel.Visible = false;
					notifyDialog.notNotifyCountLabel.Visible = false;
					notifyDialog.deleteLabel.Visible = false;
					notifyDialog.deleteCountLabel.Visible = false;
				}
				accountManager = null;
			}
			catch (Exception ex)
			{
				// Errors outside the per-account handler, such as from GetAccountList, replace the
				// whole result with the error state.
				DoCheckErrorSetting();
				if (errorDialog)
				{
					this.ShowInTaskbar = true;
					this.Visible = true;
					this.TopMost = true;
					MessageBox.Show(this, ex.Message+Environment.NewLine+ex.StackTrace, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					Focus();
					this.ShowInTaskbar = false;
					this.Visible = false;
					this.TopMost = false;
				}
				isError = true;
			}
			finally
			{
				pop3Manager = null;
			}

			notifyDialog.okButton.Enabled = true;
			// An empty MailerPath leaves the mailer button disabled.
			notifyDialog.mailerButton.Enabled = settingList["MailerPath"].ToString().Length > 0;
			notifyDialog.logviewButton.Enabled = true;
			notifyDialog.mailListView.Enabled = true;

			// A manual check always opens the popup; a timed check opens it only when there is new
			// mail to notify and PopupAtReceive is True.
			if (isConfirm)
			{
				DoShowPopup();
			}
			else
			{
				// Kept mails are subtracted so that kept mails alone cause no popup: 3 notify plus
				// 2 kept gives 5 - 2 = 3 and pops up, while 0 plus 2 gives 0 and does not.
				if (notifyCount-keepCount > 0)
				{
					if (settingList["PopupAtReceive"].ToString().Equals(true.ToString()))
					{
						DoShowPopup();
					}
					else
					{
						// Without a popup the menu is re-enabled here; with one it stays disabled
						// until NotifyDialogHid.
						DoContextMenuEnable();
					}
				}
				else
				{
					DoContextMenuEnable();
				}
			}

			// Restarting makes the next interval count from now.
			checkTimer.Start();
		}
		/// <summary>
		/// Used by the outer catch of DoMailCheck; it hides the count labels and shows the error
		/// text and icon.
		/// </summary>
		private void DoCheckErrorSetting()
		{
			notifyIcon.Icon = errorIcon;
			notifyIcon.Text = "メールチェック中にエラーが発生しました";
			notifyDialog.mainMessageLabel.Text = "メールチェック中にエラーが発生しました";
			notifyDialog.notifyLabel.Visible = false;
			notifyDialog.notifyCountLabel.Visible = false;
			notifyDialog.notNotifyLabel.Visible = false;
			notifyDialog.notNotifyCountLabel.Visible = false;
			notifyDialog.deleteLabel.Visible = false;
			notifyDialog.deleteCountLabel.Visible = false;
		}
		internal void DoMailerLaunch()
		{
			System.Diagnostics.Process process = null;
			try
			{
				process = new System.Diagnostics.Process();
				// Runs MailerPath directly, without the shell, so it must name an executable; any
				// failure shows a warning instead of throwing.
				process.StartInfo.FileName = settingList["MailerPath"].ToString();
				process.StartInfo.CreateNoWindow = true;
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.RedirectStandardError = false;
				process.StartInfo.RedirectStandardOutput = false;
				process.Start();
			}
			catch (Exception)
			{
				this.ShowInTaskbar = true;
				this.Visible = true;
				this.TopMost = true;
				MessageBox.Show(this, "メーラーの起動に失敗しました。", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				Focus();
				this.ShowInTaskbar = false;
				this.Visible = false;
				this.TopMost = false;
			}
			finally
			{
				try
				{
					// Close releases only the Process object; the started program keeps running.
					process.Close();
					process = null;
				}
				catch (Exception)
				{
				}
			}

			DoMemoryDispose();
		}
		/// <summary>
		/// Returns silently when the popup or the mail list is already shown, so at most one of
		/// them is brought up this way.
		/// </summary>
		private void DoShowPopup()
		{
			if (notifyDialog.Visible)
			{
				return;
			}
			if (mailListDialog != null && mailListDialog.Visible)
			{
				return;
			}
			DoContextMenuDisable();
			popupTimer.Stop();
			if (settingList["AutoHidePopup"].ToString().Equals(true.ToString()))
			{
				// Seconds to milliseconds: a setting of 10 gives 10000.
				popupTimer.Interval = int.Parse(settingList["AutoHidePopupSec"].ToString())*1000;
				popupTimer.Start();
			}
			notifyDialog.okButton.Enabled = true;
			if (settingList["MailerPath"].ToString().Length > 0)
			{
				notifyDialog.mailerButton.Enabled = true;
			}
			notifyDialog.logviewButton.Enabled = true;
			notifyDialog.mailListView.Enabled = true;
			// TopMost on and then off brings the popup to the front without keeping it above other
			// windows.
			notifyDialog.TopMost = true;
			notifyDialog.Show();
			notifyDialog.TopMost = false;
		}
		private void checkTimer_Tick(object sender, System.EventArgs e)
		{
			// No check runs while the mail list or settings dialog is open; the timer is restarted
			// instead, putting the check off by a full interval.
			checkTimer.Stop();
			if (mailListDialog == null && !isSetting)
			{
				DoMailCheck(false);
			}
			else
			{
				checkTimer.Start();
			}
		}
		private void popupTimer_Tick(object sender, System.EventArgs e)
		{
			NotifyDialogHid();
		}
		internal void NotifyDialogHid()
		{
			// Ends the auto-hide timer, hides the popup, re-enables the menu and resets the icon,
			// whether the timer or another caller triggered it.
			popupTimer.Stop();
			notifyDialog.Hide();
			DoContextMenuEnable();
			notifyIcon.Icon = defualtIcon;
			DoMemoryDispose();
		}
		private void DoContextMenuEnable()
		{
			// Nothing is enabled while the popup, settings, mail list or about box is open; each
			// of those paths calls this again when it closes.
			if (
				!notifyDialog.Visible &&
				!isSetting &&
				mailListDialog == null &&
				aboutDialog == null
				)
			{
				confirmMenuItem.Enabled = true;
				checkMenuItem.Enabled = true;
				settingMenuItem.Enabled = true;
				// The mailer item is only turned on here; turning it off happens in
				// DoContextMenuDisable and MainForm_Load.
				if (settingList["MailerPath"].ToString().Length > 0)
				{
					mailerMenuItem.Enabled = true;
				}
				mailListMenuItem.Enabled = true;
				aboutMenuItem.Enabled = true;
				exitMenuItem.Enabled = true;
				exitMenuItem.Enabled = true;
				logMenuItem.Enabled = true;
			}
		}
		private void DoContextMenuDisable()
		{
			confirmMenuItem.Enabled = false;
			checkMenuItem.Enabled = false;
			settingMenuItem.Enabled = false;
			mailerMenuItem.Enabled = false;
			mailListMenuItem.Enabled = false;
			aboutMenuItem.Enabled = false;
			exitMenuItem.Enabled = false;
			logMenuItem.Enabled = false;
		}
		private void DoMemoryDispose()
		{
			// Setting Visible raises MainForm_VisibleChanged, which minimizes and hides the form
			// again while ShowInTaskbar is false, so the net effect is a brief show, minimize and
			// hide.
			this.WindowState = FormWindowState.Normal;
			this.Visible = true;
		}
		private void notifyIcon_DoubleClick(object sender, System.EventArgs e)
		{
			// ShowInTaskbar is true only while this form is showing a message box; double clicks
			// are ignored then.
			if (this.ShowInTaskbar)
			{
				return;
			}
			DoShowPopup();
			notifyDialog.Focus();
		}

		private void MainForm_VisibleChanged(object sender, System.EventArgs e)
		{
			// Keeps the form hidden unless an error path has set ShowInTaskbar first.
			if (this.Visible && !this.ShowInTaskbar)
			{
				this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
				this.Visible = false;
			}
		}
		#endregion

		#region メール一覧取得
		internal void ShowMailList()
		{
			// Only one mail list at a time; MailListDialogHid clears the field.
			if (mailListDialog != null)
			{
				return;
			}
			AccountManager accountManager = new AccountManager();
			ArrayList accountList = accountManager.GetAccountList();
			if (accountList.Count > 0)
			{
				DoContextMenuDisable();
				mailListDialog = new MailListDialog();
				if (settingList["MailerPath"].ToString().Length > 0)
				{
					mailListDialog.mailerButton.Enabled = true;
				}
				else
				{
					mailListDialog.mailerButton.Enabled = false;
				}
				// Shown modeless; the field stays set until MailListDialogHid, which holds off
				// both timed checks and menu re-enabling.
				mailListDialog.AccountList = accountList;
				mailListDialog.MailFilterManagerList = accountManager.GetMailFilterManagerList();
				mailListDialog.TopMost = true;
				mailListDialog.Show();
				mailListDialog.Focus();
				mailListDialog.TopMost = false;
			}
			else
			{
				// With no accounts only a warning is shown, and the menu is left as it was.
				MessageBox.Show("アカウントが設定されていません", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
		internal void MailListDialogHid()
		{
			// Expects mailListDialog to be set; it disposes the dialog and clears the field before
			// the menu check.
			mailListDialog.Dispose();
			mailListDialog = null;
			DoContextMenuEnable();
			DoMemoryDispose();
		}
		#endregion

		#region ログビュワー
		internal void DoLogViewerLaunch()
		{
			System.Diagnostics.Process process = null;
			try
			{
				process = new System.Diagnostics.Process();
				process.StartInfo.FileName = Application.StartupPath+System.IO.Path.DirectorySeparatorChar+"LogViewer.exe";
				DateTime dati = DateTime.Today;
				// Passes today's deletion log, LOGS/delete_ followed by the date as yyyyMMdd and
				// .log, in quotes so the startup path may contain spaces.
				process.StartInfo.Arguments = "\""+Application.StartupPath+System.IO.Path.DirectorySeparatorChar+"LOGS"+System.IO.Path.DirectorySeparatorChar+"delete_"+dati.ToString("yyyyMMdd")+".log\"";
				process.StartInfo.CreateNoWindow = true;
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.RedirectStandardError = false;
				process.StartInfo.RedirectStandardOutput = false;
				process.Start();
			}
			catch (Exception)
			{
				this.ShowInTaskbar = true;
				this.Visible = true;
				this.TopMost = true;
				MessageBox.Show(this, "LogViewerの起動に失敗しました。", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				Focus();
				this.ShowInTaskbar = false;
				this.Visible = false;
				this.TopMost = false;
			}
			finally
			{
				try
				{
					process.Close();
					process = null;
				}
				catch (Exception)
				{
				}
			}
			DoMemoryDispose();
		}
		private void logMenuItem_Click(object sender, System.EventArgs e)
		{
			DoLogViewerLaunch();
		}
		#endregion

		private void notifyIcon_Click(object sender, System.EventArgs e)
		{
			// While a message box is up, flipping TopMost brings the form and its box to the
			// front.
			if (this.ShowInTaskbar)
			{
				this.TopMost = true;
				this.TopMost = false;
				return;
			}
			if (notifyDialog.Visible)
			{
				notifyDialog.TopMost = true;
				notifyDialog.Focus();
				notifyDialog.TopMost = false;
			}
			else if (mailListDialog != null && mailListDialog.Visible)
			{
				mailListDialog.TopMost = true;
				mailListDialog.Focus();
				mailListDialog.TopMost = false;
			}
			// Any click resets the tray icon to the default one.
			notifyIcon.Icon = defualtIcon;
		}

		private void MainForm_Load(object sender, System.EventArgs e)
		{
			// Under Mono a change of ShowInTaskbar recreates the handle and raises Load again.
			this.Load -= new System.EventHandler(this.MainForm_Load);
			// Any exception not handled inside ends in the outer catch, which shows a message and
			// disposes the form.
			try
			{
				Hashtable hash = new Hashtable();
				IResourceReader resourceReader = null;
				try
				{
					resourceReader = new ResourceReader(Application.StartupPath+System.IO.Path.DirectorySeparatorChar
						+MAIN_RESOURCE_FILE);
					IDictionaryEnumerator n = resourceReader.GetEnumerator();
					while (n.MoveNext())
					{
						string val = n.Value.ToString();
						// Same carriage-return rule as DoSettingRead; separators are not collapsed
						// here, because this file holds no paths.
						if (val.Equals("\r"))
						{
							val = "";
						}
						hash.Add(n.Key, val);
					}
				}
				catch (Exception)
				{
					// Without a readable layout file start-up stops, and Dispose(true) ends the
					// form.
					MessageBox.Show("設定ファイルの読込中にエラーが発生しました。", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					Dispose(true);
					return;
				}
				finally
				{
					if (resourceReader != null)
					{
						try
						{
							resourceReader.Close();
							resourceReader = null;
						}
						catch (Exception)
						{
						}
					}
				}
				if (!H_L)
				{
					// A missing "l" key stops start-up after the message and sets settingList to
					// null without disposing.
					if ((String)hash["l"] == null)
					{
						MessageBox.Show("起動制限日数を超えました。\nライセンスを購入して下さい。", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
						settingList = null;
						return;
					}
					DateTime date = DateTime.Today;
					L_D = int.Parse((String)hash["l"].ToString());
					if (L_D < 0)
					{
						// First start: today as a yyyyMMdd integer times 24 becomes the stored
						// value, and Dispose saves it under "l".
						L_D = int.Parse(date.ToString("yyyyMMdd"))*24;
					}
					else
					{
						// Reverses that encoding: division by 24 gives the yyyyMMdd integer,
						// division by 10000 the year, the next two digits the month and the last
						// two the day.
						int il = L_D/24;
						int ya = (int)(il/10000);
						il = il-ya*10000;
						int tu = (int)(il/100);
						il = il-tu*100;
						int hi = il;
						DateTime first = new DateTime(ya, tu, hi);
						GregorianCalendar calendar = new GregorianCalendar();
						// The program runs on the start day and on each of the L_C days after it;
						// a later day shows the message and disposes.
						DateTime last = (DateTime)calendar.AddDays(first, L_C);
						if (date.CompareTo(last) > 0)
						{
							MessageBox.Show("起動制限日数を超えました。\nライセンスを購入して下さい。", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
							Dispose(true);
							return;
						}
					}
				}
				try
				{
					// Missing or unparsable size keys are ignored, and the designer size stays.
					notifyDialog.Width = int.Parse(hash["width"].ToString());
					notifyDialog.Height = int.Parse(hash["height"].ToString());
					// Set again at the popup's Load, after Mono has scaled it to its font, so the
					// saved size is not scaled again on every start.
					Size savedSize = notifyDialog.Size;
					notifyDialog.Load += delegate { notifyDialog.Size = savedSize; };
				}
				catch (Exception)
				{
				}
				for (int i = 0; i < notifyDialog.mailListView.Columns.Count; i++)
				{
					try
					{
						// Missing column keys keep the designer width; unparsable ones are
						// skipped.
						string val = (String)hash["popupColumnWidth"+i];
						if (val != null)
						{
							notifyDialog.mailListView.Columns[i].Width = int.Parse(val);
						}
					}
					catch (Exception)
					{
					}
				}
				// A failure here falls to the outer catch, which shows a message and disposes.
				DoSettingRead();
				try
				{
					String iconPath = Application.StartupPath+System.IO.Path.DirectorySeparatorChar+"icons"+System.IO.Path.DirectorySeparatorChar;
					// All four icons must load; any failure ends start-up.
					defualtIcon = new Icon(iconPath+"default.ico");
					mailIcon = new Icon(iconPath+"notify.ico");
					checkIcon = new Icon(iconPath+"check.ico");
					errorIcon = new Icon(iconPath+"error.ico");
					iconPath = null;
				}
				catch (Exception)
				{
					MessageBox.Show("アイコンの読込中にエラーが発生しました", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					Dispose(true);
					return;
				}
				if (settingList["MailerPath"].ToString().Length > 0)
				{
					mailerMenuItem.Enabled = true;
					notifyDialog.mailerButton.Enabled = true;
				}
				else
				{
					mailerMenuItem.Enabled = false;
					notifyDialog.mailerButton.Enabled = false;
				}
				// タイマー設定処理
				checkTimer.Interval = int.Parse(settingList["TimerIntervalMin"].ToString())*60000;
				// 初回：メールチェック／非チェック処理
				if (settingList["CheckAtLaunch"].ToString().Equals(true.ToString()))
				{
					// The first check starts checkTimer at its end; the else branch starts the
					// timer directly.
					DoMailCheck(false);
				}
				else
				{
					notifyIcon.Icon = defualtIcon;
					notifyIcon.Text = "メールチェック未実行";
					notifyDialog.mainMessageLabel.Text = notifyIcon.Text;
					checkTimer.Start();
				}
			}
			catch (Exception)
			{
				MessageBox.Show("設定ファイル読込中にエラーが発生しました。", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				Dispose(true);
				return;
			}
		}

		/// <summary>
		/// Opening the menu while a dialog is visible brings that dialog to the front; the menu
		/// items are disabled in that state anyway.
		/// </summary>
		private void iconContextMenu_Popup(object sender, System.EventArgs e)
		{
			if (notifyDialog.Visible)
			{
				notifyDialog.TopMost = true;
				notifyDialog.Focus();
				notifyDialog.TopMost = false;
				return;
			}
			if (mailListDialog != null && mailListDialog.Visible)
			{
				mailListDialog.TopMost = true;
				mailListDialog.Focus();
				mailListDialog.TopMost = false;
			}
		}

		#region 設定
		internal void DoSetting()
		{
			try
			{
				DoContextMenuDisable();
				// The settings dialog is modeless; isSetting stays true until
				// SettingDialog_Closed, holding off timed checks and menu re-enabling.
				isSetting = true;
				SettingDialog settingDialog = new SettingDialog();
				// The same Hashtable reference is handed over, and SettingDialog_Closed later
				// writes settingList itself, not a list taken from the dialog.
				settingDialog.SettingList = settingList;
				settingDialog.AccountList = getAccountList();
				settingDialog.MailFilterManagerList = getMailFilterManagerList();
				settingDialog.Closed += new EventHandler(SettingDialog_Closed);
				settingDialog.TopMost = true;
				settingDialog.Show();
				settingDialog.TopMost = false;
			}
			catch (Exception ex)
			{
				// On failure the flag and the menu are restored, so the program is not left stuck
				// in settings mode.
				MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				isSetting = false;
				DoContextMenuEnable();
			}
		}
		private void SettingDialog_Closed(object o, System.EventArgs args) 
		{
			SettingDialog settingDialog = (SettingDialog)o;
			// Files are written and the timer interval reloaded only when OK was clicked.
			if (settingDialog.IsOKButtonClicked)
			{
				DoSettingWrite();
				DoAccountSettingWrite(settingDialog.AccountList, settingDialog.MailFilterManagerList);
				if (settingList["MailerPath"].ToString().Length > 0)
				{
					notifyDialog.mailerButton.Enabled = true;
				}
				else
				{
					notifyDialog.mailerButton.Enabled = false;
				}
				checkTimer.Stop();
				// The new interval is in minutes; restarting makes it count from now.
				checkTimer.Interval = int.Parse(settingList["TimerIntervalMin"].ToString())*60000;
				checkTimer.Start();
			}
			settingDialog.Dispose();
			settingDialog = null;
			// Cleared before DoContextMenuEnable, which checks this flag.
			isSetting = false;
			DoContextMenuEnable();
			DoMemoryDispose();
		}
		#endregion

	}
}
