namespace ScreenRecordingExporter
{
    partial class Exporter
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Exporter));
            this.btnExport = new System.Windows.Forms.Button();
            this.scrLbl = new System.Windows.Forms.Label();
            this.txtScrFile = new System.Windows.Forms.TextBox();
            this.btnScrFile = new System.Windows.Forms.Button();
            this.btnMovFile = new System.Windows.Forms.Button();
            this.txtMovFile = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // btnExport
            // 
            this.btnExport.Location = new System.Drawing.Point(287, 139);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(75, 23);
            this.btnExport.TabIndex = 7;
            this.btnExport.Text = "Export";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // scrLbl
            // 
            this.scrLbl.AutoSize = true;
            this.scrLbl.Location = new System.Drawing.Point(29, 27);
            this.scrLbl.Name = "scrLbl";
            this.scrLbl.Size = new System.Drawing.Size(118, 13);
            this.scrLbl.TabIndex = 0;
            this.scrLbl.Text = "Screen Recording File: ";
            // 
            // txtScrFile
            // 
            this.txtScrFile.Location = new System.Drawing.Point(154, 25);
            this.txtScrFile.Name = "txtScrFile";
            this.txtScrFile.Size = new System.Drawing.Size(399, 20);
            this.txtScrFile.TabIndex = 1;
            // 
            // btnScrFile
            // 
            this.btnScrFile.Location = new System.Drawing.Point(560, 25);
            this.btnScrFile.Name = "btnScrFile";
            this.btnScrFile.Size = new System.Drawing.Size(25, 20);
            this.btnScrFile.TabIndex = 2;
            this.btnScrFile.Text = "...";
            this.btnScrFile.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnScrFile.UseVisualStyleBackColor = true;
            this.btnScrFile.Click += new System.EventHandler(this.btnScrFile_Click);
            // 
            // btnMovFile
            // 
            this.btnMovFile.Location = new System.Drawing.Point(560, 51);
            this.btnMovFile.Name = "btnMovFile";
            this.btnMovFile.Size = new System.Drawing.Size(25, 20);
            this.btnMovFile.TabIndex = 5;
            this.btnMovFile.Text = "...";
            this.btnMovFile.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnMovFile.UseVisualStyleBackColor = true;
            this.btnMovFile.Click += new System.EventHandler(this.btnMovFile_Click);
            // 
            // txtMovFile
            // 
            this.txtMovFile.Location = new System.Drawing.Point(154, 51);
            this.txtMovFile.Name = "txtMovFile";
            this.txtMovFile.Size = new System.Drawing.Size(399, 20);
            this.txtMovFile.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(29, 53);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(94, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Movie Export File: ";
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(154, 92);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(399, 23);
            this.progressBar.Step = 5;
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar.TabIndex = 6;
            // 
            // Exporter
            // 
            this.AcceptButton = this.btnExport;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(624, 185);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.btnMovFile);
            this.Controls.Add(this.txtMovFile);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnScrFile);
            this.Controls.Add(this.txtScrFile);
            this.Controls.Add(this.scrLbl);
            this.Controls.Add(this.btnExport);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Exporter";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Exporter";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnExport;
        private System.Windows.Forms.Label scrLbl;
        private System.Windows.Forms.TextBox txtScrFile;
        private System.Windows.Forms.Button btnScrFile;
        private System.Windows.Forms.Button btnMovFile;
        private System.Windows.Forms.TextBox txtMovFile;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ProgressBar progressBar;
    }
}
