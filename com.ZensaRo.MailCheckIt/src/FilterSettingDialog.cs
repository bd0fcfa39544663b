/*
 * Lets the user view and edit three lists of mail filter groups in a tabbed dialog: mail that
 * triggers a notification, mail that does not, and mail to delete. Assigning the manager fills
 * each ListView with FilterGroupListViewItem rows built from cloned groups. The Add and Edit
 * buttons open a FilterInputDialog whose conditions A, B and C map onto a group's FilterList
 * entries 0, 1 and 2, and each row's check box sets the group's IsUse. Nothing reaches the manager
 * until OK, which rebuilds all three lists from the rows and then rewrites the extended header
 * name file that the constructor read. One column comparer is shared by the three lists, while
 * each list keeps its own remembered sort column and direction.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Text;

namespace com.ZensaRo.MailCheckIt
{
	/// <summary>
	/// フィルタ設定ダイアログ
	/// </summary>
	internal class FilterSettingDialog : Form
	{
		#region プロパティ
		/// <summary>
		/// メールフィルタマネージャー
		/// </summary>
		internal MailFilterManager MailFilterManager
		{
			get
			{
				return mailFilterManager;
			}
			set
			{
				mailFilterManager = value;
				// Setting the manager is what fills the lists, so it must be assigned after
				// construction and before the dialog is shown. Each assignment appends rows and
				// does not clear the lists first.
				CreateFilterListViews();
			}
		}
		#endregion
		#region コンポーネントデザイナ変数
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage notifyTabPage;
		private System.Windows.Forms.TabPage notNotifyTabPage;
		private System.Windows.Forms.TabPage delTabPage;
		private System.Windows.Forms.ListView notifyListView;
		private System.Windows.Forms.Button notifyAddButton;
		private System.Windows.Forms.Button notifyEditButton;
		private System.Windows.Forms.Button notifyDelButton;
		private System.Windows.Forms.Label notifyListLabel;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Label notifyDesc1Label;
		private System.Windows.Forms.Label notifyDesc2Label;
		private System.Windows.Forms.Label notNotifyLabel;
		private System.Windows.Forms.Button notNotifyAddButton;
		private System.Windows.Forms.Button notNotifyDelButton;
		private System.Windows.Forms.Button notNotifyEditButton;
		private System.Windows.Forms.ListView notNotifyListView;
		private System.Windows.Forms.Label notNotifyDesc2Label;
		private System.Windows.Forms.Label notNotifyDesc1Label;
		private System.Windows.Forms.Label delListLabel;
		private System.Windows.Forms.Button delDelButton;
		private System.Windows.Forms.Button delEditButton;
		private System.Windows.Forms.Button delAddButton;
		private System.Windows.Forms.ListView delListView;
		private System.Windows.Forms.Label delDesc2Label;
		private System.Windows.Forms.Label delDesc1Label;
		private System.Windows.Forms.ColumnHeader notifyNameColumnHeader;
		private System.Windows.Forms.ColumnHeader notNotifyNameColumnHeader;
		private System.Windows.Forms.ColumnHeader delNameColumnHeader;
		private System.Windows.Forms.ColumnHeader delUseColumnHeader;
		private System.Windows.Forms.ColumnHeader notifyUseColumnHeader;
		/// <summary>
		/// Stays null until the MailFilterManager property is set, and both CreateFilterListViews
		/// and okButton_Click dereference it without a check.
		/// </summary>
		private MailFilterManager mailFilterManager = null;
		private System.Windows.Forms.ColumnHeader notNotifyUseColumnHeader;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion
		#region メンバ変数
		/// <summary>
		/// 拡張ヘッダ名文字列リスト
		/// </summary>
		private ArrayList extendHeaderNameList = new ArrayList();
		/// <summary>
		/// リストビュー比較オブジェクト
		/// </summary>
		private ListViewColumComparer listViewColumComparer = new ListViewColumComparer();
		/// <summary>
		/// ソートされた列番号
		/// </summary>
		private int notifySortedColumIndex = 1;
		/// <summary>
		/// 昇順かどうか
		/// </summary>
		private bool notifyAscending = true;
		/// <summary>
		/// ソートされた列番号
		/// </summary>
		private int notNotifySortedColumIndex = 1;
		/// <summary>
		/// 昇順かどうか
		/// </summary>
		private bool notNotifyAscending = true;
		/// <summary>
		/// ソートされた列番号
		/// </summary>
		private int deleteSortedColumIndex = 1;
		/// <summary>
		/// 昇順かどうか
		/// </summary>
		private bool deleteAscending = true;
		#endregion
		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		internal FilterSettingDialog()
		{
			//
			// サポート : Windows フォーム デザイナ
			//
			InitializeComponent();

			// ヘッダ名文字列リストを読み込む
			ReadExtendHeaderNameList();

			// リストビュー比較オブジェクトにチェックボックスありを設定する
			listViewColumComparer.HasCheckBox = true;
		}
		#endregion
		#region インスタンス破棄
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FilterSettingDialog));
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.notifyTabPage = new System.Windows.Forms.TabPage();
			this.notifyListLabel = new System.Windows.Forms.Label();
			this.notifyDelButton = new System.Windows.Forms.Button();
			this.notifyEditButton = new System.Windows.Forms.Button();
			this.notifyAddButton = new System.Windows.Forms.Button();
			this.notifyListView = new System.Windows.Forms.ListView();
			this.notifyUseColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.notifyNameColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.notifyDesc2Label = new System.Windows.Forms.Label();
			this.notifyDesc1Label = new System.Windows.Forms.Label();
			this.notNotifyTabPage = new System.Windows.Forms.TabPage();
			this.notNotifyLabel = new System.Windows.Forms.Label();
			this.notNotifyDelButton = new System.Windows.Forms.Button();
			this.notNotifyEditButton = new System.Windows.Forms.Button();
			this.notNotifyAddButton = new System.Windows.Forms.Button();
			this.notNotifyListView = new System.Windows.Forms.ListView();
			this.notNotifyUseColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.notNotifyNameColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.notNotifyDesc2Label = new System.Windows.Forms.Label();
			this.notNotifyDesc1Label = new System.Windows.Forms.Label();
			this.delTabPage = new System.Windows.Forms.TabPage();
			this.delListLabel = new System.Windows.Forms.Label();
			this.delDelButton = new System.Windows.Forms.Button();
			this.delEditButton = new System.Windows.Forms.Button();
			this.delAddButton = new System.Windows.Forms.Button();
			this.delListView = new System.Windows.Forms.ListView();
			this.delUseColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.delNameColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.delDesc2Label = new System.Windows.Forms.Label();
			this.delDesc1Label = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.tabControl1.SuspendLayout();
			this.notifyTabPage.SuspendLayout();
			this.notNotifyTabPage.SuspendLayout();
			this.delTabPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tabControl1.Controls.Add(this.notifyTabPage);
			this.tabControl1.Controls.Add(this.notNotifyTabPage);
			this.tabControl1.Controls.Add(this.delTabPage);
			this.tabControl1.Location = new System.Drawing.Point(8, 8);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(478, 382);
			this.tabControl1.TabIndex = 0;
			// 
			// notifyTabPage
			// 
			// The lists and their buttons keep the default anchor: under Mono's auto-scaling a control
			// anchored inside a tab page grows with the page and again by the scale, which put the
			// buttons below the page.
			this.notifyTabPage.Controls.Add(this.notifyListLabel);
			this.notifyTabPage.Controls.Add(this.notifyDelButton);
			this.notifyTabPage.Controls.Add(this.notifyEditButton);
			this.notifyTabPage.Controls.Add(this.notifyAddButton);
			this.notifyTabPage.Controls.Add(this.notifyListView);
			this.notifyTabPage.Controls.Add(this.notifyDesc2Label);
			this.notifyTabPage.Controls.Add(this.notifyDesc1Label);
			this.notifyTabPage.Location = new System.Drawing.Point(4, 21);
			this.notifyTabPage.Name = "notifyTabPage";
			this.notifyTabPage.Size = new System.Drawing.Size(470, 357);
			this.notifyTabPage.TabIndex = 0;
			this.notifyTabPage.Text = "着信通知ありメール";
			// 
			// notifyListLabel
			// 
			this.notifyListLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.notifyListLabel.Location = new System.Drawing.Point(8, 51);
			this.notifyListLabel.Name = "notifyListLabel";
			this.notifyListLabel.Size = new System.Drawing.Size(446, 16);
			this.notifyListLabel.TabIndex = 3;
			this.notifyListLabel.Text = "登録されている条件(&L)";
			// 
			// notifyDelButton
			// 
			this.notifyDelButton.Enabled = false;
			this.notifyDelButton.Location = new System.Drawing.Point(303, 318);
			this.notifyDelButton.Name = "notifyDelButton";
			this.notifyDelButton.Size = new System.Drawing.Size(96, 24);
			this.notifyDelButton.TabIndex = 7;
			this.notifyDelButton.Text = "削除(&D)";
			this.notifyDelButton.Click += new System.EventHandler(this.notifyDelButton_Click);
			// 
			// notifyEditButton
			// 
			this.notifyEditButton.Enabled = false;
			this.notifyEditButton.Location = new System.Drawing.Point(183, 318);
			this.notifyEditButton.Name = "notifyEditButton";
			this.notifyEditButton.Size = new System.Drawing.Size(96, 24);
			this.notifyEditButton.TabIndex = 6;
			this.notifyEditButton.Text = "編集(&E)";
			this.notifyEditButton.Click += new System.EventHandler(this.notifyEditButton_Click);
			// 
			// notifyAddButton
			// 
			this.notifyAddButton.Location = new System.Drawing.Point(63, 318);
			this.notifyAddButton.Name = "notifyAddButton";
			this.notifyAddButton.Size = new System.Drawing.Size(96, 24);
			this.notifyAddButton.TabIndex = 5;
			this.notifyAddButton.Text = "追加(&A)";
			this.notifyAddButton.Click += new System.EventHandler(this.notifyAddButton_Click);
			// 
			// notifyListView
			// 
			this.notifyListView.CheckBoxes = true;
			this.notifyListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							  this.notifyUseColumnHeader,
																							  this.notifyNameColumnHeader});
			this.notifyListView.FullRowSelect = true;
			this.notifyListView.HideSelection = false;
			this.notifyListView.Location = new System.Drawing.Point(8, 72);
			this.notifyListView.MultiSelect = false;
			this.notifyListView.Name = "notifyListView";
			this.notifyListView.Size = new System.Drawing.Size(454, 230);
			this.notifyListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.notifyListView.TabIndex = 4;
			this.notifyListView.View = System.Windows.Forms.View.Details;
			this.notifyListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.notifyListView_ColumnClick);
			this.notifyListView.SelectedIndexChanged += new System.EventHandler(this.notifyListView_SelectedIndexChanged);
			this.notifyListView.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.notifyListView_ItemCheck);
			// 
			// notifyUseColumnHeader
			// 
			this.notifyUseColumnHeader.Text = "";
			this.notifyUseColumnHeader.Width = 20;
			// 
			// notifyNameColumnHeader
			// 
			this.notifyNameColumnHeader.Text = "フィルタ名";
			this.notifyNameColumnHeader.Width = 414;
			// 
			// notifyDesc2Label
			// 
			this.notifyDesc2Label.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.notifyDesc2Label.Location = new System.Drawing.Point(16, 27);
			this.notifyDesc2Label.Name = "notifyDesc2Label";
			this.notifyDesc2Label.Size = new System.Drawing.Size(438, 16);
			this.notifyDesc2Label.TabIndex = 2;
			this.notifyDesc2Label.Text = "※他の条件を指定している場合に設定";
			// 
			// notifyDesc1Label
			// 
			this.notifyDesc1Label.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.notifyDesc1Label.Location = new System.Drawing.Point(8, 11);
			this.notifyDesc1Label.Name = "notifyDesc1Label";
			this.notifyDesc1Label.Size = new System.Drawing.Size(446, 16);
			this.notifyDesc1Label.TabIndex = 1;
			this.notifyDesc1Label.Text = "着信した時に通知を行うメールの条件を設定します。";
			// 
			// notNotifyTabPage
			// 
			this.notNotifyTabPage.Controls.Add(this.notNotifyLabel);
			this.notNotifyTabPage.Controls.Add(this.notNotifyDelButton);
			this.notNotifyTabPage.Controls.Add(this.notNotifyEditButton);
			this.notNotifyTabPage.Controls.Add(this.notNotifyAddButton);
			this.notNotifyTabPage.Controls.Add(this.notNotifyListView);
			this.notNotifyTabPage.Controls.Add(this.notNotifyDesc2Label);
			this.notNotifyTabPage.Controls.Add(this.notNotifyDesc1Label);
			this.notNotifyTabPage.Location = new System.Drawing.Point(4, 21);
			this.notNotifyTabPage.Name = "notNotifyTabPage";
			this.notNotifyTabPage.Size = new System.Drawing.Size(470, 357);
			this.notNotifyTabPage.TabIndex = 1;
			this.notNotifyTabPage.Text = "着信通知なしメール";
			// 
			// notNotifyLabel
			// 
			this.notNotifyLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.notNotifyLabel.Location = new System.Drawing.Point(8, 51);
			this.notNotifyLabel.Name = "notNotifyLabel";
			this.notNotifyLabel.Size = new System.Drawing.Size(454, 16);
			this.notNotifyLabel.TabIndex = 3;
			this.notNotifyLabel.Text = "登録されている条件(&L)";
			// 
			// notNotifyDelButton
			// 
			this.notNotifyDelButton.Enabled = false;
			this.notNotifyDelButton.Location = new System.Drawing.Point(303, 318);
			this.notNotifyDelButton.Name = "notNotifyDelButton";
			this.notNotifyDelButton.Size = new System.Drawing.Size(96, 24);
			this.notNotifyDelButton.TabIndex = 7;
			this.notNotifyDelButton.Text = "削除(&D)";
			this.notNotifyDelButton.Click += new System.EventHandler(this.notNotifyDelButton_Click);
			// 
			// notNotifyEditButton
			// 
			this.notNotifyEditButton.Enabled = false;
			this.notNotifyEditButton.Location = new System.Drawing.Point(183, 318);
			this.notNotifyEditButton.Name = "notNotifyEditButton";
			this.notNotifyEditButton.Size = new System.Drawing.Size(96, 24);
			this.notNotifyEditButton.TabIndex = 6;
			this.notNotifyEditButton.Text = "編集(&E)";
			this.notNotifyEditButton.Click += new System.EventHandler(this.notNotifyEditButton_Click);
			// 
			// notNotifyAddButton
			// 
			this.notNotifyAddButton.Location = new System.Drawing.Point(63, 318);
			this.notNotifyAddButton.Name = "notNotifyAddButton";
			this.notNotifyAddButton.Size = new System.Drawing.Size(96, 24);
			this.notNotifyAddButton.TabIndex = 5;
			this.notNotifyAddButton.Text = "追加(&A)";
			this.notNotifyAddButton.Click += new System.EventHandler(this.notNotifyAddButton_Click);
			// 
			// notNotifyListView
			// 
			this.notNotifyListView.CheckBoxes = true;
			this.notNotifyListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								 this.notNotifyUseColumnHeader,
																								 this.notNotifyNameColumnHeader});
			this.notNotifyListView.FullRowSelect = true;
			this.notNotifyListView.HideSelection = false;
			this.notNotifyListView.Location = new System.Drawing.Point(8, 72);
			this.notNotifyListView.MultiSelect = false;
			this.notNotifyListView.Name = "notNotifyListView";
			this.notNotifyListView.Size = new System.Drawing.Size(454, 230);
			this.notNotifyListView.Sorting = System.Windows.Forms.SortOrder.Descending;
			this.notNotifyListView.TabIndex = 4;
			this.notNotifyListView.View = System.Windows.Forms.View.Details;
			this.notNotifyListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.notNotifyListView_ColumnClick);
			this.notNotifyListView.SelectedIndexChanged += new System.EventHandler(this.notNotifyListView_SelectedIndexChanged);
			this.notNotifyListView.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.notNotifyListView_ItemCheck);
			// 
			// notNotifyUseColumnHeader
			// 
			this.notNotifyUseColumnHeader.Text = "";
			this.notNotifyUseColumnHeader.Width = 20;
			// 
			// notNotifyNameColumnHeader
			// 
			this.notNotifyNameColumnHeader.Text = "フィルタ名";
			this.notNotifyNameColumnHeader.Width = 414;
			// 
			// notNotifyDesc2Label
			// 
			this.notNotifyDesc2Label.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.notNotifyDesc2Label.Location = new System.Drawing.Point(16, 27);
			this.notNotifyDesc2Label.Name = "notNotifyDesc2Label";
			this.notNotifyDesc2Label.Size = new System.Drawing.Size(446, 16);
			this.notNotifyDesc2Label.TabIndex = 2;
			this.notNotifyDesc2Label.Text = "※通知の必要がないメールの条件がある場合に設定";
			// 
			// notNotifyDesc1Label
			// 
			this.notNotifyDesc1Label.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.notNotifyDesc1Label.Location = new System.Drawing.Point(8, 11);
			this.notNotifyDesc1Label.Name = "notNotifyDesc1Label";
			this.notNotifyDesc1Label.Size = new System.Drawing.Size(454, 16);
			this.notNotifyDesc1Label.TabIndex = 1;
			this.notNotifyDesc1Label.Text = "着信した時に通知を行わないメールの条件を設定します。";
			// 
			// delTabPage
			// 
			this.delTabPage.Controls.Add(this.delListLabel);
			this.delTabPage.Controls.Add(this.delDelButton);
			this.delTabPage.Controls.Add(this.delEditButton);
			this.delTabPage.Controls.Add(this.delAddButton);
			this.delTabPage.Controls.Add(this.delListView);
			this.delTabPage.Controls.Add(this.delDesc2Label);
			this.delTabPage.Controls.Add(this.delDesc1Label);
			this.delTabPage.Location = new System.Drawing.Point(4, 21);
			this.delTabPage.Name = "delTabPage";
			this.delTabPage.Size = new System.Drawing.Size(470, 357);
			this.delTabPage.TabIndex = 2;
			this.delTabPage.Text = "削除メール";
			// 
			// delListLabel
			// 
			this.delListLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.delListLabel.Location = new System.Drawing.Point(8, 51);
			this.delListLabel.Name = "delListLabel";
			this.delListLabel.Size = new System.Drawing.Size(454, 16);
			this.delListLabel.TabIndex = 3;
			this.delListLabel.Text = "登録されている条件(&L)";
			// 
			// delDelButton
			// 
			this.delDelButton.Enabled = false;
			this.delDelButton.Location = new System.Drawing.Point(303, 318);
			this.delDelButton.Name = "delDelButton";
			this.delDelButton.Size = new System.Drawing.Size(96, 24);
			this.delDelButton.TabIndex = 7;
			this.delDelButton.Text = "削除(&D)";
			this.delDelButton.Click += new System.EventHandler(this.delDelButton_Click);
			// 
			// delEditButton
			// 
			this.delEditButton.Enabled = false;
			this.delEditButton.Location = new System.Drawing.Point(183, 318);
			this.delEditButton.Name = "delEditButton";
			this.delEditButton.Size = new System.Drawing.Size(96, 24);
			this.delEditButton.TabIndex = 6;
			this.delEditButton.Text = "編集(&E)";
			this.delEditButton.Click += new System.EventHandler(this.delEditButton_Click);
			// 
			// delAddButton
			// 
			this.delAddButton.Location = new System.Drawing.Point(63, 318);
			this.delAddButton.Name = "delAddButton";
			this.delAddButton.Size = new System.Drawing.Size(96, 24);
			this.delAddButton.TabIndex = 5;
			this.delAddButton.Text = "追加(&A)";
			this.delAddButton.Click += new System.EventHandler(this.delAddButton_Click);
			// 
			// delListView
			// 
			this.delListView.CheckBoxes = true;
			this.delListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						   this.delUseColumnHeader,
																						   this.delNameColumnHeader});
			this.delListView.FullRowSelect = true;
			this.delListView.HideSelection = false;
			this.delListView.Location = new System.Drawing.Point(8, 72);
			this.delListView.MultiSelect = false;
			this.delListView.Name = "delListView";
			this.delListView.Size = new System.Drawing.Size(454, 235);
			this.delListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.delListView.TabIndex = 4;
			this.delListView.View = System.Windows.Forms.View.Details;
			this.delListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.delListView_ColumnClick);
			this.delListView.SelectedIndexChanged += new System.EventHandler(this.delListView_SelectedIndexChanged);
			this.delListView.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.delListView_ItemCheck);
			// 
			// delUseColumnHeader
			// 
			this.delUseColumnHeader.Text = "";
			this.delUseColumnHeader.Width = 20;
			// 
			// delNameColumnHeader
			// 
			this.delNameColumnHeader.Text = "フィルタ名";
			this.delNameColumnHeader.Width = 414;
			// 
			// delDesc2Label
			// 
			this.delDesc2Label.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.delDesc2Label.Location = new System.Drawing.Point(16, 27);
			this.delDesc2Label.Name = "delDesc2Label";
			this.delDesc2Label.Size = new System.Drawing.Size(446, 16);
			this.delDesc2Label.TabIndex = 2;
			this.delDesc2Label.Text = "※メールは削除されるので、注意して設定してください";
			// 
			// delDesc1Label
			// 
			this.delDesc1Label.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.delDesc1Label.Location = new System.Drawing.Point(8, 11);
			this.delDesc1Label.Name = "delDesc1Label";
			this.delDesc1Label.Size = new System.Drawing.Size(454, 16);
			this.delDesc1Label.TabIndex = 1;
			this.delDesc1Label.Text = "着信した時に削除するメールの条件を設定します。";
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(254, 406);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(96, 24);
			this.okButton.TabIndex = 20;
			this.okButton.Text = "確認(&O)";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(358, 406);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(96, 24);
			this.cancelButton.TabIndex = 21;
			this.cancelButton.Text = "キャンセル(&C)";
			// 
			// FilterSettingDialog
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(496, 437);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.tabControl1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FilterSettingDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "フィルタ設定";
			this.tabControl1.ResumeLayout(false);
			this.notifyTabPage.ResumeLayout(false);
			this.notNotifyTabPage.ResumeLayout(false);
			this.delTabPage.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region ヘッダ名文字列リストを読み込む
		/// <summary>
		/// ヘッダ名文字列リストを読み込む
		/// </summary>
		private void ReadExtendHeaderNameList()
		{
			// Declared outside the try so the finally block can close it. It stays null when the
			// file does not exist, and then there is nothing to close.
			XmlTextReader reader = null;
			try
			{
				// 設定ファイルオブジェクトを作成
				string appPath = Application.StartupPath;	// 実行ファイル(.exe)があるディレクトリ
				// The read path is the startup directory plus a fixed file name, and
				// WriteExtendHeaderNameList writes to the same path. A name list saved on OK is
				// therefore what the next dialog instance reads.
				FileInfo settingFileInfo = new FileInfo(appPath + @"\ExtHeader.xml");
				if (settingFileInfo.Exists)
				{
					// Clearing first means the list holds only what this read finds, even if it
					// already held entries.
					extendHeaderNameList.Clear();
					// 設定ファイルリーダーストリーム
					StreamReader streamReader = new StreamReader(
						new FileStream(
												settingFileInfo.FullName,
												FileMode.Open,
												FileAccess.Read,
												FileShare.Read),
												System.Text.Encoding.Default);
					// 設定ファイルXMLリーダー
					reader = new XmlTextReader(streamReader);
					// With no resolver set, an external DTD or entity reference in the file is not
					// fetched.
					reader.XmlResolver = null;
					// 設定ファイルを読み込む
					while (reader.Read())
					{
						// エレメントの開始タグのとき
						if (reader.IsStartElement() && (reader.Name == "Header"))
						{
							// Each element named Header adds its text content, at any depth in the
							// document, while the root and all other elements are skipped. For a
							// file with two Header elements holding X-A and X-B, the list ends as
							// X-A, X-B in file order.
							extendHeaderNameList.Add(reader.ReadString());
						}
					}
				}
				else
				{
					// When the file is missing, the result is an empty list rather than an error,
					// so the dialog still opens and a later OK creates the file.
					extendHeaderNameList = new ArrayList();
				}
			}
			catch (Exception)
			{
				// A read or parse failure propagates unchanged, so the constructor fails and the
				// dialog is never created.
				throw;
			}
			finally
			{
				if (reader != null)
				{
					try
					{
						// A failure while closing is swallowed, so it cannot replace an exception
						// that is already leaving the try block.
						reader.Close();reader = null;
					}
					catch (Exception)
					{
					}
				}
			}
			return;
		}
		#endregion

		#region ヘッダ名文字列リストを書き込む
		/// <summary>
		/// ヘッダ名文字列リストを書き込む
		/// </summary>
		private void WriteExtendHeaderNameList()
		{
			XmlTextWriter writer = null;
			try
			{
				// 設定ファイルをストリームオブジェクトに変換
				string appPath = Application.StartupPath;	// 実行ファイル(.exe)があるディレクトリ
				// FileMode.Create truncates any existing file, so the whole file is rewritten from
				// the in-memory list each time. FileShare.None blocks other opens of the file
				// while it is being written.
				FileStream settingFileStream = new FileStream(appPath+@"\ExtHeader.xml", FileMode.Create, FileAccess.Write, FileShare.None);
				// 設定ファイルXMLライター
				writer = new XmlTextWriter(settingFileStream, System.Text.Encoding.Default);
				writer.Formatting = Formatting.Indented;
				// The declaration is written with standalone set to no. The text is encoded with
				// the system default encoding, the same encoding the reader decodes with.
				writer.WriteStartDocument(false);
				writer.WriteStartElement("ExtendHeaders");
				for (int i=0;i<extendHeaderNameList.Count;i++)
				{
					// Each entry is written through ToString in list order, and an empty list
					// still produces an empty ExtendHeaders root element.
					writer.WriteElementString("Header", extendHeaderNameList[i].ToString());
					writer.Flush();
				}
				writer.WriteEndElement();
				writer.Flush();
			}
			catch (Exception)
			{
				// Any failure in the try block, opening the file included, is replaced by a new
				// Exception with a fixed message and no inner exception. Because OK calls this
				// method last, the manager's filter lists have already been replaced when this
				// exception is thrown.
				throw new Exception("設定ファイル書込み中に例外が発生しました。");
			}
			finally
			{
				if (writer != null)
				{
					try
					{
						// Errors raised while closing the writer are ignored.
						writer.Close();writer = null;
					}
					catch (Exception)
					{
					}
				}
			}
			return;
		}
		#endregion

		#region フィルタリストビューを作成
		/// <summary>
		/// フィルタリストビューを作成
		/// </summary>
		private void CreateFilterListViews()
		{
			// 着信通知ありメールフィルタ
			notifyListView.ListViewItemSorter = listViewColumComparer;
			// ArrayList.Clone copies only the list, so each list item gets a copy of its
			// MailFilterGroup. Edits and check toggles change the copies, which reach the
			// manager only when OK is pressed.
			ArrayList cloneFilterList = (ArrayList)mailFilterManager.NotifyFilterList.Clone();
			for (int i=0;i<mailFilterManager.NotifyFilterList.Count;i++)
			{
				FilterGroupListViewItem item = new FilterGroupListViewItem();
				// The cast requires every entry in the manager's list to be a MailFilterGroup.
				item.MailFilterGroup = ((MailFilterGroup)cloneFilterList[i]).Clone();
				notifyListView.Items.Add(item);
			}

			// 着信通知なしメールフィルタ
			notNotifyListView.ListViewItemSorter = listViewColumComparer;
			ArrayList cloneFilterList2 = (ArrayList)mailFilterManager.NotNotifyFilterList.Clone();
			for (int i=0;i<cloneFilterList2.Count;i++)
			{
				FilterGroupListViewItem item = new FilterGroupListViewItem();
				item.MailFilterGroup = ((MailFilterGroup)cloneFilterList2[i]).Clone();
				notNotifyListView.Items.Add(item);
			}

			// 削除メールフィルタ
			delListView.ListViewItemSorter = listViewColumComparer;
			ArrayList cloneFilterList3 = (ArrayList)mailFilterManager.DeleteFilterList.Clone();
			for (int i=0;i<cloneFilterList3.Count;i++)
			{
				FilterGroupListViewItem item = new FilterGroupListViewItem();
				item.MailFilterGroup = ((MailFilterGroup)cloneFilterList3[i]).Clone();
				delListView.Items.Add(item);
			}
		}
		#endregion

		#region 着信通知ありメールフィルタリストビューの選択状態変更時
		/// <summary>
		/// 着信通知ありメールフィルタリストビューの選択状態変更時
		/// </summary>
		private void notifyListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Edit and Delete both read SelectedIndices[0] without checking, so enabling them only
			// while a row is selected is what keeps them from running with no selection.
			// MultiSelect is off, so at most one row can be selected.
			if (notifyListView.SelectedItems.Count>0)
			{
				notifyEditButton.Enabled = true;
				notifyDelButton.Enabled = true;
			}
			else
			{
				notifyEditButton.Enabled = false;
				notifyDelButton.Enabled = false;
			}
		}
		#endregion

		#region 着信通知ありメールフィルタ追加ボタン押下時
		/// <summary>
		/// 着信通知ありメールフィルタ追加ボタン押下時
		/// </summary>
		private void notifyAddButton_Click(object sender, System.EventArgs e)
		{
			// A new input dialog is created for each click and disposed at the end of the handler,
			// whether or not OK was pressed.
			FilterInputDialog dialog = new FilterInputDialog();
			// 拡張ヘッダ名文字列リスト
			dialog.ExtendHeaderNameList = extendHeaderNameList;
			// フィルタ名文字列リストを作成
			ArrayList filterNameList = new ArrayList();
			for (int i=0;i<notifyListView.Items.Count;i++)
			{
				FilterGroupListViewItem item = (FilterGroupListViewItem)notifyListView.Items[i];
				// The names of all groups already in this list are passed to the input dialog.
				filterNameList.Add(item.MailFilterGroup.GroupName);
			}
			// 新しいフィルタ名文字列リストを設定
			dialog.FilterNameList = filterNameList;
			dialog.isInitProc = false;
			dialog.ShowDialog(this);
			// The outcome is read from IsOKButtonClicked, not from the value that ShowDialog
			// returns.
			if (dialog.IsOKButtonClicked)
			{
				FilterGroupListViewItem item = new FilterGroupListViewItem();
				MailFilterGroup group = new MailFilterGroup();
				// フィルタ名
				group.GroupName = dialog.FilterName;
				// A new group and its condition A always start enabled; only conditions B and C
				// take their enabled state from the dialog.
				group.IsUse = true;
				group.Combination = dialog.Combination;
				// 条件Aフィルタ
				MailFilter filter = new MailFilter();
				// Filters are added in the order A, B, C, so FilterList indexes 0, 1 and 2 are
				// what the edit handlers read back. A group made here always holds exactly three
				// filters.
				group.FilterList.Add(filter);
				filter.IsUse = true;
				filter.HeaderName = dialog.HeaderNameA;
				filter.IsNotContainName = dialog.IsNotContainNameA;
				filter.HeaderValue = dialog.HeaderValueA;
				filter.IsEquation = dialog.IsEquationA;
				filter.IsRegex = dialog.IsRegexA;
				filter.Condition = dialog.ConditionA;
				// 条件Bフィルタ
				filter = new MailFilter();
				group.FilterList.Add(filter);
				filter.IsUse = dialog.IsUseB;
				filter.HeaderName = dialog.HeaderNameB;
				filter.IsNotContainName = dialog.IsNotContainNameB;
				filter.HeaderValue = dialog.HeaderValueB;
				filter.IsEquation = dialog.IsEquationB;
				filter.IsRegex = dialog.IsRegexB;
				filter.Condition = dialog.ConditionB;
				// 条件Cフィルタ
				filter = new MailFilter();
				group.FilterList.Add(filter);
				filter.IsUse = dialog.IsUseC;
				filter.HeaderName = dialog.HeaderNameC;
				filter.IsNotContainName = dialog.IsNotContainNameC;
				filter.HeaderValue = dialog.HeaderValueC;
				filter.IsEquation = dialog.IsEquationC;
				filter.IsRegex = dialog.IsRegexC;
				filter.Condition = dialog.ConditionC;

				item.MailFilterGroup = group;
				// The new row exists only in the list view; the manager receives it when OK is
				// pressed.
				notifyListView.Items.Add(item);
			}
			dialog.Dispose();
			dialog = null;
		}
		#endregion

		#region 着信通知ありメールフィルタ編集ボタン押下時
		/// <summary>
		/// 着信通知ありメールフィルタ編集ボタン押下時
		/// </summary>
		private void notifyEditButton_Click(object sender, System.EventArgs e)
		{
			FilterInputDialog dialog = new FilterInputDialog();
			// 拡張ヘッダ名文字列リスト
			dialog.ExtendHeaderNameList = extendHeaderNameList;
			// フィルタ名文字列リストを作成(自分以外)
			ArrayList filterNameList = new ArrayList();
			for (int i=0;i<notifyListView.Items.Count;i++)
			{
				// Skipping the selected index leaves the edited group's own name out, so only the
				// other groups' names are passed. For example, rows a, b and c with b selected
				// give the list a, c.
				if (i!=notifyListView.SelectedIndices[0])
				{
					FilterGroupListViewItem item = (FilterGroupListViewItem)notifyListView.Items[i];
					filterNameList.Add(item.MailFilterGroup.GroupName);
				}
			}
			dialog.FilterNameList = filterNameList;

			// With MultiSelect off, SelectedItems[0] and SelectedIndices[0] refer to the same
			// single row.
			FilterGroupListViewItem item2 = (FilterGroupListViewItem)notifyListView.SelectedItems[0];
			MailFilterGroup group = item2.MailFilterGroup;
			// IsInitProc is raised while the stored values are copied into the dialog and lowered
			// afterwards. Combination is assigned only after it has been lowered.
			dialog.IsInitProc = true;
			// フィルタ名
			dialog.FilterName = group.GroupName;
			// 条件Aフィルタ
			MailFilter filter = (MailFilter)group.FilterList[0];
			dialog.HeaderNameA = filter.HeaderName;
			dialog.IsNotContainNameA = filter.IsNotContainName;
			dialog.HeaderValueA = filter.HeaderValue;
			dialog.IsEquationA = filter.IsEquation;
			dialog.IsRegexA = filter.IsRegex;
			dialog.ConditionA = filter.Condition;
			// 条件Bフィルタ
			filter = (MailFilter)group.FilterList[1];
			// The dialog carries an enabled flag only for conditions B and C, so condition A's
			// IsUse is neither shown nor changed by an edit.
			dialog.IsUseB = filter.IsUse;
			dialog.HeaderNameB = filter.HeaderName;
			dialog.IsNotContainNameB = filter.IsNotContainName;
			dialog.HeaderValueB = filter.HeaderValue;
			dialog.IsEquationB = filter.IsEquation;
			dialog.IsRegexB = filter.IsRegex;
			dialog.ConditionB = filter.Condition;
			// 条件Cフィルタ
			filter = (MailFilter)group.FilterList[2];
			dialog.IsUseC = filter.IsUse;
			dialog.HeaderNameC = filter.HeaderName;
			dialog.IsNotContainNameC = filter.IsNotContainName;
			dialog.HeaderValueC = filter.HeaderValue;
			dialog.IsEquationC = filter.IsEquation;
			dialog.IsRegexC = filter.IsRegex;
			dialog.ConditionC = filter.Condition;
			dialog.IsInitProc = false;
			dialog.Combination = group.Combination;
			dialog.ShowDialog(this);
			// On OK, the item's group object is updated in place; the manager gets it with this
			// dialog's OK.
			if (dialog.IsOKButtonClicked)
			{
				// フィルタ名
				group.GroupName = dialog.FilterName;
				group.Combination = dialog.Combination;
				// 条件Aフィルタ
				filter = (MailFilter)group.FilterList[0];
				filter.HeaderName = dialog.HeaderNameA;
				filter.IsNotContainName = dialog.IsNotContainNameA;
				filter.HeaderValue = dialog.HeaderValueA;
				filter.IsEquation = dialog.IsEquationA;
				filter.IsRegex = dialog.IsRegexA;
				filter.Condition = dialog.ConditionA;
				// 条件Bフィルタ
				filter = (MailFilter)group.FilterList[1];
				filter.IsUse = dialog.IsUseB;
				filter.HeaderName = dialog.HeaderNameB;
				filter.IsNotContainName = dialog.IsNotContainNameB;
				filter.HeaderValue = dialog.HeaderValueB;
				filter.IsEquation = dialog.IsEquationB;
				filter.IsRegex = dialog.IsRegexB;
				filter.Condition = dialog.ConditionB;
				// 条件Cフィルタ
				filter = (MailFilter)group.FilterList[2];
				filter.IsUse = dialog.IsUseC;
				filter.HeaderName = dialog.HeaderNameC;
				filter.IsNotContainName = dialog.IsNotContainNameC;
				filter.HeaderValue = dialog.HeaderValueC;
				filter.IsEquation = dialog.IsEquationC;
				filter.IsRegex = dialog.IsRegexC;
				filter.Condition = dialog.ConditionC;

				// The same group object that was edited is assigned back to the row.
				item2.MailFilterGroup = group;
			}
			dialog.Dispose();
			dialog = null;
		}
		#endregion

		#region 着信通知ありメールフィルタ削除ボタン押下時
		/// <summary>
		/// 着信通知ありメールフィルタ削除ボタン押下時
		/// </summary>
		private void notifyDelButton_Click(object sender, System.EventArgs e)
		{
			// Nothing is removed unless the user answers Yes.
			if (MessageBox.Show(this, "選択したフィルタを削除しますか？",
									  "確認",
									  MessageBoxButtons.YesNo,
									  MessageBoxIcon.Question)==DialogResult.Yes)
			{
				int selectedIndex = notifyListView.SelectedIndices[0];
				notifyListView.Items.RemoveAt(selectedIndex);
				// Selection moves to the row that now occupies the removed index. For example,
				// removing index 0 from three rows selects the former second row, now at index 0.
				if (notifyListView.Items.Count>selectedIndex)
				{
					notifyListView.Items[selectedIndex].Selected=true;
				}
				else if (notifyListView.Items.Count>0)
				{
					// When the last row was removed, for example index 2 of three, the new last
					// row (index 1) is selected. When the list becomes empty, nothing is selected,
					// and SelectedIndexChanged then disables Edit and Delete.
					notifyListView.Items[notifyListView.Items.Count-1].Selected=true;
				}
			}
		}
		#endregion

		#region 着信通知なしメールフィルタリストビューの選択状態が変更時
		/// <summary>
		/// 着信通知なしメールフィルタリストビューの選択状態が変更時
		/// </summary>
		private void notNotifyListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (notNotifyListView.SelectedItems.Count>0)
			{
				notNotifyEditButton.Enabled = true;
				notNotifyDelButton.Enabled = true;
			}
			else
			{
				notNotifyEditButton.Enabled = false;
				notNotifyDelButton.Enabled = false;
			}
		}
		#endregion

		#region 着信通知なしメールフィルタリストビューの追加ボタン押下時
		/// <summary>
		/// 着信通知なしメールフィルタリストビューの追加ボタン押下時
		/// </summary>
		private void notNotifyAddButton_Click(object sender, System.EventArgs e)
		{
			// Follows the same steps as the notify add handler, but reads names from and adds the
			// row to the no-notify list.
			FilterInputDialog dialog = new FilterInputDialog();
			// 拡張ヘッダ名文字列リスト
			dialog.ExtendHeaderNameList = extendHeaderNameList;
			// フィルタ名文字列リストを作成
			ArrayList filterNameList = new ArrayList();
			for (int i=0;i<notNotifyListView.Items.Count;i++)
			{
				FilterGroupListViewItem item = (FilterGroupListViewItem)notNotifyListView.Items[i];
				filterNameList.Add(item.MailFilterGroup.GroupName);
			}
			// 新しいフィルタ名文字列リストを設定
			dialog.FilterNameList = filterNameList;
			dialog.isInitProc = false;
			dialog.ShowDialog(this);
			if (dialog.IsOKButtonClicked)
			{
				FilterGroupListViewItem item = new FilterGroupListViewItem();
				MailFilterGroup group = new MailFilterGroup();
				// フィルタ名
				group.GroupName = dialog.FilterName;
				group.IsUse = true;
				group.Combination = dialog.Combination;
				// 条件Aフィルタ
				MailFilter filter = new MailFilter();
				group.FilterList.Add(filter);
				filter.IsUse = true;
				filter.HeaderName = dialog.HeaderNameA;
				filter.IsNotContainName = dialog.IsNotContainNameA;
				filter.HeaderValue = dialog.HeaderValueA;
				filter.IsEquation = dialog.IsEquationA;
				filter.IsRegex = dialog.IsRegexA;
				filter.Condition = dialog.ConditionA;
				// 条件Bフィルタ
				filter = new MailFilter();
				group.FilterList.Add(filter);
				filter.IsUse = dialog.IsUseB;
				filter.HeaderName = dialog.HeaderNameB;
				filter.IsNotContainName = dialog.IsNotContainNameB;
				filter.HeaderValue = dialog.HeaderValueB;
				filter.IsEquation = dialog.IsEquationB;
				filter.IsRegex = dialog.IsRegexB;
				filter.Condition = dialog.ConditionB;
				// 条件Cフィルタ
				filter = new MailFilter();
				group.FilterList.Add(filter);
				filter.IsUse = dialog.IsUseC;
				filter.HeaderName = dialog.HeaderNameC;
				filter.IsNotContainName = dialog.IsNotContainNameC;
				filter.HeaderValue = dialog.HeaderValueC;
				filter.IsEquation = dialog.IsEquationC;
				filter.IsRegex = dialog.IsRegexC;
				filter.Condition = dialog.ConditionC;

				item.MailFilterGroup = group;
				notNotifyListView.Items.Add(item);
			}
			dialog.Dispose();
			dialog = null;
		}
		#endregion

		#region 着信通知なしメールフィルタリストビューの編集ボタン押下時
		/// <summary>
		/// 着信通知なしメールフィルタリストビューの編集ボタン押下時
		/// </summary>
		private void notNotifyEditButton_Click(object sender, System.EventArgs e)
		{
			FilterInputDialog dialog = new FilterInputDialog();
			// 拡張ヘッダ名文字列リスト
			dialog.ExtendHeaderNameList = extendHeaderNameList;
			// フィルタ名文字列リストを作成(自分以外)
			ArrayList filterNameList = new ArrayList();
			for (int i=0;i<notNotifyListView.Items.Count;i++)
			{
				// As in the notify edit handler, the selected group's own name is left out of the
				// name list.
				if (i!=notNotifyListView.SelectedIndices[0])
				{
					FilterGroupListViewItem item = (FilterGroupListViewItem)notNotifyListView.Items[i];
					filterNameList.Add(item.MailFilterGroup.GroupName);
				}
			}
			dialog.FilterNameList = filterNameList;

			// Relies on the selection that notNotifyListView_SelectedIndexChanged requires before
			// enabling this button.
			FilterGroupListViewItem item2 = (FilterGroupListViewItem)notNotifyListView.SelectedItems[0];
			MailFilterGroup group = item2.MailFilterGroup;
			dialog.IsInitProc = true;
			// フィルタ名
			dialog.FilterName = group.GroupName;
			// 条件Aフィルタ
			MailFilter filter = (MailFilter)group.FilterList[0];
			dialog.HeaderNameA = filter.HeaderName;
			dialog.IsNotContainNameA = filter.IsNotContainName;
			dialog.HeaderValueA = filter.HeaderValue;
			dialog.IsEquationA = filter.IsEquation;
			dialog.IsRegexA = filter.IsRegex;
			dialog.ConditionA = filter.Condition;
			// 条件Bフィルタ
			filter = (MailFilter)group.FilterList[1];
			dialog.IsUseB = filter.IsUse;
			dialog.HeaderNameB = filter.HeaderName;
			dialog.IsNotContainNameB = filter.IsNotContainName;
			dialog.HeaderValueB = filter.HeaderValue;
			dialog.IsEquationB = filter.IsEquation;
			dialog.IsRegexB = filter.IsRegex;
			dialog.ConditionB = filter.Condition;
			// 条件Cフィルタ
			filter = (MailFilter)group.FilterList[2];
			dialog.IsUseC = filter.IsUse;
			dialog.HeaderNameC = filter.HeaderName;
			dialog.IsNotContainNameC = filter.IsNotContainName;
			dialog.HeaderValueC = filter.HeaderValue;
			dialog.IsEquationC = filter.IsEquation;
			dialog.IsRegexC = filter.IsRegex;
			dialog.ConditionC = filter.Condition;
			dialog.IsInitProc = false;
			dialog.Combination = group.Combination;
			dialog.ShowDialog(this);
			if (dialog.IsOKButtonClicked)
			{
				// フィルタ名
				group.GroupName = dialog.FilterName;
				group.Combination = dialog.Combination;
				// 条件Aフィルタ
				filter = (MailFilter)group.FilterList[0];
				filter.HeaderName = dialog.HeaderNameA;
				filter.IsNotContainName = dialog.IsNotContainNameA;
				filter.HeaderValue = dialog.HeaderValueA;
				filter.IsEquation = dialog.IsEquationA;
				filter.IsRegex = dialog.IsRegexA;
				filter.Condition = dialog.ConditionA;
				// 条件Bフィルタ
				filter = (MailFilter)group.FilterList[1];
				filter.IsUse = dialog.IsUseB;
				filter.HeaderName = dialog.HeaderNameB;
				filter.IsNotContainName = dialog.IsNotContainNameB;
				filter.HeaderValue = dialog.HeaderValueB;
				filter.IsEquation = dialog.IsEquationB;
				filter.IsRegex = dialog.IsRegexB;
				filter.Condition = dialog.ConditionB;
				// 条件Cフィルタ
				filter = (MailFilter)group.FilterList[2];
				filter.IsUse = dialog.IsUseC;
				filter.HeaderName = dialog.HeaderNameC;
				filter.IsNotContainName = dialog.IsNotContainNameC;
				filter.HeaderValue = dialog.HeaderValueC;
				filter.IsEquation = dialog.IsEquationC;
				filter.IsRegex = dialog.IsRegexC;
				filter.Condition = dialog.ConditionC;

				item2.MailFilterGroup = group;
			}
			dialog.Dispose();
			dialog = null;
		}
		#endregion

		#region 着信通知なしメールフィルタリストビューの削除ボタン押下時
		/// <summary>
		/// 着信通知なしメールフィルタリストビューの削除ボタン押下時
		/// </summary>
		private void notNotifyDelButton_Click(object sender, System.EventArgs e)
		{
			if (MessageBox.Show(this, "選択したフィルタを削除しますか？",
				"確認",
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question)==DialogResult.Yes)
			{
				// Uses the same reselection rule as the notify delete handler: same index if a row
				// remains there, otherwise the last row, otherwise none.
				int selectedIndex = notNotifyListView.SelectedIndices[0];
				notNotifyListView.Items.RemoveAt(selectedIndex);
				if (notNotifyListView.Items.Count>selectedIndex)
				{
					notNotifyListView.Items[selectedIndex].Selected=true;
				}
				else if (notNotifyListView.Items.Count>0)
				{
					notNotifyListView.Items[notNotifyListView.Items.Count-1].Selected=true;
				}
			}
		}
		#endregion

		#region 削除リストビューの選択状態が変更時
		/// <summary>
		/// 削除リストビューの選択状態が変更時
		/// </summary>
		private void delListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (delListView.SelectedItems.Count>0)
			{
				delEditButton.Enabled = true;
				delDelButton.Enabled = true;
			}
			else
			{
				delEditButton.Enabled = false;
				delDelButton.Enabled = false;
			}
		}
		#endregion

		#region 削除リストビューの追加ボタン押下時
		/// <summary>
		/// 削除リストビューの追加ボタン押下時
		/// </summary>
		private void delAddButton_Click(object sender, System.EventArgs e)
		{
			// Follows the same steps as the notify add handler, but builds the group for the
			// delete list.
			FilterInputDialog dialog = new FilterInputDialog();
			// 拡張ヘッダ名文字列リスト
			dialog.ExtendHeaderNameList = extendHeaderNameList;
			// フィルタ名文字列リストを作成
			ArrayList filterNameList = new ArrayList();
			for (int i=0;i<delListView.Items.Count;i++)
			{
				FilterGroupListViewItem item = (FilterGroupListViewItem)delListView.Items[i];
				filterNameList.Add(item.MailFilterGroup.GroupName);
			}
			// 新しいフィルタ名文字列リストを設定
			dialog.FilterNameList = filterNameList;
			dialog.isInitProc = false;
			dialog.ShowDialog(this);
			if (dialog.IsOKButtonClicked)
			{
				FilterGroupListViewItem item = new FilterGroupListViewItem();
				MailFilterGroup group = new MailFilterGroup();
				// フィルタ名
				group.GroupName = dialog.FilterName;
				group.IsUse = true;
				group.Combination = dialog.Combination;
				// 条件Aフィルタ
				MailFilter filter = new MailFilter();
				group.FilterList.Add(filter);
				filter.IsUse = true;
				filter.HeaderName = dialog.HeaderNameA;
				filter.IsNotContainName = dialog.IsNotContainNameA;
				filter.HeaderValue = dialog.HeaderValueA;
				filter.IsEquation = dialog.IsEquationA;
				filter.IsRegex = dialog.IsRegexA;
				filter.Condition = dialog.ConditionA;
				// 条件Bフィルタ
				filter = new MailFilter();
				group.FilterList.Add(filter);
				filter.IsUse = dialog.IsUseB;
				filter.HeaderName = dialog.HeaderNameB;
				filter.IsNotContainName = dialog.IsNotContainNameB;
				filter.HeaderValue = dialog.HeaderValueB;
				filter.IsEquation = dialog.IsEquationB;
				filter.IsRegex = dialog.IsRegexB;
				filter.Condition = dialog.ConditionB;
				// 条件Cフィルタ
				filter = new MailFilter();
				group.FilterList.Add(filter);
				filter.IsUse = dialog.IsUseC;
				filter.HeaderName = dialog.HeaderNameC;
				filter.IsNotContainName = dialog.IsNotContainNameC;
				filter.HeaderValue = dialog.HeaderValueC;
				filter.IsEquation = dialog.IsEquationC;
				filter.IsRegex = dialog.IsRegexC;
				filter.Condition = dialog.ConditionC;

				item.MailFilterGroup = group;
				delListView.Items.Add(item);
			}
			dialog.Dispose();
			dialog = null;
		}
		#endregion

		#region 削除リストビューの編集ボタン押下時
		/// <summary>
		/// 削除リストビューの編集ボタン押下時
		/// </summary>
		private void delEditButton_Click(object sender, System.EventArgs e)
		{
			FilterInputDialog dialog = new FilterInputDialog();
			// 拡張ヘッダ名文字列リスト
			dialog.ExtendHeaderNameList = extendHeaderNameList;
			// フィルタ名文字列リストを作成(自分以外)
			ArrayList filterNameList = new ArrayList();
			for (int i=0;i<delListView.Items.Count;i++)
			{
				// The selected group's own name is excluded here as well, so only the other delete
				// filters' names are passed.
				if (i!=delListView.SelectedIndices[0])
				{
					FilterGroupListViewItem item = (FilterGroupListViewItem)delListView.Items[i];
					filterNameList.Add(item.MailFilterGroup.GroupName);
				}
			}
			dialog.FilterNameList = filterNameList;

			// Reads the single selected row, as the other edit handlers do.
			FilterGroupListViewItem item2 = (FilterGroupListViewItem)delListView.SelectedItems[0];
			MailFilterGroup group = item2.MailFilterGroup;
			dialog.IsInitProc = true;
			// フィルタ名
			dialog.FilterName = group.GroupName;
			// 条件Aフィルタ
			MailFilter filter = (MailFilter)group.FilterList[0];
			dialog.HeaderNameA = filter.HeaderName;
			dialog.IsNotContainNameA = filter.IsNotContainName;
			dialog.HeaderValueA = filter.HeaderValue;
			dialog.IsEquationA = filter.IsEquation;
			dialog.IsRegexA = filter.IsRegex;
			dialog.ConditionA = filter.Condition;
			// 条件Bフィルタ
			filter = (MailFilter)group.FilterList[1];
			dialog.IsUseB = filter.IsUse;
			dialog.HeaderNameB = filter.HeaderName;
			dialog.IsNotContainNameB = filter.IsNotContainName;
			dialog.HeaderValueB = filter.HeaderValue;
			dialog.IsEquationB = filter.IsEquation;
			dialog.IsRegexB = filter.IsRegex;
			dialog.ConditionB = filter.Condition;
			// 条件Cフィルタ
			filter = (MailFilter)group.FilterList[2];
			dialog.IsUseC = filter.IsUse;
			dialog.HeaderNameC = filter.HeaderName;
			dialog.IsNotContainNameC = filter.IsNotContainName;
			dialog.HeaderValueC = filter.HeaderValue;
			dialog.IsEquationC = filter.IsEquation;
			dialog.IsRegexC = filter.IsRegex;
			dialog.ConditionC = filter.Condition;
			dialog.IsInitProc = false;
			dialog.Combination = group.Combination;
			dialog.ShowDialog(this);
			if (dialog.IsOKButtonClicked)
			{
				// フィルタ名
				group.GroupName = dialog.FilterName;
				group.Combination = dialog.Combination;
				// 条件Aフィルタ
				filter = (MailFilter)group.FilterList[0];
				filter.HeaderName = dialog.HeaderNameA;
				filter.IsNotContainName = dialog.IsNotContainNameA;
				filter.HeaderValue = dialog.HeaderValueA;
				filter.IsEquation = dialog.IsEquationA;
				filter.IsRegex = dialog.IsRegexA;
				filter.Condition = dialog.ConditionA;
				// 条件Bフィルタ
				filter = (MailFilter)group.FilterList[1];
				filter.IsUse = dialog.IsUseB;
				filter.HeaderName = dialog.HeaderNameB;
				filter.IsNotContainName = dialog.IsNotContainNameB;
				filter.HeaderValue = dialog.HeaderValueB;
				filter.IsEquation = dialog.IsEquationB;
				filter.IsRegex = dialog.IsRegexB;
				filter.Condition = dialog.ConditionB;
				// 条件Cフィルタ
				filter = (MailFilter)group.FilterList[2];
				filter.IsUse = dialog.IsUseC;
				filter.HeaderName = dialog.HeaderNameC;
				filter.IsNotContainName = dialog.IsNotContainNameC;
				filter.HeaderValue = dialog.HeaderValueC;
				filter.IsEquation = dialog.IsEquationC;
				filter.IsRegex = dialog.IsRegexC;
				filter.Condition = dialog.ConditionC;

				item2.MailFilterGroup = group;
			}
			dialog.Dispose();
			dialog = null;
		}
		#endregion

		#region 削除リストビューの削除ボタン押下時
		/// <summary>
		/// 削除リストビューの削除ボタン押下時
		/// </summary>
		private void delDelButton_Click(object sender, System.EventArgs e)
		{
			if (MessageBox.Show(this, "選択したフィルタを削除しますか？",
				"確認",
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question)==DialogResult.Yes)
			{
				// Uses the same reselection rule as the other delete handlers.
				int selectedIndex = delListView.SelectedIndices[0];
				delListView.Items.RemoveAt(selectedIndex);
				if (delListView.Items.Count>selectedIndex)
				{
					delListView.Items[selectedIndex].Selected=true;
				}
				else if (delListView.Items.Count>0)
				{
					delListView.Items[delListView.Items.Count-1].Selected=true;
				}
			}
		}
		#endregion

		#region OKボタン押下時
		/// <summary>
		/// OKボタン押下時
		/// </summary>
		private void okButton_Click(object sender, System.EventArgs e)
		{
			//
			// 着信通知ありフィルタのデータを格納
			//
			ArrayList fllterList = new ArrayList();
			// The manager's lists are rebuilt from the rows in their displayed order, which
			// follows any column sort the user applied, not the order the groups were loaded in.
			// Because okButton has DialogResult.OK, the form closes with OK after this handler.
			for (int i=0;i<notifyListView.Items.Count;i++)
			{
				FilterGroupListViewItem item = (FilterGroupListViewItem)notifyListView.Items[i];
				fllterList.Add(item.MailFilterGroup);
			}
			// The manager receives a newly built ArrayList that holds the row groups themselves.
			mailFilterManager.NotifyFilterList = fllterList;

			//
			// 着信通知なしフィルタのデータを格納
			//
			ArrayList fllterList2 = new ArrayList();
			for (int i=0;i<notNotifyListView.Items.Count;i++)
			{
				FilterGroupListViewItem item = (FilterGroupListViewItem)notNotifyListView.Items[i];
				fllterList2.Add(item.MailFilterGroup);
			}
			mailFilterManager.NotNotifyFilterList = fllterList2;

			//
			// 削除フィルタのデータを格納
			//
			ArrayList fllterList3 = new ArrayList();
			for (int i=0;i<delListView.Items.Count;i++)
			{
				FilterGroupListViewItem item = (FilterGroupListViewItem)delListView.Items[i];
				fllterList3.Add(item.MailFilterGroup);
			}
			// All three manager lists are assigned before the header file is written.
			mailFilterManager.DeleteFilterList = fllterList3;

			//
			// 拡張ヘッダ名文字列リストを書き込む
			//
			WriteExtendHeaderNameList();
		}
		#endregion

		#region 着信通知ありメールフィルタリストビューの列ヘッダクリック時
		/// <summary>
		/// 着信通知ありメールフィルタリストビューの列ヘッダクリック時
		/// </summary>
		private void notifyListView_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// The comparer is shared by all three lists, so its column and direction are set again
			// before every Sort, and this list's own fields remember them between clicks. The
			// starting state is column 1 ascending. A first click on column 1 therefore sorts it
			// descending, while a first click on column 0 sorts column 0 ascending.
			listViewColumComparer.ColumIndex = e.Column;
			if (notifySortedColumIndex != e.Column)
			{
				// 違う列の場合
				listViewColumComparer.IsAscending = true;
				notifyAscending = true;
			}
			else
			{
				// 同じ列の場合
				notifyAscending = !notifyAscending; 
				listViewColumComparer.IsAscending = notifyAscending;
			}
			notifySortedColumIndex = e.Column;
			// Sort uses the comparer with the values just written into it.
			this.notifyListView.Sort();
		}
		#endregion

		#region 着信通知なしメールフィルタリストビューの列ヘッダクリック時
		/// <summary>
		/// 着信通知なしメールフィルタリストビューの列ヘッダクリック時
		/// </summary>
		private void notNotifyListView_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Uses the same toggle rule, with the no-notify list's own remembered column and
			// direction.
			listViewColumComparer.ColumIndex = e.Column;
			if (notNotifySortedColumIndex != e.Column)
			{
				// 違う列の場合
				listViewColumComparer.IsAscending = true;
				notNotifyAscending = true;
			}
			else
			{
				// 同じ列の場合
				notNotifyAscending = !notNotifyAscending; 
				listViewColumComparer.IsAscending = notNotifyAscending;
			}
			notNotifySortedColumIndex = e.Column;
			this.notNotifyListView.Sort();
		}
		#endregion

		#region 削除メールフィルタリストビューの列ヘッダクリック時
		/// <summary>
		/// 削除メールフィルタリストビューの列ヘッダクリック時
		/// </summary>
		private void delListView_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Uses the same toggle rule, with the delete list's own remembered column and
			// direction.
			listViewColumComparer.ColumIndex = e.Column;
			if (deleteSortedColumIndex != e.Column)
			{
				// 違う列の場合
				listViewColumComparer.IsAscending = true;
				deleteAscending = true;
			}
			else
			{
				// 同じ列の場合
				deleteAscending = !deleteAscending; 
				listViewColumComparer.IsAscending = deleteAscending;
			}
			deleteSortedColumIndex = e.Column;
			this.delListView.Sort();
		}
		#endregion

		#region 着信通知ありメールフィルタのCheckedプロパティ変更時
		/// <summary>
		/// 着信通知ありメールフィルタのCheckedプロパティ変更時
		/// </summary>
		private void notifyListView_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			// ItemCheck is raised before the Checked value changes, so the new state comes from
			// e.NewValue rather than from the item. e.Index is the row's current position in the
			// list.
			FilterGroupListViewItem filterGroupListViewItem = (FilterGroupListViewItem)notifyListView.Items[e.Index];
			MailFilterGroup filterGroup = filterGroupListViewItem.MailFilterGroup;
			// Any state other than Checked, including Indeterminate, disables the group.
			if (e.NewValue == CheckState.Checked)
			{
				// フィルタを使用する
				filterGroup.IsUse = true;
			}
			else
			{
				// フィルタを使用しない
				filterGroup.IsUse = false;
			}

		}
		#endregion

		#region 着信通知なしメールフィルタのCheckedプロパティ変更時
		/// <summary>
		/// 着信通知なしメールフィルタのCheckedプロパティ変更時
		/// </summary>
		private void notNotifyListView_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			// Applies the same rule to the no-notify list: only Checked enables the group.
			FilterGroupListViewItem filterGroupListViewItem = (FilterGroupListViewItem)notNotifyListView.Items[e.Index];
			MailFilterGroup filterGroup = filterGroupListViewItem.MailFilterGroup;
			if (e.NewValue == CheckState.Checked)
			{
				// フィルタを使用する
				filterGroup.IsUse = true;
			}
			else
			{
				// フィルタを使用しない
				filterGroup.IsUse = false;
			}
		}
		#endregion

		#region 削除メールフィルタのCheckedプロパティ変更時
		/// <summary>
		/// 削除メールフィルタのCheckedプロパティ変更時
		/// </summary>
		private void delListView_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			// Applies the same rule to the delete list: only Checked enables the group.
			FilterGroupListViewItem filterGroupListViewItem = (FilterGroupListViewItem)delListView.Items[e.Index];
			MailFilterGroup filterGroup = filterGroupListViewItem.MailFilterGroup;
			if (e.NewValue == CheckState.Checked)
			{
				// フィルタを使用する
				filterGroup.IsUse = true;
			}
			else
			{
				// フィルタを使用しない
				filterGroup.IsUse = false;
			}
		}
		#endregion
	}
}
