/*
 * Shows the mails from a check as rows of a sortable list, lets the user mark rows for deletion or
 * open their details, and gives the marked rows and the notify rows back as MailInfo lists.
 * AddMailInfosList adds one account's lists through SetMailList, and rows accumulate until DoClear
 * empties the list and resets the sort. The comparer set as the ListView sorter shares its column
 * and direction with sortedColumIndex and columAscending, and both must change together. Buttons,
 * closing and most menu items go through MainForm.MainOwnerForm, while the check menu item uses
 * the instance given through ParentMainForm.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Encoding = System.Text.Encoding;

namespace com.ZensaRo.MailCheckIt
{
	/// <summary>
	/// NotifyDialog の概略の説明です。
	/// </summary>
	internal class NotifyDialog : System.Windows.Forms.Form
	{
		internal Button mailerButton;
		internal Button okButton;
		internal System.Windows.Forms.Panel mainMessagePanel;
		internal System.Windows.Forms.Label notifyLabel;
		internal System.Windows.Forms.Label notNotifyLabel;
		internal System.Windows.Forms.Label notifyCountLabel;
		internal System.Windows.Forms.Label notNotifyCountLabel;
		internal System.Windows.Forms.Label deleteCountLabel;
		internal System.Windows.Forms.Label deleteLabel;
		internal System.Windows.Forms.Label mainMessageLabel;
		internal System.Windows.Forms.ListView mailListView;
		private System.Windows.Forms.ColumnHeader stateColumnHeader;
		private System.Windows.Forms.ColumnHeader fromColumnHeader;
		private System.Windows.Forms.ColumnHeader subjectColumnHeader;
		private System.Windows.Forms.ColumnHeader toColumnHeader;
		private System.Windows.Forms.ColumnHeader sizeColumnHeader;
		private System.Windows.Forms.ColumnHeader dateColumnHeader;
		private System.Windows.Forms.ColumnHeader delColumnHeader;
		private System.Windows.Forms.ColumnHeader fileColumnHeader;
		private System.ComponentModel.IContainer components;

		private ImageList imageList;
		/// <summary>
		/// Also serves as the ListView's sorter, so its current column and direction decide where
		/// every added row goes and how Sort orders the rows.
		/// </summary>
		private ListViewColumComparer listViewColumComparer = new ListViewColumComparer();
		/// <summary>
		/// Column and direction of the last sort; they start at column 0 ascending, the same state
		/// DoClear restores.
		/// </summary>
		private int sortedColumIndex = 0;
		private bool columAscending = true;
		private ArrayList mailInfosListList = new ArrayList();
		private System.Windows.Forms.ContextMenu listContextMenu;
		private System.Windows.Forms.MenuItem deleteOnMenuItem;
		private System.Windows.Forms.MenuItem deleteOffMenuItem;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem deitailMenuItem;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem selectAllMenuItem;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem logMenuItem;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem checkMenuItem;
		internal System.Windows.Forms.Label subMessageLabel;
		internal System.Windows.Forms.Button logviewButton;

		/// <summary>
		/// Assigned only through ParentMainForm and null until then; only checkMenuItem_Click reads
		/// it.
		/// </summary>
		private MainForm mainform;

		//メッセージに含まれる通知メールの情報を追加
		internal void AddMailInfosList(Account account, ArrayList mailInfosList )
		{
			// Each call appends rows for one account; earlier rows stay until DoClear, so several
			// accounts can share the list.
			SetMailList(account, mailInfosList);
		}

		/// <summary>
		/// Resets the sort tracking and the comparer to column 0 ascending. A later click on
		/// column 0 therefore toggles to descending.
		/// </summary>
		internal void DoClear()
		{
			this.mailListView.Items.Clear();
			this.sortedColumIndex = 0;
			this.columAscending = true;
			this.listViewColumComparer.ColumIndex = 0;
			this.listViewColumComparer.IsAscending = true;

			// The main message becomes empty rather than the designer's no-new-mail text, and
			// every count label is hidden, so whoever fills the dialog next must set them again.
			this.mainMessageLabel.Text = "";
			this.notifyLabel.Visible = false;
			this.notifyCountLabel.Visible = false;
			this.notNotifyLabel.Visible = false;
			this.notNotifyCountLabel.Visible = false;
			this.deleteLabel.Visible = false;
			this.deleteCountLabel.Visible = false;
			this.subMessageLabel.Visible = false;
		}
		
		/// <summary>
		/// Write-only: there is no getter, so the stored form is reachable only inside this class.
		/// </summary>
		internal MainForm ParentMainForm
		{
			set
			{
				mainform = value;
			}
		}
		internal NotifyDialog()
		{
			InitializeComponent();

			// The title is the product name from the assembly, not a fixed string.
			this.Text = Application.ProductName;
			// Assigning the sorter makes the ListView sort on every insert with the comparer's
			// current column and direction.
			mailListView.ListViewItemSorter = listViewColumComparer;
		}

		protected override void Dispose( bool disposing )
		{
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(NotifyDialog));
			this.notifyLabel = new System.Windows.Forms.Label();
			this.mailerButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.logviewButton = new System.Windows.Forms.Button();
			this.notNotifyLabel = new System.Windows.Forms.Label();
			this.notifyCountLabel = new System.Windows.Forms.Label();
			this.notNotifyCountLabel = new System.Windows.Forms.Label();
			this.mainMessagePanel = new System.Windows.Forms.Panel();
			this.subMessageLabel = new System.Windows.Forms.Label();
			this.deleteCountLabel = new System.Windows.Forms.Label();
			this.deleteLabel = new System.Windows.Forms.Label();
			this.mainMessageLabel = new System.Windows.Forms.Label();
			this.mailListView = new System.Windows.Forms.ListView();
			this.delColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.toColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.stateColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.fileColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.subjectColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.fromColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.dateColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.sizeColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.listContextMenu = new System.Windows.Forms.ContextMenu();
			this.deleteOnMenuItem = new System.Windows.Forms.MenuItem();
			this.deleteOffMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.selectAllMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.deitailMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.checkMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.logMenuItem = new System.Windows.Forms.MenuItem();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.mainMessagePanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// notifyLabel
			// 
			this.notifyLabel.Location = new System.Drawing.Point(32, 16);
			this.notifyLabel.Name = "notifyLabel";
			this.notifyLabel.Size = new System.Drawing.Size(96, 16);
			this.notifyLabel.TabIndex = 1;
			this.notifyLabel.Text = "通知あり  合計";
			this.notifyLabel.Visible = false;
			// 
			// mailerButton
			// 
			this.mailerButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.mailerButton.Enabled = false;
			this.mailerButton.Location = new System.Drawing.Point(344, 40);
			this.mailerButton.Name = "mailerButton";
			this.mailerButton.Size = new System.Drawing.Size(112, 24);
			this.mailerButton.TabIndex = 1;
			this.mailerButton.Text = "メーラーを起動(&M)";
			this.mailerButton.Click += new System.EventHandler(this.mailerButton_Click);
			// 
			// okButton
			// 
			this.okButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.okButton.Location = new System.Drawing.Point(344, 8);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(112, 24);
			this.okButton.TabIndex = 0;
			this.okButton.Text = "確認(&O)";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// logviewButton
			// 
			this.logviewButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.logviewButton.Location = new System.Drawing.Point(344, 72);
			this.logviewButton.Name = "logviewButton";
			this.logviewButton.Size = new System.Drawing.Size(112, 24);
			this.logviewButton.TabIndex = 2;
			this.logviewButton.Text = "ログを表示(&G)";
			this.logviewButton.Click += new System.EventHandler(this.logviewButton_Click);
			// 
			// notNotifyLabel
			// 
			this.notNotifyLabel.Location = new System.Drawing.Point(32, 32);
			this.notNotifyLabel.Name = "notNotifyLabel";
			this.notNotifyLabel.Size = new System.Drawing.Size(96, 16);
			this.notNotifyLabel.TabIndex = 5;
			this.notNotifyLabel.Text = "通知なし 合計";
			this.notNotifyLabel.Visible = false;
			// 
			// notifyCountLabel
			// 
			this.notifyCountLabel.Location = new System.Drawing.Point(136, 16);
			this.notifyCountLabel.Name = "notifyCountLabel";
			this.notifyCountLabel.Size = new System.Drawing.Size(56, 16);
			this.notifyCountLabel.TabIndex = 6;
			this.notifyCountLabel.Text = "0通";
			this.notifyCountLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.notifyCountLabel.Visible = false;
			// 
			// notNotifyCountLabel
			// 
			this.notNotifyCountLabel.Location = new System.Drawing.Point(136, 32);
			this.notNotifyCountLabel.Name = "notNotifyCountLabel";
			this.notNotifyCountLabel.Size = new System.Drawing.Size(56, 16);
			this.notNotifyCountLabel.TabIndex = 7;
			this.notNotifyCountLabel.Text = "0通";
			this.notNotifyCountLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.notNotifyCountLabel.Visible = false;
			// 
			// mainMessagePanel
			// 
			this.mainMessagePanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mainMessagePanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.mainMessagePanel.Controls.Add(this.subMessageLabel);
			this.mainMessagePanel.Controls.Add(this.deleteCountLabel);
			this.mainMessagePanel.Controls.Add(this.deleteLabel);
			this.mainMessagePanel.Controls.Add(this.notifyLabel);
			this.mainMessagePanel.Controls.Add(this.notNotifyLabel);
			this.mainMessagePanel.Controls.Add(this.notNotifyCountLabel);
			this.mainMessagePanel.Controls.Add(this.mainMessageLabel);
			this.mainMessagePanel.Controls.Add(this.notifyCountLabel);
			this.mainMessagePanel.Location = new System.Drawing.Point(8, 8);
			this.mainMessagePanel.Name = "mainMessagePanel";
			this.mainMessagePanel.Size = new System.Drawing.Size(328, 88);
			this.mainMessagePanel.TabIndex = 8;
			// 
			// subMessageLabel
			// 
			this.subMessageLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.subMessageLabel.Location = new System.Drawing.Point(16, 64);
			this.subMessageLabel.Name = "subMessageLabel";
			this.subMessageLabel.Size = new System.Drawing.Size(296, 16);
			this.subMessageLabel.TabIndex = 11;
			// 
			// deleteCountLabel
			// 
			this.deleteCountLabel.Location = new System.Drawing.Point(136, 48);
			this.deleteCountLabel.Name = "deleteCountLabel";
			this.deleteCountLabel.Size = new System.Drawing.Size(56, 16);
			this.deleteCountLabel.TabIndex = 9;
			this.deleteCountLabel.Text = "0通";
			this.deleteCountLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.deleteCountLabel.Visible = false;
			// 
			// deleteLabel
			// 
			this.deleteLabel.Location = new System.Drawing.Point(32, 48);
			this.deleteLabel.Name = "deleteLabel";
			this.deleteLabel.Size = new System.Drawing.Size(96, 16);
			this.deleteLabel.TabIndex = 8;
			this.deleteLabel.Text = "削除\u3000\u3000  合計";
			this.deleteLabel.Visible = false;
			// 
			// mainMessageLabel
			// 
			this.mainMessageLabel.Location = new System.Drawing.Point(8, 0);
			this.mainMessageLabel.Name = "mainMessageLabel";
			this.mainMessageLabel.Size = new System.Drawing.Size(352, 16);
			this.mainMessageLabel.TabIndex = 0;
			this.mainMessageLabel.Text = "新着通知メールはありません";
			// 
			// mailListView
			// 
			this.mailListView.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.mailListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							this.delColumnHeader,
																							this.toColumnHeader,
																							this.stateColumnHeader,
																							this.fileColumnHeader,
																							this.subjectColumnHeader,
																							this.fromColumnHeader,
																							this.dateColumnHeader,
																							this.sizeColumnHeader});
			this.mailListView.ContextMenu = this.listContextMenu;
			this.mailListView.FullRowSelect = true;
			this.mailListView.HideSelection = false;
			this.mailListView.Location = new System.Drawing.Point(0, 104);
			this.mailListView.Name = "mailListView";
			this.mailListView.Size = new System.Drawing.Size(464, 176);
			this.mailListView.SmallImageList = this.imageList;
			this.mailListView.TabIndex = 17;
			this.mailListView.View = System.Windows.Forms.View.Details;
			this.mailListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.mailListView_KeyDown);
			this.mailListView.DoubleClick += new System.EventHandler(this.mailListView_DoubleClick);
			this.mailListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.mailListView_ColumnClick);
			// 
			// delColumnHeader
			// 
			this.delColumnHeader.Text = "削除予約";
			this.delColumnHeader.Width = 20;
			// 
			// toColumnHeader
			// 
			this.toColumnHeader.Text = "アカウント";
			this.toColumnHeader.Width = 56;
			// 
			// stateColumnHeader
			// 
			this.stateColumnHeader.Text = "フィルタ";
			this.stateColumnHeader.Width = 22;
			// 
			// fileColumnHeader
			// 
			this.fileColumnHeader.Text = "添付ファイル";
			this.fileColumnHeader.Width = 20;
			// 
			// subjectColumnHeader
			// 
			this.subjectColumnHeader.Text = "件名";
			this.subjectColumnHeader.Width = 190;
			// 
			// fromColumnHeader
			// 
			this.fromColumnHeader.Text = "差出人";
			this.fromColumnHeader.Width = 150;
			// 
			// dateColumnHeader
			// 
			this.dateColumnHeader.Text = "日付";
			// 
			// sizeColumnHeader
			// 
			this.sizeColumnHeader.Text = "サイズ";
			this.sizeColumnHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.sizeColumnHeader.Width = 54;
			// 
			// listContextMenu
			// 
			this.listContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							 this.deleteOnMenuItem,
																							 this.deleteOffMenuItem,
																							 this.menuItem1,
																							 this.selectAllMenuItem,
																							 this.menuItem2,
																							 this.deitailMenuItem,
																							 this.menuItem4,
																							 this.checkMenuItem,
																							 this.menuItem3,
																							 this.logMenuItem});
			this.listContextMenu.Popup += new System.EventHandler(this.listContextMenu_Popup);
			// 
			// deleteOnMenuItem
			// 
			this.deleteOnMenuItem.Index = 0;
			this.deleteOnMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
			this.deleteOnMenuItem.Text = "削除予約(&N)";
			this.deleteOnMenuItem.Click += new System.EventHandler(this.deleteOnMenuItem_Click);
			// 
			// deleteOffMenuItem
			// 
			this.deleteOffMenuItem.Index = 1;
			this.deleteOffMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
			this.deleteOffMenuItem.Text = "削除予約解除（&F)";
			this.deleteOffMenuItem.Click += new System.EventHandler(this.deleteOffMenuItem_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 2;
			this.menuItem1.Text = "-";
			// 
			// selectAllMenuItem
			// 
			this.selectAllMenuItem.Index = 3;
			this.selectAllMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
			this.selectAllMenuItem.Text = "すべて選択(&A)";
			this.selectAllMenuItem.Click += new System.EventHandler(this.selectAllMenuItem_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 4;
			this.menuItem2.Text = "-";
			// 
			// deitailMenuItem
			// 
			this.deitailMenuItem.Index = 5;
			this.deitailMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlD;
			this.deitailMenuItem.Text = "詳細(&D)";
			this.deitailMenuItem.Click += new System.EventHandler(this.deitailMenuItem_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 6;
			this.menuItem4.Text = "-";
			// 
			// checkMenuItem
			// 
			this.checkMenuItem.Index = 7;
			this.checkMenuItem.Text = "今すぐチェック(&C)";
			this.checkMenuItem.Click += new System.EventHandler(this.checkMenuItem_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 8;
			this.menuItem3.Text = "-";
			// 
			// logMenuItem
			// 
			this.logMenuItem.Index = 9;
			this.logMenuItem.Text = "ログを表示(&G)";
			this.logMenuItem.Click += new System.EventHandler(this.logMenuItem_Click);
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(14, 14);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Teal;
			// 
			// NotifyDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.okButton;
			this.ClientSize = new System.Drawing.Size(464, 277);
			this.Controls.Add(this.mailListView);
			this.Controls.Add(this.mainMessagePanel);
			this.Controls.Add(this.logviewButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.mailerButton);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "NotifyDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.NotifyDialog_Closing);
			this.VisibleChanged += new System.EventHandler(this.NotifyDialog_VisibleChanged);
			this.mainMessagePanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		
		private void mailerButton_Click(object sender, System.EventArgs e)
		{
			// The mailer is launched before the dialog is hidden.
			MainForm.MainOwnerForm.DoMailerLaunch();			
			MainForm.MainOwnerForm.NotifyDialogHid();
		}

		/// <summary>
		/// okButton is also the form's CancelButton, so pressing Escape reaches this handler as
		/// well.
		/// </summary>
		private void okButton_Click(object sender, System.EventArgs e)
		{
			MainForm.MainOwnerForm.NotifyDialogHid();
		}

		private void logviewButton_Click(object sender, System.EventArgs e)
		{
			// The dialog is hidden before the log viewer starts, so the viewer does not open
			// behind it.
			MainForm.MainOwnerForm.NotifyDialogHid();
			MainForm.MainOwnerForm.DoLogViewerLaunch();
		}

		/// <summary>
		/// Expects at least four ArrayLists of MailInfo and adds them in index order 0, 3, 1, 2.
		/// That order sets the row order until a column sort is applied. Every row starts with
		/// image 0, meaning not marked for deletion.
		/// </summary>
		private void SetMailList(Account account, ArrayList mailInfosList)
		{
			// A list with fewer than four entries, or an entry that is not an ArrayList, throws
			// here or at a later index, and rows from the lists already read stay in the view.
			ArrayList notifyMailInfosList = (ArrayList)mailInfosList[0];

			for(int i=0; i<notifyMailInfosList.Count; i++)
			{
				MailListViewItem item = new MailListViewItem();

				// Every row added by one call refers to the same Account object.
				item.Account = account;
				// Each element must be a MailInfo, or the cast throws InvalidCastException partway
				// through the loop.
				item.MailInfo = (MailInfo)notifyMailInfosList[i];
				item.ImageIndex = 0; 

				mailListView.Items.Add(item);
			}

			notifyMailInfosList = (ArrayList)mailInfosList[3];

			for(int i=0; i<notifyMailInfosList.Count; i++)
			{
				MailListViewItem item = new MailListViewItem();

				item.Account = account;
				item.MailInfo = (MailInfo)notifyMailInfosList[i];
				item.ImageIndex = 0; 

				mailListView.Items.Add(item);
			}


			notifyMailInfosList = (ArrayList)mailInfosList[1];

			for(int i=0; i<notifyMailInfosList.Count; i++)
			{
				MailListViewItem item = new MailListViewItem();

				item.Account = account;
				item.MailInfo = (MailInfo)notifyMailInfosList[i];
				item.ImageIndex = 0; 

				mailListView.Items.Add(item);
			}

			notifyMailInfosList = (ArrayList)mailInfosList[2];

			for(int i=0; i<notifyMailInfosList.Count; i++)
			{
				MailListViewItem item = new MailListViewItem();

				item.Account = account;
				item.MailInfo = (MailInfo)notifyMailInfosList[i];
				item.ImageIndex = 0; 

				mailListView.Items.Add(item);
			}
		}
		
		/// <summary>
		/// Clicking the column already sorted flips the direction. Clicking a new column always
		/// starts ascending. The comparer and sortedColumIndex/columAscending must be kept in step,
		/// because the comparer alone does not know which column was last sorted.
		/// </summary>
		private void mailListView_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// The column is set on every click; only the direction depends on whether it matches
			// the last one. Example from the cleared state (column 0, ascending): clicking column
			// 4 sorts it ascending, clicking 4 again gives descending, and clicking 0 next starts
			// ascending again.
			listViewColumComparer.ColumIndex = e.Column;
			
			if( this.sortedColumIndex != e.Column )
			{
				listViewColumComparer.IsAscending = true;
				this.columAscending = true;
			}
			else
			{
				columAscending = !(columAscending);
				listViewColumComparer.IsAscending = columAscending;
			}

			this.sortedColumIndex = e.Column;
			// Sort reorders the rows already present; rows added later are placed by the same
			// comparer settings.
			mailListView.Sort();
		}

		/// <summary>
		/// Opens one detail dialog per selected row. MailInfo is assigned after Show, so the dialog
		/// must accept it while already visible. A failure for one row shows an error box and
		/// continues with the next.
		/// </summary>
		private void mailListView_DoubleClick(object sender, System.EventArgs e)
		{
			// The cast in foreach holds because SetMailList adds only MailListViewItem rows. With
			// nothing selected, nothing opens.
			foreach( MailListViewItem selectedItem in this.mailListView.SelectedItems )
			{
				try
				{
					MailDetailDialog mailDetailDialog = new MailDetailDialog();
				
					mailDetailDialog.Show();

					mailDetailDialog.MailInfo = selectedItem.MailInfo;
				}
				catch(Exception)
				{
					System.Windows.Forms.MessageBox.Show( this, "メールの詳細表示に失敗しました", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

			}
		}

		private void NotifyDialog_VisibleChanged(object sender, System.EventArgs e)
		{
			// Only hiding is handled; showing the dialog does nothing here.
			if(Visible == false)
			{
				for(int i=0; i<mailListView.Columns.Count; i++)
				{
					mailListView.Columns[i].Width.ToString();
				}

				// When the dialog is hidden, focus goes back to the OK button, so it is the
				// default control the next time the dialog is shown.
				okButton.Focus();
			}
		}

		/// <summary>
		/// Closing goes through the owner's hide handling as well, so closing with the window
		/// button is treated like pressing OK.
		/// </summary>
		private void NotifyDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// e.Cancel is not changed here, so the close itself goes ahead after the owner's hide
			// handling.
			MainForm.MainOwnerForm.NotifyDialogHid();
		}

		/// <summary>
		/// Enter opens details. Delete marks the selected rows for deletion, and Shift+Delete
		/// unmarks them.
		/// </summary>
		private void mailListView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			switch(e.KeyCode)
			{
				case Keys.Enter:
					// The KeyEventArgs is passed on as plain EventArgs; the double-click handler
					// uses neither argument.
					mailListView_DoubleClick(sender, e);
					break;

				case Keys.Delete:
					if( e.Shift )
					{
						deleteOffMenuItem_Click(sender, e);
					}
					else
					{
						deleteOnMenuItem_Click(sender, e);
					}
					break;
			}
		}

		/// <summary>
		/// MailInfo is a reference type here, because IsDoDelete is assigned through the item's
		/// property. Nulling Header and Content therefore clears them on the objects still shown in
		/// the list, and details opened afterwards have no header or content. A mail without a
		/// Message-ID keeps its Header, by which the next check tells it from other mails.
		/// </summary>
		internal ArrayList GetDeleteingMailInfos()
		{
			ArrayList deletingMailInfos = new ArrayList();

			// All rows are scanned, not only the selected ones, so a mark set on any row is
			// collected.
			for(int i=0; i<mailListView.Items.Count; i++)
			{
				MailListViewItem item = (MailListViewItem)mailListView.Items[i];
				
				if( item.MailInfo.IsDoDelete )
				{
					MailInfo clearedMailInfo = item.MailInfo;

					// The key is written in upper case, and a missing key reads as null from the
					// Hashtable.
					if( clearedMailInfo.MailInfoHash[ "MESSAGE-ID" ] != null )
						clearedMailInfo.Header = null;
					// Content is cleared for every collected mail, with or without a Message-ID.
					clearedMailInfo.Content = null;

					deletingMailInfos.Add( clearedMailInfo );
				}
			}

			return deletingMailInfos;
		}

        /// <summary>
        /// Only NOTIFY_MAIL and NOTIFYED_MAIL rows are returned. Like the delete list, this nulls
        /// Header (of a mail with a Message-ID) and Content on the live list objects.
        /// </summary>
        internal ArrayList GetNofityMailInfos()
		{
			ArrayList NotifyMailInfos = new ArrayList();

			for(int i=0; i<mailListView.Items.Count; i++)
			{
				MailListViewItem item = (MailListViewItem)mailListView.Items[i];
				
				// Rows in any other filter state are skipped whatever their delete mark. Calling
				// this after GetDeleteingMailInfos changes nothing extra for rows both collect,
				// since setting an already null Header or Content to null again has no effect.
				if( item.MailInfo.FilterState == MailInfo.NOTIFY_MAIL || item.MailInfo.FilterState == MailInfo.NOTIFYED_MAIL )
				{
					MailInfo clearedMailInfo = item.MailInfo;

					if( clearedMailInfo.MailInfoHash[ "MESSAGE-ID" ] != null )
						clearedMailInfo.Header = null;
					clearedMailInfo.Content = null;

					NotifyMailInfos.Add( clearedMailInfo );
				}
			}
			return NotifyMailInfos;
		}

		/// <summary>
		/// Image index 1 marks a row for deletion and index 0 unmarks it. Keep these in step with
		/// IsDoDelete, since the icon is the only visible sign of the mark.
		/// </summary>
		private void deleteOnMenuItem_Click(object sender, System.EventArgs e)
		{
			foreach( MailListViewItem item in this.mailListView.SelectedItems )
			{
				// The flag lives on the MailInfo the row holds, so GetDeleteingMailInfos sees it
				// even after the list is re-sorted.
				item.MailInfo.IsDoDelete = true;

				item.ImageIndex = 1;
			}
		}
		
		private void deleteOffMenuItem_Click(object sender, System.EventArgs e)
		{
			foreach( MailListViewItem item in this.mailListView.SelectedItems )
			{
				item.MailInfo.IsDoDelete = false;

				item.ImageIndex = 0;
			}
		}

		/// <summary>
		/// Per-row actions are enabled only when something is selected, and Select All only when
		/// the list has rows.
		/// </summary>
		private void listContextMenu_Popup(object sender, System.EventArgs e)
		{
			System.Collections.ICollection item = this.mailListView.SelectedItems;
			// SelectedItems is read as an ICollection only for its Count.
			if(item.Count > 0)
			{
				this.deleteOnMenuItem.Enabled = true;
				this.deleteOffMenuItem.Enabled = true;
				this.deitailMenuItem.Enabled = true;
			}
			else
			{
				this.deleteOnMenuItem.Enabled = false;
				this.deleteOffMenuItem.Enabled = false;
				this.deitailMenuItem.Enabled = false;
			}
			if(mailListView.Items.Count > 0)
			{
				selectAllMenuItem.Enabled = true;
			}
			else
			{
				selectAllMenuItem.Enabled = false;
			}
		}

		private void deitailMenuItem_Click(object sender, System.EventArgs e)
		{
			// Details from the menu follow the same path as a double click, one dialog per
			// selected row.
			mailListView_DoubleClick(sender, e);
		}

		private void selectAllMenuItem_Click(object sender, System.EventArgs e)
		{
			for(int i=0; i<mailListView.Items.Count; i++)
			{
				// Rows are selected one by one; with an empty list the loop does nothing, matching
				// the disabled menu item.
				mailListView.Items[i].Selected = true;
			}
		}

		private void logMenuItem_Click(object sender, System.EventArgs e)
		{
			// Unlike logviewButton, the dialog is not hidden first, so the viewer starts while
			// this dialog stays up.
			MainForm.MainOwnerForm.DoLogViewerLaunch();
		}

		private void checkMenuItem_Click(object sender, System.EventArgs e)
		{
			// Uses the instance set through ParentMainForm, not MainOwnerForm. ParentMainForm must
			// be set before this menu item is clicked, or this throws a NullReferenceException.
			mainform.checkMenuItem_Click(sender, e);
		}
    }
}
