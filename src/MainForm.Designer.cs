namespace BarCodeOneClick_PT980
{
    partial class MainForm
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
        /// 设计器支持所需的方法
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblLoading = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblInfo = new System.Windows.Forms.ToolStripStatusLabel();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.lblUpCount = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.lblUpMoment = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.btnUpload = new System.Windows.Forms.Button();
            this.pbupload = new System.Windows.Forms.ProgressBar();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.lblcount = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lblMoment = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.btndownload = new System.Windows.Forms.Button();
            this.pddownload = new System.Windows.Forms.ProgressBar();
            this.OFD = new System.Windows.Forms.OpenFileDialog();
            this.FBD = new System.Windows.Forms.FolderBrowserDialog();
            this.label1 = new System.Windows.Forms.Label();
            this.statusStrip1.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.lblLoading,
            this.lblInfo});
            this.statusStrip1.Location = new System.Drawing.Point(0, 381);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Padding = new System.Windows.Forms.Padding(1, 0, 19, 0);
            this.statusStrip1.ShowItemToolTips = true;
            this.statusStrip1.Size = new System.Drawing.Size(491, 28);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 13;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(92, 23);
            this.toolStripStatusLabel1.Text = "PDA连接状态：";
            // 
            // lblLoading
            // 
            this.lblLoading.Image = global::BarCodeOneClick_PT980.Properties.Resources.unconnected;
            this.lblLoading.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.lblLoading.Name = "lblLoading";
            this.lblLoading.Size = new System.Drawing.Size(16, 23);
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = false;
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(140, 23);
            this.lblInfo.Text = "设备未连接或连接已关闭";
            this.lblInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.lblUpCount);
            this.groupBox5.Controls.Add(this.label7);
            this.groupBox5.Controls.Add(this.lblUpMoment);
            this.groupBox5.Controls.Add(this.label9);
            this.groupBox5.Controls.Add(this.btnUpload);
            this.groupBox5.Controls.Add(this.pbupload);
            this.groupBox5.Location = new System.Drawing.Point(19, 180);
            this.groupBox5.Margin = new System.Windows.Forms.Padding(5);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Padding = new System.Windows.Forms.Padding(5);
            this.groupBox5.Size = new System.Drawing.Size(456, 168);
            this.groupBox5.TabIndex = 15;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "上传进度";
            // 
            // lblUpCount
            // 
            this.lblUpCount.AutoSize = true;
            this.lblUpCount.Location = new System.Drawing.Point(168, 49);
            this.lblUpCount.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblUpCount.Name = "lblUpCount";
            this.lblUpCount.Size = new System.Drawing.Size(31, 15);
            this.lblUpCount.TabIndex = 18;
            this.lblUpCount.Text = "0/0";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(11, 49);
            this.label7.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(120, 15);
            this.label7.TabIndex = 17;
            this.label7.Text = "已处理/总记录数";
            // 
            // lblUpMoment
            // 
            this.lblUpMoment.AutoSize = true;
            this.lblUpMoment.Location = new System.Drawing.Point(92, 22);
            this.lblUpMoment.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblUpMoment.Name = "lblUpMoment";
            this.lblUpMoment.Size = new System.Drawing.Size(52, 15);
            this.lblUpMoment.TabIndex = 16;
            this.lblUpMoment.Text = "未开始";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(11, 22);
            this.label9.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(82, 15);
            this.label9.TabIndex = 15;
            this.label9.Text = "当前阶段：";
            // 
            // btnUpload
            // 
            this.btnUpload.Location = new System.Drawing.Point(296, 121);
            this.btnUpload.Margin = new System.Windows.Forms.Padding(5);
            this.btnUpload.Name = "btnUpload";
            this.btnUpload.Size = new System.Drawing.Size(151, 32);
            this.btnUpload.TabIndex = 1;
            this.btnUpload.Text = "上传到电脑";
            this.btnUpload.UseVisualStyleBackColor = true;
            this.btnUpload.Click += new System.EventHandler(this.btnUpload_Click);
            // 
            // pbupload
            // 
            this.pbupload.Location = new System.Drawing.Point(13, 78);
            this.pbupload.Margin = new System.Windows.Forms.Padding(5);
            this.pbupload.Name = "pbupload";
            this.pbupload.Size = new System.Drawing.Size(433, 36);
            this.pbupload.Step = 1;
            this.pbupload.TabIndex = 10;
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.lblcount);
            this.groupBox6.Controls.Add(this.label4);
            this.groupBox6.Controls.Add(this.lblMoment);
            this.groupBox6.Controls.Add(this.label5);
            this.groupBox6.Controls.Add(this.btndownload);
            this.groupBox6.Controls.Add(this.pddownload);
            this.groupBox6.Location = new System.Drawing.Point(19, 11);
            this.groupBox6.Margin = new System.Windows.Forms.Padding(5);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Padding = new System.Windows.Forms.Padding(5);
            this.groupBox6.Size = new System.Drawing.Size(456, 159);
            this.groupBox6.TabIndex = 14;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "下载进度";
            // 
            // lblcount
            // 
            this.lblcount.AutoSize = true;
            this.lblcount.Location = new System.Drawing.Point(168, 49);
            this.lblcount.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblcount.Name = "lblcount";
            this.lblcount.Size = new System.Drawing.Size(31, 15);
            this.lblcount.TabIndex = 14;
            this.lblcount.Text = "0/0";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(11, 49);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(120, 15);
            this.label4.TabIndex = 13;
            this.label4.Text = "已处理/总记录数";
            // 
            // lblMoment
            // 
            this.lblMoment.AutoSize = true;
            this.lblMoment.Location = new System.Drawing.Point(92, 22);
            this.lblMoment.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblMoment.Name = "lblMoment";
            this.lblMoment.Size = new System.Drawing.Size(52, 15);
            this.lblMoment.TabIndex = 12;
            this.lblMoment.Text = "未开始";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(11, 22);
            this.label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(82, 15);
            this.label5.TabIndex = 11;
            this.label5.Text = "当前阶段：";
            // 
            // btndownload
            // 
            this.btndownload.Location = new System.Drawing.Point(296, 121);
            this.btndownload.Margin = new System.Windows.Forms.Padding(5);
            this.btndownload.Name = "btndownload";
            this.btndownload.Size = new System.Drawing.Size(151, 32);
            this.btndownload.TabIndex = 0;
            this.btndownload.Text = "下载到扫码枪";
            this.btndownload.UseVisualStyleBackColor = true;
            this.btndownload.Click += new System.EventHandler(this.btndownload_Click);
            // 
            // pddownload
            // 
            this.pddownload.Location = new System.Drawing.Point(13, 79);
            this.pddownload.Margin = new System.Windows.Forms.Padding(5);
            this.pddownload.Name = "pddownload";
            this.pddownload.Size = new System.Drawing.Size(433, 36);
            this.pddownload.Step = 1;
            this.pddownload.TabIndex = 10;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("宋体", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new System.Drawing.Point(258, 358);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(217, 15);
            this.label1.TabIndex = 16;
            this.label1.Text = "Contoso 版权所有";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(491, 409);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.groupBox6);
            this.Controls.Add(this.statusStrip1);
            this.Font = new System.Drawing.Font("宋体", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.Text = "一键上传下载PT980";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripStatusLabel lblLoading;
        private System.Windows.Forms.ToolStripStatusLabel lblInfo;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.Button btnUpload;
        private System.Windows.Forms.ProgressBar pbupload;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.Button btndownload;
        private System.Windows.Forms.ProgressBar pddownload;
        private System.Windows.Forms.OpenFileDialog OFD;
        private System.Windows.Forms.FolderBrowserDialog FBD;
        private System.Windows.Forms.Label lblUpCount;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label lblUpMoment;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label lblcount;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label lblMoment;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label1;
    }
}
