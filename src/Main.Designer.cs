using System;

namespace ADLDownload
{
    public partial class Main : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox tURL;
        private System.Windows.Forms.Button bDownload;
        private System.Windows.Forms.Label lMessage;
        private System.Windows.Forms.ProgressBar prog1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Main));
            this.tURL = new System.Windows.Forms.TextBox();
            this.bDownload = new System.Windows.Forms.Button();
            this.lMessage = new System.Windows.Forms.Label();
            this.prog1 = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // tURL
            // 
            this.tURL.Location = new System.Drawing.Point(9, 12);
            this.tURL.Name = "tURL";
            this.tURL.Size = new System.Drawing.Size(502, 20);
            this.tURL.TabIndex = 0;
            this.tURL.Text = "http://";
            // 
            // bDownload
            // 
            this.bDownload.Location = new System.Drawing.Point(436, 35);
            this.bDownload.Name = "bDownload";
            this.bDownload.Size = new System.Drawing.Size(75, 23);
            this.bDownload.TabIndex = 1;
            this.bDownload.Text = "Download";
            this.bDownload.UseVisualStyleBackColor = true;
            this.bDownload.Click += new System.EventHandler(this.bDownload_Click);
            // 
            // lMessage
            // 
            this.lMessage.AutoSize = true;
            this.lMessage.ForeColor = System.Drawing.Color.DarkCyan;
            this.lMessage.Location = new System.Drawing.Point(6, 40);
            this.lMessage.Name = "lMessage";
            this.lMessage.Size = new System.Drawing.Size(35, 13);
            this.lMessage.TabIndex = 2;
            this.lMessage.Text = "label1";
            // 
            // prog1
            // 
            this.prog1.Location = new System.Drawing.Point(9, 34);
            this.prog1.Name = "prog1";
            this.prog1.Size = new System.Drawing.Size(421, 23);
            this.prog1.TabIndex = 3;
            this.prog1.Visible = false;
            // 
            // Main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(517, 61);
            this.Controls.Add(this.prog1);
            this.Controls.Add(this.lMessage);
            this.Controls.Add(this.bDownload);
            this.Controls.Add(this.tURL);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Main";
            this.Text = "ADLDownload";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
