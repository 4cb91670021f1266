namespace ElvoVel
{
    partial class frmDTCResults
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
            this.treeDTCResults = new System.Windows.Forms.TreeView();
            this.btnCopy = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // treeDTCResults
            // 
            this.treeDTCResults.Location = new System.Drawing.Point(12, 12);
            this.treeDTCResults.Name = "treeDTCResults";
            this.treeDTCResults.Size = new System.Drawing.Size(660, 487);
            this.treeDTCResults.TabIndex = 0;
            // 
            // btnCopy
            // 
            this.btnCopy.Location = new System.Drawing.Point(547, 505);
            this.btnCopy.Name = "btnCopy";
            this.btnCopy.Size = new System.Drawing.Size(125, 30);
            this.btnCopy.TabIndex = 5;
            this.btnCopy.Text = "Copy Raw JSON";
            this.btnCopy.UseVisualStyleBackColor = true;
            this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
            // 
            // frmDTCResults
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(684, 544);
            this.Controls.Add(this.btnCopy);
            this.Controls.Add(this.treeDTCResults);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDTCResults";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DTC Results";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TreeView treeDTCResults;
        private System.Windows.Forms.Button btnCopy;
    }
}
