using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;

namespace com.ZensaRo.MailCheckIt
{
    internal class AboutDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label3;
        /// <summary>
        /// Set as CancelButton with DialogResult.Cancel, so both a click and Escape close the
        /// dialog and ShowDialog returns Cancel.
        /// </summary>
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.Label versionLabel;
        private System.Windows.Forms.LinkLabel linkLabel;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Created with components as its container, so Dispose frees it; label1 shows its image 0.
        /// </summary>
        private System.Windows.Forms.ImageList imageList1;

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components;


        #region コンストラクタ・デストラクタ

        /// <summary>
        /// AboutDialog コンストラクタ
        /// </summary>
        internal AboutDialog()
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();

            // The whole link text is one link whose LinkData is the product URL;
            // linkLabel_LinkClicked opens exactly that value.
            linkLabel.Links.Add(0, linkLabel.Text.Length, MainForm.APPLICATION_URL);
            nameLabel.Text = Application.ProductName;
            // H_L true shows the 製品版 edition suffix, anything else 試用版.
            versionLabel.Text = "Version " + Application.ProductVersion + (MainForm.H_L == true ? " 製品版" : " 試用版");
        }

        /// <summary>
        /// クリーンアップ処理
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion


        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// Must run before the rest of the constructor, which reads linkLabel.Text and sets labels
        /// that this method creates.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AboutDialog));
            this.nameLabel = new System.Windows.Forms.Label();
            this.versionLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.linkLabel = new System.Windows.Forms.LinkLabel();
            this.okButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // nameLabel
            // 
            this.nameLabel.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
            this.nameLabel.Location = new System.Drawing.Point(72, 8);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(200, 16);
            this.nameLabel.TabIndex = 0;
            // 
            // versionLabel
            // 
            this.versionLabel.Location = new System.Drawing.Point(72, 30);
            this.versionLabel.Name = "versionLabel";
            this.versionLabel.Size = new System.Drawing.Size(200, 16);
            this.versionLabel.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(72, 56);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(208, 24);
            this.label3.TabIndex = 2;
            this.label3.Text = "Copyright(C) 2002-2007 ZensaRo.com.\nAll Rights Reserved.";
            // 
            // linkLabel
            // 
            this.linkLabel.Location = new System.Drawing.Point(72, 96);
            this.linkLabel.Name = "linkLabel";
            this.linkLabel.Size = new System.Drawing.Size(128, 16);
            this.linkLabel.TabIndex = 4;
            this.linkLabel.TabStop = true;
            this.linkLabel.Text = "製品ページ";
            this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.okButton.Location = new System.Drawing.Point(96, 120);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(96, 24);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "確認(&O)";
            // 
            // label1
            // 
            this.label1.ImageIndex = 0;
            this.label1.ImageList = this.imageList1;
            this.label1.Location = new System.Drawing.Point(16, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(32, 32);
            this.label1.TabIndex = 6;
            // 
            // imageList1
            // 
            this.imageList1.ImageSize = new System.Drawing.Size(32, 32);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Teal;
            // 
            // AboutDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.CancelButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(290, 151);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		   this.label1,
																		   this.okButton,
																		   this.linkLabel,
																		   this.label3,
																		   this.versionLabel,
																		   this.nameLabel});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "About...";
            this.ResumeLayout(false);

        }
        #endregion


        #region イベント

        private void linkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // LinkData holds the URL added in the constructor, so Process.Start hands it to the
            // shell's default handler.
            Process.Start(e.Link.LinkData.ToString());
        }

        #endregion

    }
}
