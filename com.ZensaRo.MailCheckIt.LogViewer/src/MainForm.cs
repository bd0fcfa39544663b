/*
 * Loads a mail log text file, splits it into mails shown in a sortable list, and shows the decoded
 * text of the selected mail in a read-only text box. DoFileOpen shows a progress dialog while
 * DoOpenProc reads the file, and DoMailSplit adds one list item per mail. Selecting the first item
 * makes setMailText decode and render that mail and set the enabled state of the menus. The
 * current file's path lives in openFileDialog1.FileName and is reused by save, delete, the title
 * bar and the file watcher. Deleting mails sets isNeedSave, and DoSave writes the remaining mails
 * back in the same separator format. Window and column sizes are read from a resource file at Load
 * and written at Dispose.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Resources;
using System.Diagnostics;
using System.Threading;

namespace com.ZensaRo.MailCheckIt.LogViewer
{
	/// <summary>
	/// MainForm の概要の説明です。
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBarButton openToolBarButton;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem fileMenuItem;
		private System.Windows.Forms.MenuItem openMenuItem;
		private System.Windows.Forms.MenuItem logDeleteMenuItem;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem exitMenuItem;
		private System.Windows.Forms.MenuItem moveMenuItem;
		private System.Windows.Forms.MenuItem prevMenuItem;
		private System.Windows.Forms.MenuItem nextMenuItem;
		private System.Windows.Forms.MenuItem helpMenuItem;
		private System.Windows.Forms.MenuItem aboutMenuItem;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem topMenuItem;
		private System.Windows.Forms.MenuItem endMenuItem;
		private System.Windows.Forms.ToolBarButton deleteToolBarButton;
		private System.Windows.Forms.MenuItem editMenuItem;
		private System.Windows.Forms.MenuItem deleteMenuItem;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem selectAllMenuItem;
		private System.Windows.Forms.MenuItem saveMenuItem;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem saveAsMenuItem;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.ToolBarButton saveToolBarButton;
		private System.Windows.Forms.MenuItem mailSaveMenuItem;
		private System.Windows.Forms.ToolBarButton prevToolBarButton;
		private System.Windows.Forms.ToolBarButton nextToolBarButton;
		private System.Windows.Forms.ToolBarButton toolBarButton4;
		private System.Windows.Forms.ToolBarButton toolBarButton3;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.ColumnHeader accountColumnHeader;
		private System.Windows.Forms.ColumnHeader attachColumnHeader;
		private System.Windows.Forms.ColumnHeader subjectColumnHeader;
		private System.Windows.Forms.ColumnHeader fromColumnHeader;
		private System.Windows.Forms.ColumnHeader dateColumnHeader;
		private System.Windows.Forms.ColumnHeader sizeColumnHeader;
		private System.Windows.Forms.RichTextBox richTextBox1;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem copyMenuItem;
		private System.Windows.Forms.MenuItem selectAllCMenuItem;
		/// <summary>
		/// Created in the constructor rather than by the designer. Its Changed events only set
		/// isFileChanged, and MainForm_Activated acts on that flag later on the UI thread.
		/// </summary>
		private System.IO.FileSystemWatcher fileWatcher;
		private System.Windows.Forms.ToolBarButton delMailToolBarButton;
		/// <summary>
		/// Set when the process got at least one argument. It is cleared by the first DoFileOpen,
		/// so only that first open takes the missing-file branch.
		/// </summary>
		private bool					hasCommandLineArgs		= false;
		/// <summary>
		/// A single progress dialog instance reused for every open. DoOpenProc updates its message
		/// and value and closes it when reading ends.
		/// </summary>
		private ProcessDialog			processDialog			= new ProcessDialog();
		/// <summary>
		/// File name, under the startup folder, of the saved window and column sizes shared by
		/// DoMainResourceWrite and DoMainResourceRead.
		/// </summary>
		private readonly string			MAIN_RESOURCE_FILE		= "LogViewer.resources";
		private ListViewColumComparer	listViewColumComparer	= new ListViewColumComparer();
		/// <summary>
		/// True after mails are deleted from the list and before the next save. DoConfirm4Save asks
		/// about saving only while it is set.
		/// </summary>
		private bool					isNeedSave				= false;
		/// <summary>
		/// Index of the last column sorted by. Together with columAscending it decides whether a
		/// header click flips the direction or starts ascending.
		/// </summary>
		private int						sortedColumIndex		= 0;
		private bool					columAscending			= true;
		/// <summary>
		/// Set from the watcher callback when the open file is written by something else. It is
		/// consumed, and reset, the next time the form is activated.
		/// </summary>
		private bool					isFileChanged			= false;
		/// <summary>
		/// Reset by logDeleteMenuItem_Click before it asks, and set by every completed load. A load
		/// that finishes while the question is open makes the delete quit without deleting.
		/// </summary>
		private bool					isFileDeleteCancel		= false;
		

		public MainForm()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// The comparer is kept in a field, so the ColumnClick handler can change its column
			// and direction before calling Sort.
			listView1.ListViewItemSorter = listViewColumComparer;
			this.Text = Application.ProductName;
			// The open dialog starts in a LOGS subfolder of the program's folder.
			this.openFileDialog1.InitialDirectory = Application.StartupPath + Path.DirectorySeparatorChar + "LOGS";
			try {
				// The watcher fires only on last-write changes. Its Path and Filter are set later
				// by DoOpenProc and DoSave for the file actually opened.
				this.fileWatcher = new FileSystemWatcher();
				this.fileWatcher.NotifyFilter = NotifyFilters.LastWrite;
				this.fileWatcher.Changed += new FileSystemEventHandler(this.OnFileChanged);
			} catch(Exception){}
			// Argument zero is the program itself, so more than one element means a file path was
			// passed. The file is opened in MainForm_Load, once the form exists.
			if(Environment.GetCommandLineArgs().Length > 1) {
				hasCommandLineArgs = true;
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The layout is written before any disposal, so the current client size and column
			// widths are saved on every dispose.
			DoMainResourceWrite();
			if( disposing )
			{
				if(components != null)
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
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.openToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.saveToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this.deleteToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.delMailToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
			this.prevToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.nextToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.fileMenuItem = new System.Windows.Forms.MenuItem();
			this.openMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.saveMenuItem = new System.Windows.Forms.MenuItem();
			this.saveAsMenuItem = new System.Windows.Forms.MenuItem();
			this.mailSaveMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.logDeleteMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.exitMenuItem = new System.Windows.Forms.MenuItem();
			this.editMenuItem = new System.Windows.Forms.MenuItem();
			this.deleteMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.selectAllMenuItem = new System.Windows.Forms.MenuItem();
			this.moveMenuItem = new System.Windows.Forms.MenuItem();
			this.prevMenuItem = new System.Windows.Forms.MenuItem();
			this.nextMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.topMenuItem = new System.Windows.Forms.MenuItem();
			this.endMenuItem = new System.Windows.Forms.MenuItem();
			this.helpMenuItem = new System.Windows.Forms.MenuItem();
			this.aboutMenuItem = new System.Windows.Forms.MenuItem();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.panel1 = new System.Windows.Forms.Panel();
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.copyMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.selectAllCMenuItem = new System.Windows.Forms.MenuItem();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.listView1 = new System.Windows.Forms.ListView();
			this.accountColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.attachColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.subjectColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.fromColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.dateColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.sizeColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolBar1
			// 
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.openToolBarButton,
																						this.saveToolBarButton,
																						this.toolBarButton1,
																						this.toolBarButton2,
																						this.deleteToolBarButton,
																						this.delMailToolBarButton,
																						this.toolBarButton3,
																						this.toolBarButton4,
																						this.prevToolBarButton,
																						this.nextToolBarButton});
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.imageList1;
			this.toolBar1.Location = new System.Drawing.Point(0, 0);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(576, 28);
			this.toolBar1.TabIndex = 1;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// openToolBarButton
			// 
			this.openToolBarButton.ImageIndex = 0;
			this.openToolBarButton.ToolTipText = "開く";
			// 
			// saveToolBarButton
			// 
			this.saveToolBarButton.Enabled = false;
			this.saveToolBarButton.ImageIndex = 1;
			this.saveToolBarButton.ToolTipText = "保存";
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButton2
			// 
			this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// deleteToolBarButton
			// 
			this.deleteToolBarButton.Enabled = false;
			this.deleteToolBarButton.ImageIndex = 2;
			this.deleteToolBarButton.ToolTipText = "ファイル削除";
			// 
			// delMailToolBarButton
			// 
			this.delMailToolBarButton.Enabled = false;
			this.delMailToolBarButton.ImageIndex = 3;
			this.delMailToolBarButton.ToolTipText = "メール削除";
			// 
			// toolBarButton3
			// 
			this.toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButton4
			// 
			this.toolBarButton4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// prevToolBarButton
			// 
			this.prevToolBarButton.Enabled = false;
			this.prevToolBarButton.ImageIndex = 4;
			this.prevToolBarButton.ToolTipText = "戻る";
			// 
			// nextToolBarButton
			// 
			this.nextToolBarButton.Enabled = false;
			this.nextToolBarButton.ImageIndex = 5;
			this.nextToolBarButton.ToolTipText = "次へ";
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Teal;
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.fileMenuItem,
																					  this.editMenuItem,
																					  this.moveMenuItem,
																					  this.helpMenuItem});
			// 
			// fileMenuItem
			// 
			this.fileMenuItem.Index = 0;
			this.fileMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.openMenuItem,
																						 this.menuItem4,
																						 this.saveMenuItem,
																						 this.saveAsMenuItem,
																						 this.mailSaveMenuItem,
																						 this.menuItem6,
																						 this.logDeleteMenuItem,
																						 this.menuItem5,
																						 this.exitMenuItem});
			this.fileMenuItem.Text = "ファイル(&F)";
			this.fileMenuItem.Popup += new System.EventHandler(this.fileMenuItem_Popup);
			// 
			// openMenuItem
			// 
			this.openMenuItem.Index = 0;
			this.openMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.openMenuItem.Text = "開く(&O)";
			this.openMenuItem.Click += new System.EventHandler(this.openMenuItem_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 1;
			this.menuItem4.Text = "-";
			// 
			// saveMenuItem
			// 
			this.saveMenuItem.Enabled = false;
			this.saveMenuItem.Index = 2;
			this.saveMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.saveMenuItem.Text = "上書き保存(&S)";
			this.saveMenuItem.Click += new System.EventHandler(this.saveMenuItem_Click);
			// 
			// saveAsMenuItem
			// 
			this.saveAsMenuItem.Enabled = false;
			this.saveAsMenuItem.Index = 3;
			this.saveAsMenuItem.Text = "名前を付けて保存(&A)";
			this.saveAsMenuItem.Click += new System.EventHandler(this.saveAsMenuItem_Click);
			// 
			// mailSaveMenuItem
			// 
			this.mailSaveMenuItem.Enabled = false;
			this.mailSaveMenuItem.Index = 4;
			this.mailSaveMenuItem.Text = "メールに名前を付けて保存(&C)";
			this.mailSaveMenuItem.Click += new System.EventHandler(this.mailSaveMenuItem_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 5;
			this.menuItem6.Text = "-";
			// 
			// logDeleteMenuItem
			// 
			this.logDeleteMenuItem.Enabled = false;
			this.logDeleteMenuItem.Index = 6;
			this.logDeleteMenuItem.Text = "ファイル削除(&D)";
			this.logDeleteMenuItem.Click += new System.EventHandler(this.logDeleteMenuItem_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 7;
			this.menuItem5.Text = "-";
			// 
			// exitMenuItem
			// 
			this.exitMenuItem.Index = 8;
			this.exitMenuItem.Text = "終了(&X)";
			this.exitMenuItem.Click += new System.EventHandler(this.exitMenuItem_Click);
			// 
			// editMenuItem
			// 
			this.editMenuItem.Index = 1;
			this.editMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.deleteMenuItem,
																						 this.menuItem2,
																						 this.selectAllMenuItem});
			this.editMenuItem.Text = "編集(&E)";
			// 
			// deleteMenuItem
			// 
			this.deleteMenuItem.Enabled = false;
			this.deleteMenuItem.Index = 0;
			this.deleteMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlD;
			this.deleteMenuItem.Text = "メール削除(&D)";
			this.deleteMenuItem.Click += new System.EventHandler(this.deleteMenuItem_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.Text = "-";
			// 
			// selectAllMenuItem
			// 
			this.selectAllMenuItem.Index = 2;
			this.selectAllMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
			this.selectAllMenuItem.Text = "すべて選択(&A)";
			this.selectAllMenuItem.Click += new System.EventHandler(this.selectAllMenuItem_Click);
			// 
			// moveMenuItem
			// 
			this.moveMenuItem.Index = 2;
			this.moveMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.prevMenuItem,
																						 this.nextMenuItem,
																						 this.menuItem1,
																						 this.topMenuItem,
																						 this.endMenuItem});
			this.moveMenuItem.Text = "移動(&M)";
			// 
			// prevMenuItem
			// 
			this.prevMenuItem.Enabled = false;
			this.prevMenuItem.Index = 0;
			this.prevMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlP;
			this.prevMenuItem.Text = "戻る(&P)";
			this.prevMenuItem.Click += new System.EventHandler(this.prevMenuItem_Click);
			// 
			// nextMenuItem
			// 
			this.nextMenuItem.Enabled = false;
			this.nextMenuItem.Index = 1;
			this.nextMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
			this.nextMenuItem.Text = "次へ(&N)";
			this.nextMenuItem.Click += new System.EventHandler(this.nextMenuItem_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 2;
			this.menuItem1.Text = "-";
			// 
			// topMenuItem
			// 
			this.topMenuItem.Enabled = false;
			this.topMenuItem.Index = 3;
			this.topMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlT;
			this.topMenuItem.Text = "先頭へ(&T)";
			this.topMenuItem.Click += new System.EventHandler(this.topMenuItem_Click);
			// 
			// endMenuItem
			// 
			this.endMenuItem.Enabled = false;
			this.endMenuItem.Index = 4;
			this.endMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlE;
			this.endMenuItem.Text = "最後へ(&E)";
			this.endMenuItem.Click += new System.EventHandler(this.endMenuItem_Click);
			// 
			// helpMenuItem
			// 
			this.helpMenuItem.Index = 3;
			this.helpMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.aboutMenuItem});
			this.helpMenuItem.Text = "ヘルプ(&H)";
			// 
			// aboutMenuItem
			// 
			this.aboutMenuItem.Index = 0;
			this.aboutMenuItem.Text = "バージョン情報(&A)";
			this.aboutMenuItem.Click += new System.EventHandler(this.aboutMenuItem_Click);
			// 
			// saveFileDialog1
			// 
			this.saveFileDialog1.DefaultExt = "log";
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.panel1.Controls.Add(this.richTextBox1);
			this.panel1.Controls.Add(this.splitter1);
			this.panel1.Controls.Add(this.listView1);
			this.panel1.Location = new System.Drawing.Point(0, 24);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(576, 368);
			this.panel1.TabIndex = 4;
			// 
			// richTextBox1
			// 
			this.richTextBox1.ContextMenu = this.contextMenu1;
			this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.richTextBox1.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.richTextBox1.Location = new System.Drawing.Point(0, 103);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.ReadOnly = true;
			this.richTextBox1.ScrollBars = ((System.Windows.Forms.RichTextBoxScrollBars)((System.Windows.Forms.RichTextBoxScrollBars.Vertical | System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical)));
			this.richTextBox1.Size = new System.Drawing.Size(576, 265);
			this.richTextBox1.TabIndex = 2;
			this.richTextBox1.Text = "";
			this.richTextBox1.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.richTextBox1_LinkClicked);
			this.richTextBox1.SelectionChanged += new System.EventHandler(this.richTextBox1_SelectionChanged);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.copyMenuItem,
																						 this.menuItem7,
																						 this.selectAllCMenuItem});
			// 
			// copyMenuItem
			// 
			this.copyMenuItem.Enabled = false;
			this.copyMenuItem.Index = 0;
			this.copyMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.copyMenuItem.Text = "コピー(&C)";
			this.copyMenuItem.Click += new System.EventHandler(this.copyMenuItem_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 1;
			this.menuItem7.Text = "-";
			// 
			// selectAllCMenuItem
			// 
			this.selectAllCMenuItem.Index = 2;
			this.selectAllCMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
			this.selectAllCMenuItem.Text = "すべて選択(&A)";
			this.selectAllCMenuItem.Click += new System.EventHandler(this.selectAllCMenuItem_Click);
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter1.Location = new System.Drawing.Point(0, 100);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(576, 3);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			// 
			// listView1
			// 
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.accountColumnHeader,
																						this.attachColumnHeader,
																						this.subjectColumnHeader,
																						this.fromColumnHeader,
																						this.dateColumnHeader,
																						this.sizeColumnHeader});
			this.listView1.Dock = System.Windows.Forms.DockStyle.Top;
			this.listView1.FullRowSelect = true;
			this.listView1.HideSelection = false;
			this.listView1.Location = new System.Drawing.Point(0, 0);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(576, 100);
			this.listView1.TabIndex = 0;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listView1_ColumnClick);
			this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
			// 
			// accountColumnHeader
			// 
			this.accountColumnHeader.Text = "アカウント";
			// 
			// attachColumnHeader
			// 
			this.attachColumnHeader.Text = "添付ファイル";
			this.attachColumnHeader.Width = 25;
			// 
			// subjectColumnHeader
			// 
			this.subjectColumnHeader.Text = "件名";
			this.subjectColumnHeader.Width = 180;
			// 
			// fromColumnHeader
			// 
			this.fromColumnHeader.Text = "差出人";
			this.fromColumnHeader.Width = 180;
			// 
			// dateColumnHeader
			// 
			this.dateColumnHeader.Text = "日付";
			this.dateColumnHeader.Width = 80;
			// 
			// sizeColumnHeader
			// 
			this.sizeColumnHeader.Text = "サイズ";
			this.sizeColumnHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(576, 393);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.toolBar1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.Activated += new System.EventHandler(this.MainForm_Activated);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main()
		{
			// STAThread on Main is needed for the common dialogs and for the clipboard used by the
			// text box's Copy.
			Application.Run(new MainForm());
		}

		/// <summary>
		/// メインフォーム情報書込みメソッド
		/// </summary>
		private void DoMainResourceWrite()
		{
			// Every value is stored as a string under a fixed key. DoMainResourceRead parses the
			// same keys back with int.Parse, so the keys in both methods must match.
			IResourceWriter rw = null;
			try {
				// The file is created anew in the startup folder, replacing any earlier one.
				rw = new System.Resources.ResourceWriter(Application.StartupPath + Path.DirectorySeparatorChar + MAIN_RESOURCE_FILE);
				rw.AddResource("width",			this.ClientSize.Width.ToString());
				rw.AddResource("height",		this.ClientSize.Height.ToString());
				rw.AddResource("accountColumn",	this.accountColumnHeader.Width.ToString());
				rw.AddResource("attachColumn",	this.attachColumnHeader.Width.ToString());
				rw.AddResource("subjectColumn",	this.subjectColumnHeader.Width.ToString());
				rw.AddResource("fromColumn",	this.fromColumnHeader.Width.ToString());
				rw.AddResource("dateColumn",	this.dateColumnHeader.Width.ToString());
				rw.AddResource("sizeColumn",	this.sizeColumnHeader.Width.ToString());
				rw.AddResource("listViewHeight",	this.listView1.Height.ToString());
				rw.Close();
			} catch(Exception) {
				throw;
			} finally {
				if(rw != null) {
					try{
						rw.Close();
						rw = null;
					}catch(Exception){}
				}
			}
		}

		/// <summary>
		/// メインフォーム情報読込みメソッド
		/// </summary>
		private void DoMainResourceRead()
		{
			// Entries are read in any order and applied by key. Unknown keys are ignored.
			IResourceReader rd = null;
			try {
				FileInfo fileInfo;
				fileInfo = new FileInfo(Application.StartupPath + Path.DirectorySeparatorChar + MAIN_RESOURCE_FILE);
				// On first run, or when the file is absent, the designer sizes are left as they
				// are.
				if( !fileInfo.Exists ) {
					return;
				}
				rd = new ResourceReader(fileInfo.FullName);
				IDictionaryEnumerator iEnum = rd.GetEnumerator();
				// Fallback client size, used when the file lacks width or height. Width and height
				// are collected first and applied together after the loop.
				int width = 450;
				int height = 560;
				while (iEnum.MoveNext()) {
					string sVal = iEnum.Value.ToString();
					// A lone carriage return counts as an empty value, and other values have
					// doubled directory separators collapsed to one. Neither changes a plain
					// number such as "576".
					if(sVal.Equals("\r")) {
						sVal = "";
					} else {
						sVal = sVal.Replace(Path.DirectorySeparatorChar.ToString() + Path.DirectorySeparatorChar.ToString(),
							Path.DirectorySeparatorChar.ToString());
					}
					switch(iEnum.Key.ToString()) {
						case "width":
							width = int.Parse(sVal);
							break;
						case "height":
							height = int.Parse(sVal);
							break;
						case "accountColumn":
							this.accountColumnHeader.Width = int.Parse(sVal);
							break;
						case "attachColumn":
							this.attachColumnHeader.Width = int.Parse(sVal);
							break;
						case "subjectColumn":
							this.subjectColumnHeader.Width = int.Parse(sVal);
							break;
						case "fromColumn":
							this.fromColumnHeader.Width = int.Parse(sVal);
							break;
						case "dateColumn":
							this.dateColumnHeader.Width = int.Parse(sVal);
							break;
						case "sizeColumn":
							this.sizeColumnHeader.Width = int.Parse(sVal);
							break;
						case "listViewHeight":
							this.listView1.Height = int.Parse(sVal);
							break;
					}
				}
				// The client size is set only after all entries are read, so a file holding only
				// height still gets the 450 default for width.
				base.ClientSize = new Size(width, height);
			} catch(Exception) {
				throw;
			} finally {
				if(rd != null) {
					try{
						rd.Close();
						rd = null;
					}catch(Exception){}
				}
			}
		}

		/// <summary>
		/// ファイルオープンメソッド
		/// </summary>
		private void DoFileOpen()
		{
			// Only the first open of a path from the command line checks for the file. A missing
			// file shows a notice in the text box and is not read, and the delete item stays off.
			if(hasCommandLineArgs) {
				hasCommandLineArgs = false;
				// MainForm_Load has already copied the command-line path into the dialog's
				// FileName.
				FileInfo fi = new FileInfo(this.openFileDialog1.FileName);
				if(!fi.Exists) {
					this.richTextBox1.Text = "本日のログはありません";
					logDeleteMenuItem.Enabled = false;
					return;
				}
				logDeleteMenuItem.Enabled = true;
			}
			// The file is read from the modal progress dialog's message loop, once the dialog is
			// shown. DoOpenProc closes the dialog in its finally block, which ends ShowDialog.
			// (Read on a worker thread, it could close the dialog before it was shown, which
			// disposed it, and the window was then changed from two threads at once.)
			this.BeginInvoke(new MethodInvoker(DoOpenProc));
			// ShowDialog blocks here until DoOpenProc closes the dialog. Any exception from
			// showing it is discarded.
			try {
				processDialog.Message = "";
				processDialog.ShowDialog(this);
			} catch(Exception) {
			}
		}

		/// <summary>
		/// ファイルオープン処理メソッド
		/// </summary>
		private void DoOpenProc()
		{
			// Lines are collected into one string so DoMailSplit can search across line boundaries
			// for its markers.
			StringBuilder sb = new StringBuilder();
			StreamReader readStream = null;
			try {
				// Clearing the text and the save flag first means a failed load leaves no stale
				// mail on screen and prompts for no save.
				richTextBox1.Text = "";
				isNeedSave = false;
				this.Cursor = Cursors.WaitCursor;
				processDialog.Message = "ログファイル読込中...";
				processDialog.ProcessValue = 10;
				FileInfo fi = new FileInfo(this.openFileDialog1.FileName);
				try {
					// The watcher is pointed at exactly the opened file. If setting it fails,
					// reading still goes on.
					fileWatcher.Path = fi.DirectoryName;
					fileWatcher.Filter = fi.Name;
					fileWatcher.EnableRaisingEvents = true;
				} catch(Exception) {
				}
				// ReadLine drops the original line endings and every line is re-terminated with
				// CRLF, the line end the mail decoder reads. The markers in DoMailSplit rely on this uniform ending.
				readStream = new StreamReader(File.OpenRead(fi.FullName), Encoding.Default);
				String readLine;
				while((readLine = readStream.ReadLine()) != null) {
					sb.Append(readLine + "\r\n");
				}
				listView1.Items.Clear();
				// The direction resets on reload, in the comparer too, but sortedColumIndex is
				// kept. A click on the same column after a reload therefore toggles to descending.
				columAscending = true;
				listViewColumComparer.IsAscending = true;
				DoMailSplit(sb.ToString());
				processDialog.ProcessValue = 50;
				richTextBox1.SelectionLength = 0;
				processDialog.Message = "ログファイル読込終了 " + listView1.Items.Count + "通";
				processDialog.ProcessValue = 100;
				// Marks that a load finished, which makes any pending file delete confirmation
				// abandon its delete.
				isFileDeleteCancel = true;
				// Selecting the first item raises SelectedIndexChanged, which renders that mail
				// through setMailText. An empty log instead shows the "no mails" state.
				if(listView1.Items.Count > 0) {
					listView1.Items[0].Focused = true;
					listView1.Items[0].Selected = true;
				} else {
					doNoMailProc();
				}
			} catch (Exception e) {
				this.Cursor = Cursors.Default;
				MessageBox.Show(this, "ログファイルの読込中にエラーが発生しました" + Environment.NewLine + 
					e.Message + Environment.NewLine + e.StackTrace, "エラー",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				// After a read error every file and mail action is disabled, and the title falls
				// back to the product name.
				DoNoLogMenuSetting();
				this.richTextBox1.Text = "";
				this.Text = Application.ProductName;
				return;
			} finally {
				try {
					if(readStream != null) {
						try{
							readStream.Close();
						}catch(Exception){}
					}
					processDialog.Close();
				}catch(Exception){
				} finally {
					this.Cursor = Cursors.Default;
					richTextBox1.Focus();
				}
			}
		}
		
		/// <summary>
		/// ログファイルの無い状態のメニュー制御メソッド
		/// </summary>
		private void DoNoLogMenuSetting()
		{
			// Turns off every file and mail action, both menu items and toolbar buttons, for the
			// state with no usable log. Open, exit, about and copy are left as they are.
			this.saveMenuItem.Enabled = false;
			this.saveAsMenuItem.Enabled = false;
			this.mailSaveMenuItem.Enabled = false;
			this.logDeleteMenuItem.Enabled = false;
			this.deleteMenuItem.Enabled = false;
			this.selectAllMenuItem.Enabled = false;
			this.prevMenuItem.Enabled = false;
			this.nextMenuItem.Enabled = false;
			this.topMenuItem.Enabled = false;
			this.endMenuItem.Enabled = false;
			this.saveToolBarButton.Enabled = false;
			this.deleteToolBarButton.Enabled = false;
			this.delMailToolBarButton.Enabled = false;
			this.prevToolBarButton.Enabled = false;
			this.nextToolBarButton.Enabled = false;
		}

		/// <summary>
		/// ログファイルのある状態のメニュー制御メソッド
		/// </summary>
		private void DoHasLogMenuSetting()
		{
			// Enables the save, delete and select-all actions once a mail is shown. Navigation
			// items are left to setMailText, which sets them from the item's position.
			this.saveMenuItem.Enabled = true;
			this.saveAsMenuItem.Enabled = true;
			this.mailSaveMenuItem.Enabled = true;
			this.logDeleteMenuItem.Enabled = true;
			this.deleteMenuItem.Enabled = true;
			this.selectAllMenuItem.Enabled = true;
			this.saveToolBarButton.Enabled = true;
			this.deleteToolBarButton.Enabled = true;
			this.delMailToolBarButton.Enabled = true;
		}

		/// <summary>
		/// オープンメニュー押下時処理メソッド
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void openMenuItem_Click(object sender, System.EventArgs e)
		{
			// Pending deletions can be saved to the current file before another file replaces the
			// list.
			if(isNeedSave) {
				DoConfirm4Save();
			}
			if(this.openFileDialog1.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
				DoFileOpen();
			}
		}

		/// <summary>
		/// 終了メニュー押下時処理メソッド
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void exitMenuItem_Click(object sender, System.EventArgs e)
		{
			// Offers to save pending deletions, then disposes the form, and disposing writes the
			// layout file.
			DoMainFormClosing();
			Dispose(true);
		}
		
		/// <summary>
		/// 文字列解析メソッド
		/// </summary>
		/// <param name="baseSt">解析対象文字列</param>
		private void DoMailSplit(string baseSt) {
			// The log format looks for a separator line that starts with head and ends with heSL.
			// Header lines follow, then a blank line, the body, and a line of 49 dashes followed
			// by a blank line (innerEnd). All markers expect CRLF line ends.
			String head = "----- (";
			String heSL = "-----\r\n";
			String innerEnd = "-------------------------------------------------\r\n\r\n";
			String headEnd = "\r\n\r\n";
			int oneMailStart = 0;
			int headerStart = 0;
			int headerEnd = 0;
			int oneMailEnd = 0;
			for(;;) {
				// Each search starts where the previous mail ended. The loop stops at the first
				// missing or malformed marker, so mails after that point are not listed.
				oneMailStart = baseSt.IndexOf(head, oneMailEnd);
				if(oneMailStart <= -1) {break;}
				// The closing dashes must be on the same line as the opening marker: heSL has to
				// come before the first CRLF. Example: for "----- (a) -----\r\n" the opening is at
				// 0, headerStart is 10, the first CRLF is at 15, and the account is "a".
				headerStart = baseSt.IndexOf(heSL, oneMailStart);
				headerEnd   = baseSt.IndexOf("\r\n", oneMailStart);
				if(headerStart <= -1 || headerStart >= headerEnd) {
					break;
				}
				// A body may itself contain the dashes-and-blank-line sequence. If more text
				// follows, the end moves to the dashes that come right before the next mail's
				// opening marker. If no such pair exists, the end is the last dashes line in the
				// whole string.
				oneMailEnd = baseSt.IndexOf(innerEnd, headerStart);
				if(oneMailEnd <= -1) {
					break;
				} else {
					int tmpStart;
					if(oneMailEnd + innerEnd.Length < baseSt.Length) {
						tmpStart = baseSt.IndexOf(innerEnd + head, oneMailEnd);
						if(tmpStart > 0) {
							oneMailEnd = tmpStart;
						} else if(tmpStart < 0) {
							oneMailEnd = baseSt.LastIndexOf(innerEnd);
						}
					}
				}

				Mail mail = new Mail();
				// The account is the text between the opening marker and the first closing
				// parenthesis, taken only when that parenthesis is still on the separator line.
				int accountEndPos = baseSt.IndexOf(")", oneMailStart);
				if(accountEndPos < headerStart) {
					mail.Account = baseSt.Substring(oneMailStart + head.Length, accountEndPos - (oneMailStart + head.Length));
				}
				// The header ends at the first blank line after the separator. Example: separator
				// "----- (a) -----\r\n", then "Subject: s\r\n\r\nbody\r\n" and the dashes. Here
				// headerEnd is 27 and oneMailEnd is 37, so the header is "Subject: s" and the
				// content is "body\r\n", with its trailing CRLF kept.
				headerEnd = baseSt.IndexOf(headEnd, headerStart);
				if(headerEnd > -1 && headerEnd < oneMailEnd) {
					// SplitText keeps the whole separator line including its CRLF, so saving can
					// write it back unchanged.
					mail.SplitText = baseSt.Substring(oneMailStart, headerStart + heSL.Length - oneMailStart);
					mail.HeaderText = baseSt.Substring(headerStart + heSL.Length, headerEnd - (headerStart + heSL.Length));
					mail.ContentText = baseSt.Substring(headerEnd + headEnd.Length, 
						oneMailEnd - (headerEnd + headEnd.Length));
					// The header is decoded and parsed into HeaderHash. The body is decoded here
					// only to learn whether it has an attachment, and the decoded text is thrown
					// away.
					string dHeaderResult = MailDecodeManager.DoHeaderDecoding(mail.HeaderText + "\r\n");
					mail.HeaderHash = MailDecodeManager.DoParseHeader(dHeaderResult);
					bool hasAttachment = false;
					MailDecodeManager.DoContentsDecoding(mail.ContentText + "\r\n", mail.HeaderHash, ref hasAttachment, 0);
					mail.Attachment = hasAttachment;
				} else {
					// With no blank line before the mail's end, everything after the separator is
					// kept as header and no content is assigned.
					mail.SplitText = baseSt.Substring(oneMailStart, headerStart + heSL.Length - oneMailStart);
					mail.HeaderText = baseSt.Substring(headerStart + heSL.Length, oneMailEnd - (headerStart + heSL.Length));
					string dHeaderResult = MailDecodeManager.DoHeaderDecoding(mail.HeaderText + "\r\n");
					mail.HeaderHash = MailDecodeManager.DoParseHeader(dHeaderResult);
				}

				// Each mail is wrapped in its own list item. The item carries the Mail that later
				// rendering, saving and deleting read back.
				MailListViewItem mlvi = new MailListViewItem();
				mlvi.Mail = mail;
				listView1.Items.Add(mlvi);
			}
		}

		/// <summary>
		/// バージョン情報メニュー押下時処理メソッド
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void aboutMenuItem_Click(object sender, System.EventArgs e)
		{
			AboutDialog aboutDialog = new AboutDialog();
			aboutDialog.ShowDialog(this);
		}

		/// <summary>
		/// アクティブ時イベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MainForm_Activated(object sender, System.EventArgs e)
		{
			// The flag is cleared before the question. The message box deactivates and reactivates
			// the form, and this stops a second prompt for the same change.
			if(isFileChanged) {
				isFileChanged = false;
				if(MessageBox.Show(this, "開いているファイルが更新されました。\n再読込をしますか？",
					"確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question)
					== System.Windows.Forms.DialogResult.Yes) {
					this.DoFileOpen();
				}
			}
		}

		/// <summary>
		/// ログ削除メニュー押下時イベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void logDeleteMenuItem_Click(object sender, System.EventArgs e)
		{
			// Cleared so that only a load finishing while the question is open can cancel this
			// delete.
			isFileDeleteCancel = false;
			if(MessageBox.Show(this, "開いているファイルを削除しますか？",
				"確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question)
				==  
				System.Windows.Forms.DialogResult.Yes
				) {
				if(isFileDeleteCancel) {
					return;
				}
				// The file at the current path is deleted and the view is reset. The watcher is
				// then stopped so the deletion raises no reload prompt.
				FileInfo fi = new FileInfo(this.openFileDialog1.FileName);
				if(fi.Exists) {
					fi.Delete();
				}
				DoNoLogMenuSetting();
				listView1.Items.Clear();
				richTextBox1.Text = "";
				this.Text = Application.ProductName;
				isNeedSave = false;
				try {
					fileWatcher.EnableRaisingEvents = false;
				} catch(Exception) {}
			}
		}

		/// <summary>
		/// 戻るメニュー押下時イベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void prevMenuItem_Click(object sender, System.EventArgs e)
		{
			// All selections are cleared first. SelectedIndexChanged renders a mail only when
			// exactly one item is selected, so the new single selection triggers setMailText.
			ICollection c = listView1.SelectedItems;
			IEnumerator enu = c.GetEnumerator();
			MailListViewItem mailViewItem;
			while (enu.MoveNext()) {
				mailViewItem = (MailListViewItem)enu.Current;
				mailViewItem.Selected = false;
			}
			// Moves one item up from the focused item. At the first item nothing gets selected
			// again.
			int index = listView1.FocusedItem.Index;
			if(index > 0) {
				listView1.Items[index].Selected = false;
				listView1.Items[index - 1].Focused = true;
				listView1.Items[index - 1].Selected = true;
			}
		}

		/// <summary>
		/// 次へメニュー押下時イベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void nextMenuItem_Click(object sender, System.EventArgs e)
		{
			// Same clearing as in prevMenuItem_Click, so the next single selection is rendered.
			ICollection c = listView1.SelectedItems;
			IEnumerator enu = c.GetEnumerator();
			MailListViewItem mailViewItem;
			while (enu.MoveNext()) {
				mailViewItem = (MailListViewItem)enu.Current;
				mailViewItem.Selected = false;
			}
			int index = listView1.FocusedItem.Index;
			// Moves one item down unless the focused item is already the last one.
			if(index < listView1.Items.Count - 1) {
				listView1.Items[index].Selected = false;
				listView1.Items[index + 1].Focused = true;
				listView1.Items[index + 1].Selected = true;
			}
		}

		/// <summary>
		/// Renders one mail and sets navigation from its list index. The header is decoded again
		/// from HeaderText, and the body is decoded with the HeaderHash parsed during the split.
		/// </summary>
		private void setMailText(Mail mail, int index)
		{
			this.richTextBox1.ResetText();
			int itemCount = listView1.Items.Count;
			if(itemCount > 0) {
				this.Cursor = Cursors.WaitCursor;
				StringBuilder sb = new StringBuilder();
				// A mail without content shows only its separator line and decoded header.
				if(mail.ContentText.Length > 0) {
					sb.Append(mail.SplitText);
					sb.Append(MailDecodeManager.DoHeaderDecoding(mail.HeaderText));
					sb.Append(Environment.NewLine + Environment.NewLine);
					bool hasAttach = false;
					sb.Append(MailDecodeManager.DoContentsDecoding(mail.ContentText, mail.HeaderHash, ref hasAttach, 0));
					sb.Append(Environment.NewLine);
				} else {
					sb.Append(mail.SplitText);
					sb.Append(MailDecodeManager.DoHeaderDecoding(mail.HeaderText));
					sb.Append(Environment.NewLine);
				}
				richTextBox1.Text = sb.ToString();
				DoHasLogMenuSetting();
				// Example: with 3 items, index 0 disables Previous and enables Next, index 2 does
				// the reverse, and First and Last are on because there is more than one item.
				if(index > 0) {
					prevMenuItem.Enabled = true;
					prevToolBarButton.Enabled = true;
				} else {
					prevMenuItem.Enabled = false;
					prevToolBarButton.Enabled = false;
				}
				if(index < itemCount - 1) {
					nextMenuItem.Enabled = true;
					nextToolBarButton.Enabled = true;
				} else {
					nextMenuItem.Enabled = false;
					nextToolBarButton.Enabled = false;
				}
				if(itemCount > 1) {
					topMenuItem.Enabled = true;
					endMenuItem.Enabled = true;
				} else {
					topMenuItem.Enabled = false;
					endMenuItem.Enabled = false;
				}
				// The title shows the current path and the mail count, for example "path (3通) -
				// product".
				this.Text = this.openFileDialog1.FileName + " (" + listView1.Items.Count + "通) - "
					+ Application.ProductName;
			} else {
				doNoMailProc();
			}
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// メールが無い時の処理メソッド
		/// </summary>
		private void doNoMailProc()
		{
			// Starts from the fully disabled state, then turns save, save-as and file delete back
			// on, so a log emptied by deleting mails can still be saved or removed.
			richTextBox1.Text = "メールはありません";
			this.Text = openFileDialog1.FileName + " (0通) - " + Application.ProductName;
			this.DoNoLogMenuSetting();
			this.saveMenuItem.Enabled = true;
			this.saveAsMenuItem.Enabled = true;
			this.saveToolBarButton.Enabled = true;
			this.logDeleteMenuItem.Enabled = true;
			this.deleteToolBarButton.Enabled = true;
			this.delMailToolBarButton.Enabled = false;
		}

		/// <summary>
		/// ツールバークリック時イベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if(e.Button == this.openToolBarButton) {
				this.openMenuItem_Click(sender, e);
			} else if(e.Button == this.saveToolBarButton) {
				this.saveMenuItem_Click(sender, e);
			} else if(e.Button == this.deleteToolBarButton) {
				this.logDeleteMenuItem_Click(sender, e);
			} else if(e.Button == this.delMailToolBarButton) {
				this.deleteMenuItem_Click(sender, e);
			} else if(e.Button == this.prevToolBarButton) {
				// The toolbar button is disabled before moving. setMailText re-enables it from the
				// new index, and at a boundary it stays off.
				this.prevToolBarButton.Enabled = false;
				this.prevMenuItem_Click(sender, e);
			} else if(e.Button == this.nextToolBarButton) {
				this.nextToolBarButton.Enabled = false;
				this.nextMenuItem_Click(sender, e);
			}
		}

		/// <summary>
		/// メール削除メニュー押下時イベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void deleteMenuItem_Click(object sender, System.EventArgs e)
		{
			if(MessageBox.Show(this, "選択しているメールを削除しますか？",
				"確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question)
				==  
				System.Windows.Forms.DialogResult.Yes
				) {
				ICollection c = listView1.SelectedItems;
				IEnumerator enu = c.GetEnumerator();
				while (enu.MoveNext()) {
					MailListViewItem mailListViewItem = (MailListViewItem)enu.Current;
					listView1.Items.Remove(mailListViewItem);
				}
				// Removing mails only changes the list. The file keeps them until a save, and the
				// flag makes open and close offer that save.
				isNeedSave = true;
				// When items remain, the focused item is selected again and rendered directly with
				// its new index.
				if(listView1.Items.Count > 0) {
					MailListViewItem newListViewItem = (MailListViewItem)listView1.FocusedItem;
					newListViewItem.Selected = true;
					setMailText(newListViewItem.Mail, newListViewItem.Index);
				} else {
					doNoMailProc();
				}
			}
		}

		/// <summary>
		/// すべて選択メニュー押下時イベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void selectAllMenuItem_Click(object sender, System.EventArgs e)
		{
			this.richTextBox1.Focus();
			this.richTextBox1.SelectAll();
		}

		/// <summary>
		/// 上書き保存メニュー押下時イベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void saveMenuItem_Click(object sender, System.EventArgs e)
		{
			// Overwrites the current file with the mails still in the list, in list order, which
			// may be sorted.
			DoSave(this.openFileDialog1.FileName);
			isNeedSave = false;
		}

		/// <summary>
		/// 保存メニュー押下時イベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void saveAsMenuItem_Click(object sender, System.EventArgs e)
		{
			this.saveFileDialog1.FileName = this.openFileDialog1.FileName;
			if(this.saveFileDialog1.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
				DoSave(this.saveFileDialog1.FileName);
				isNeedSave = false;
				// After a save-as, the new path becomes the current file for later saves, deletes
				// and the title.
				this.openFileDialog1.FileName = this.saveFileDialog1.FileName;
				this.Text = this.openFileDialog1.FileName + " (" + listView1.Items.Count + "通) - "
					+ Application.ProductName;
			}
		}

		/// <summary>
		/// ファイル保存メソッド
		/// </summary>
		/// <param name="filePath">保存ファイルパス</param>
		private void DoSave(string filePath)
		{
			StreamWriter writer = null;
			try {
				// The watcher is paused so that writing the file does not set isFileChanged and
				// cause a reload prompt for this program's own save.
				fileWatcher.EnableRaisingEvents = false;
			} catch(Exception) {
			}
			try {
				FileInfo fInfo = new FileInfo(filePath);
				// Any existing file is deleted before a new one is created, so the output holds
				// only the listed mails.
				if(fInfo.Exists) {
					fInfo.Delete();
				}
				Stream rStream = new FileStream(filePath,
					FileMode.Create, FileAccess.Write);
				writer = new StreamWriter(rStream, Encoding.Default);
				// Each mail is written as separator line, header, blank line, content, then the
				// dashes line and a blank line. This rebuilds the format that DoMailSplit reads.
				for(int i = 0; i < listView1.Items.Count; i++) {
					Mail m = ((MailListViewItem)listView1.Items[i]).Mail;
					// Mails without content get no blank line after the header, which matches how
					// DoMailSplit kept everything up to the dashes as header.
					if(m.ContentText.Length > 0) {
						writer.Write(m.SplitText + m.HeaderText + Environment.NewLine + Environment.NewLine +
							m.ContentText + "-------------------------------------------------" + 
							Environment.NewLine + Environment.NewLine);
					} else {
						writer.Write(m.SplitText + m.HeaderText +
							"-------------------------------------------------" + 
							Environment.NewLine + Environment.NewLine);
					}
				}
				// The watcher follows the saved file, which after a save-as may be in a different
				// folder.
				try {
					fileWatcher.Path = fInfo.DirectoryName;
					fileWatcher.Filter = fInfo.Name;
				} catch(Exception) {
				}
			} catch(Exception) {
				// Any write failure surfaces as a general exception with a fixed message, and the
				// original exception is not attached.
				throw new Exception("ファイル書込み中に例外が発生しました");
			} finally {
				if(writer != null) {
					try {
						writer.Close();
						writer = null;
					} catch(Exception) {
					}
				}
				try {
					// Watching resumes whether or not the write succeeded.
					fileWatcher.EnableRaisingEvents = true;
				} catch(Exception) {
				}
			}
		}

		/// <summary>
		/// 終了時イベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			DoMainFormClosing();
		}

		/// <summary>
		/// メインフォーム終了時処理メソッド
		/// </summary>
		private void DoMainFormClosing()
		{
			DoConfirm4Save();
		}

		/// <summary>
		/// 終了時保存確認メソッド
		/// </summary>
		private void DoConfirm4Save()
		{
			// Asks only when deletions are pending. Answering No leaves isNeedSave set.
			if (isNeedSave && MessageBox.Show(this, "開いているファイルを保存しますか？",
				"確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question)
				== System.Windows.Forms.DialogResult.Yes) {
				this.DoSave(this.openFileDialog1.FileName);
			}
		}

		/// <summary>
		/// メール保存イベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void mailSaveMenuItem_Click(object sender, System.EventArgs e)
		{
			this.saveFileDialog1.FileName = this.openFileDialog1.FileName;
			if(this.saveFileDialog1.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
				// Writes only the selected mails to the chosen file in the same format as DoSave.
				// The watcher, the current path and isNeedSave are left unchanged.
				FileInfo fInfo = new FileInfo(saveFileDialog1.FileName);
				if(fInfo.Exists) {
					fInfo.Delete();
				}
				StreamWriter writer = null;
				try {
					Stream rStream = new FileStream(this.saveFileDialog1.FileName,
						FileMode.Create, FileAccess.Write);
					writer = new StreamWriter(rStream, Encoding.Default);
					// Selected items are written in the order the list reports them.
					ICollection c = listView1.SelectedItems;
					IEnumerator enu = c.GetEnumerator();
					while (enu.MoveNext()) {
						MailListViewItem mailListViewItem = (MailListViewItem)enu.Current;
						Mail m = mailListViewItem.Mail;
						if(m.ContentText.Length > 0) {
							writer.Write(m.SplitText + m.HeaderText + Environment.NewLine + 
								Environment.NewLine +
							m.ContentText + "-------------------------------------------------" + 
							Environment.NewLine + Environment.NewLine);
						} else {
							writer.Write(m.SplitText + m.HeaderText +
							"-------------------------------------------------" + 
							Environment.NewLine + Environment.NewLine);
						}
					}
				} catch(Exception) {
					throw new Exception("ファイル書込み中に例外が発生しました");
				} finally {
					if(writer != null) {
						try {
							writer.Close();
							writer = null;
						} catch(Exception) {
						}
					}
				}
			}
		}

		/// <summary>
		/// メール選択時イベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void listView1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// A mail is rendered only when exactly one item is selected. Multiple or empty
			// selections leave the text box as it was.
			if(listView1.SelectedIndices.Count == 1) {
				MailListViewItem mailListViewItem = (MailListViewItem)listView1.Items[listView1.SelectedIndices[0]];
				if(mailListViewItem != null) {
					setMailText(mailListViewItem.Mail, mailListViewItem.Index);
				}
			}
		}

		/// <summary>
		/// 先頭メール押下時イベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void topMenuItem_Click(object sender, System.EventArgs e)
		{
			int itemCount = listView1.Items.Count;
			if(itemCount > 0) {
				ICollection c = listView1.SelectedItems;
				IEnumerator enu = c.GetEnumerator();
				while (enu.MoveNext()) {
					MailListViewItem mailViewItem = (MailListViewItem)enu.Current;
					mailViewItem.Selected = false;
				}
				// Focus and selection both move to the first item, so prev and next continue from
				// there.
				listView1.Items[0].Focused = true;
				listView1.Items[0].Selected = true;
			}
		}

		/// <summary>
		/// 最終メールボタン押下時イベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void endMenuItem_Click(object sender, System.EventArgs e)
		{
			int itemCount = listView1.Items.Count;
			if(itemCount > 0) {
				ICollection c = listView1.SelectedItems;
				IEnumerator enu = c.GetEnumerator();
				while (enu.MoveNext()) {
					MailListViewItem mailViewItem = (MailListViewItem)enu.Current;
					mailViewItem.Selected = false;
				}
				// The last item is at itemCount - 1. Example: with 5 items the item at index 4
				// becomes focused and selected.
				listView1.Items[itemCount - 1].Focused = true;
				listView1.Items[itemCount - 1].Selected = true;
			}
		}

		/// <summary>
		/// リストビュー列クリック時イベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e">検索対象カラム indexが入っている</param>
		private void listView1_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Example: clicking column 2 after column 0 sorts ascending. Clicking column 2 again
			// flips to descending, and clicking it a third time flips back to ascending.
			this.listViewColumComparer.ColumIndex = e.Column;
			if(sortedColumIndex != e.Column) {
				listViewColumComparer.IsAscending = true;
				columAscending = true;
			} else {
				columAscending = !columAscending;
				listViewColumComparer.IsAscending = columAscending;
			}
			sortedColumIndex = e.Column;
			this.listView1.Sort();
		}
		
		/// <summary>
		/// メールコピー押下時イベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void copyMenuItem_Click(object sender, System.EventArgs e)
		{
			this.richTextBox1.Copy();
		}

		/// <summary>
		/// メールすべて選択押下時イベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void selectAllCMenuItem_Click(object sender, System.EventArgs e)
		{
			this.richTextBox1.SelectAll();
		}

		/// <summary>
		/// リンククリック時イベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void richTextBox1_LinkClicked(object sender, System.Windows.Forms.LinkClickedEventArgs e)
		{
			Uri uri;
			// Link text that is not an absolute URI is ignored.
			if(!Uri.TryCreate(e.LinkText, UriKind.Absolute, out uri)) {
				return;
			}
			// File and UNC links are not opened.
			if(uri.IsFile || uri.IsUnc) {
				return;
			}
			// Only http, https, mailto and ftp links are passed on. Any other scheme is ignored.
			if(uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps
				&& uri.Scheme != Uri.UriSchemeMailto && uri.Scheme != Uri.UriSchemeFtp) {
				return;
			}
			// The URI is handed to the shell, which opens it with the associated program.
			System.Diagnostics.Process.Start(uri.AbsoluteUri);
		}

		/// <summary>
		/// 選択対象変更時イベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void richTextBox1_SelectionChanged(object sender, System.EventArgs e)
		{
			// Copy is enabled only while the text box has a non-empty selection.
			if(this.richTextBox1.SelectedText.Length > 0) {
				this.copyMenuItem.Enabled = true;
			} else {
				this.copyMenuItem.Enabled = false;
			}
		}

		/// <summary>
		/// ファイル変更時イベントハンドラ
		/// </summary>
		/// <param name="source"></param>
		/// <param name="e"></param>
		private void OnFileChanged(System.Object source, System.IO.FileSystemEventArgs e)
		{
			// The watcher raises this outside the UI thread, so the handler only sets the flag for
			// MainForm_Activated to act on.
			isFileChanged = true;
		}

		/// <summary>
		/// ロード時イベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MainForm_Load(object sender, System.EventArgs e)
		{
			// This is read at Load, after the form's auto-scaling, so the saved sizes and column
			// widths override the designer defaults and are not scaled again on every start.
			DoMainResourceRead();
			// The path passed as the first argument is opened through the same DoFileOpen path as
			// a menu open.
			if(hasCommandLineArgs) {
				this.openFileDialog1.FileName = Environment.GetCommandLineArgs()[1];
				DoFileOpen();
			}
		}

		/// <summary>
		/// ファイルメニューポップアップ時イベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void fileMenuItem_Popup(object sender, System.EventArgs e)
		{
			// Recomputed each time the File menu opens, so saving selected mails is only available
			// while at least one item is selected.
			this.mailSaveMenuItem.Enabled = (listView1.SelectedIndices.Count > 0);
		}
	}

}
