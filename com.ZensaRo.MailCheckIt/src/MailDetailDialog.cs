/*
 * Shows one mail in a read-only dialog. A caller creates the dialog and then assigns MailInfo,
 * which puts the header, a blank line and the body into the rich text box, and the filter reason
 * into the label below. A context menu offers copy and select-all, and copy is enabled only while
 * text is selected. Clicked links are opened by the shell, but only for web and mail schemes. On
 * Load, the form grows to nearly the full working-area height on tall screens.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace com.ZensaRo.MailCheckIt
{
	/// <summary>
	/// MailDetailDialog の概要の説明です。
	/// </summary>
	internal class MailDetailDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Label filterDiscLabel;
		private System.Windows.Forms.Label filterConditionLabel;
		private System.Windows.Forms.RichTextBox richTextBox;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem copyMenuItem;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem selectAllMenuItem;
		/// <summary>
		/// Holds the mail last assigned through MailInfo. The OK handler clears it.
		/// </summary>
		private MailInfo mailInfo;
		/// <summary>
		/// The property is write-only. A null value fails when Header is read, and the exception
		/// reaches the caller.
		/// </summary>
		internal MailInfo MailInfo
		{
			set
			{
				try
				{
					mailInfo = value;
					// The header and body are shown with one blank line between them. Select moves
					// focus into the box.
					richTextBox.Text = mailInfo.Header + Environment.NewLine + Environment.NewLine + mailInfo.Content;
					// The label has UseMnemonic off, so an ampersand in the condition appears as
					// written rather than as an access key.
					filterConditionLabel.Text = mailInfo.FilterCondition;
					richTextBox.Select();
				}
				catch ( Exception exp )
				{
					throw exp;
				}
			}
		
		}

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		internal MailDetailDialog()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			this.Text = System.Windows.Forms.Application.ProductName + " - メールの詳細";

			// 画面高さが700を超えるとき画面高は画面高さ-100にする
			// Set at Load, after the form is scaled to its font, so the scaling cannot push it past
			// the screen.
			this.Load += delegate {
			Rectangle scr = Screen.GetWorkingArea( this );
			// Worked case: a working area 1040 high gives a client height of 940, while smaller
			// screens keep the designer size. The width passed is the outer form width.
			if( scr.Height > 700 )
			{
				this.ClientSize = new System.Drawing.Size( this.Width, scr.Height - 100 );
			}
			};
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MailDetailDialog));
			this.okButton = new System.Windows.Forms.Button();
			this.filterDiscLabel = new System.Windows.Forms.Label();
			this.filterConditionLabel = new System.Windows.Forms.Label();
			this.richTextBox = new System.Windows.Forms.RichTextBox();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.copyMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.selectAllMenuItem = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// okButton
			// 
			this.okButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.okButton.Location = new System.Drawing.Point(472, 424);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(104, 24);
			this.okButton.TabIndex = 2;
			this.okButton.Text = "確認(&O)";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// filterDiscLabel
			// 
			this.filterDiscLabel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.filterDiscLabel.Location = new System.Drawing.Point(8, 416);
			this.filterDiscLabel.Name = "filterDiscLabel";
			this.filterDiscLabel.Size = new System.Drawing.Size(72, 16);
			this.filterDiscLabel.TabIndex = 3;
			this.filterDiscLabel.Text = "フィルタ理由:";
			// 
			// filterConditionLabel
			// 
			this.filterConditionLabel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.filterConditionLabel.Location = new System.Drawing.Point(80, 416);
			this.filterConditionLabel.Name = "filterConditionLabel";
			this.filterConditionLabel.Size = new System.Drawing.Size(386, 40);
			this.filterConditionLabel.TabIndex = 4;
			this.filterConditionLabel.UseMnemonic = false;
			// 
			// richTextBox
			// 
			this.richTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.richTextBox.AutoWordSelection = true;
			this.richTextBox.ContextMenu = this.contextMenu1;
			this.richTextBox.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.richTextBox.Name = "richTextBox";
			this.richTextBox.ReadOnly = true;
			this.richTextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical;
			this.richTextBox.Size = new System.Drawing.Size(592, 408);
			this.richTextBox.TabIndex = 5;
			this.richTextBox.Text = "";
			richTextBox.LinkClicked += new LinkClickedEventHandler( richTextBox_LinkClicked );
			richTextBox.SelectionChanged += new EventHandler( richTextBox_SelectionChanged );

			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.copyMenuItem,
																						 this.menuItem2,
																						 this.selectAllMenuItem});
			// 
			// copyMenuItem
			// 
			this.copyMenuItem.Index = 0;
			this.copyMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			copyMenuItem.Enabled = false;
			this.copyMenuItem.Text = "コピー(&C)";
			this.copyMenuItem.Click += new System.EventHandler(this.copyMenuItem_Click);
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
			// MailDetailDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.okButton;
			this.ClientSize = new System.Drawing.Size(592, 453);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.richTextBox,
																		  this.filterConditionLabel,
																		  this.filterDiscLabel,
																		  this.okButton});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MailDetailDialog";
			this.ResumeLayout(false);

		}
		#endregion

		//! <summary>
		//! OKボタンを押されたときの動作
		//! </summary>
		//! <param name="sender"></param>
		//! <param name="e"></param>
		private void okButton_Click(object sender, System.EventArgs e)
		{
			// The button's DialogResult is Cancel and it is also the CancelButton, so Esc closes
			// the dialog the same way.
			this.mailInfo = null;
			this.Close();

		}

		//! <summary>
		//! メニュー「コピー」を押されたときの動作
		//! </summary>
		//! <param name="sender"></param>
		//! <param name="e"></param>
		private void copyMenuItem_Click(object sender, System.EventArgs e)
		{
			richTextBox.Copy( );
		}

		//! <summary>
		//! メニュー「全選択」を押されたときの動作
		//! </summary>
		//! <param name="sender"></param>
		//! <param name="e"></param>
		private void selectAllMenuItem_Click(object sender, System.EventArgs e)
		{
			// Selecting all raises SelectionChanged, which enables the copy item whenever the box
			// holds any text.
			richTextBox.SelectAll( );
		
		}

		//! <summary>
		//! 文字列が選択されたときの動作
		//! </summary>
		//! <param name="sender"></param>
		//! <param name="e"></param>
		private void richTextBox_SelectionChanged(object sender, System.EventArgs e)
		{
			// Copy is enabled only while text is selected.
			if( richTextBox.SelectedText.Length > 0 )
			{
				copyMenuItem.Enabled = true;	// コピーは使用可能
			}
			else
			{
				copyMenuItem.Enabled = false;	// コピーは使用不能
			}
		}

		void richTextBox_LinkClicked( object sender, LinkClickedEventArgs e )
		{
			string linkText = e.LinkText;
			// Without link text there is nothing to open, so the click is ignored.
			if( linkText == null )
			{
				return;
			}
			if( linkText.ToLower().StartsWith( "www." ) )
			{
				linkText = "http://" + linkText;
			}
			Uri uri;
			// Text that is still not an absolute URI after the prefix step is ignored, and so is
			// any scheme other than http, https or mailto, such as file.
			if( Uri.TryCreate( linkText, UriKind.Absolute, out uri ) &&
				( uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeMailto ) )
			{
				// The shell opens the link with the default handler for its scheme.
				System.Diagnostics.Process.Start( linkText );
			}
		}
	}
}
