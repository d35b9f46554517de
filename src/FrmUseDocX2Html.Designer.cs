namespace testDocX2Html
{
    partial class FrmUseDocX2Html
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmUseDocX2Html));
            this.lblFileXslt = new System.Windows.Forms.Label();
            this.txtFileXSLT = new System.Windows.Forms.TextBox();
            this.btnSelectXslt = new System.Windows.Forms.Button();
            this.btnSelectDocx = new System.Windows.Forms.Button();
            this.txtFileDocx = new System.Windows.Forms.TextBox();
            this.lblFileDocx = new System.Windows.Forms.Label();
            this.btnRun = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.openFileDlg = new System.Windows.Forms.OpenFileDialog();
            this.chkImages = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lblFileXslt
            // 
            resources.ApplyResources(this.lblFileXslt, "lblFileXslt");
            this.lblFileXslt.Name = "lblFileXslt";
            // 
            // txtFileXSLT
            // 
            resources.ApplyResources(this.txtFileXSLT, "txtFileXSLT");
            this.txtFileXSLT.Name = "txtFileXSLT";
            this.txtFileXSLT.TextChanged += new System.EventHandler(this.txtFileXSLT_TextChanged);
            // 
            // btnSelectXslt
            // 
            resources.ApplyResources(this.btnSelectXslt, "btnSelectXslt");
            this.btnSelectXslt.Name = "btnSelectXslt";
            this.btnSelectXslt.UseVisualStyleBackColor = true;
            this.btnSelectXslt.Click += new System.EventHandler(this.btnSelectXslt_Click);
            // 
            // btnSelectDocx
            // 
            resources.ApplyResources(this.btnSelectDocx, "btnSelectDocx");
            this.btnSelectDocx.Name = "btnSelectDocx";
            this.btnSelectDocx.UseVisualStyleBackColor = true;
            this.btnSelectDocx.Click += new System.EventHandler(this.btnSelectDocx_Click);
            // 
            // txtFileDocx
            // 
            resources.ApplyResources(this.txtFileDocx, "txtFileDocx");
            this.txtFileDocx.Name = "txtFileDocx";
            this.txtFileDocx.TextChanged += new System.EventHandler(this.txtFileDocx_TextChanged);
            // 
            // lblFileDocx
            // 
            resources.ApplyResources(this.lblFileDocx, "lblFileDocx");
            this.lblFileDocx.Name = "lblFileDocx";
            // 
            // btnRun
            // 
            resources.ApplyResources(this.btnRun, "btnRun");
            this.btnRun.Name = "btnRun";
            this.btnRun.UseVisualStyleBackColor = true;
            this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.Name = "btnClose";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // openFileDlg
            // 
            this.openFileDlg.FileName = "*.docx";
            // 
            // chkImages
            // 
            resources.ApplyResources(this.chkImages, "chkImages");
            this.chkImages.Checked = global::testDocX2Html.Properties.Settings.Default.extractImages;
            this.chkImages.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkImages.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::testDocX2Html.Properties.Settings.Default, "extractImages", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.chkImages.Name = "chkImages";
            this.chkImages.UseVisualStyleBackColor = true;
            // 
            // FrmUseDocX2Html
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.Controls.Add(this.chkImages);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnRun);
            this.Controls.Add(this.btnSelectDocx);
            this.Controls.Add(this.txtFileDocx);
            this.Controls.Add(this.lblFileDocx);
            this.Controls.Add(this.btnSelectXslt);
            this.Controls.Add(this.txtFileXSLT);
            this.Controls.Add(this.lblFileXslt);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "FrmUseDocX2Html";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblFileXslt;
        private System.Windows.Forms.TextBox txtFileXSLT;
        private System.Windows.Forms.Button btnSelectXslt;
        private System.Windows.Forms.Button btnSelectDocx;
        private System.Windows.Forms.TextBox txtFileDocx;
        private System.Windows.Forms.Label lblFileDocx;
        private System.Windows.Forms.Button btnRun;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.OpenFileDialog openFileDlg;
        private System.Windows.Forms.CheckBox chkImages;
    }
}
