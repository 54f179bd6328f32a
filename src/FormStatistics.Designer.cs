#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace Cave
{
	partial class FormStatistics : Form
	{
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Disposes resources used by this form.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelStatistics = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.labelStatistics.Location = new System.Drawing.Point(12, 12);
			this.labelStatistics.Name = "labelStatistics";
			this.labelStatistics.Size = new System.Drawing.Size(260, 330);
			this.labelStatistics.TabIndex = 0;
			this.labelStatistics.Text = "labelStatistics";
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(105, 350);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonOK;
			this.ClientSize = new System.Drawing.Size(284, 385);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.labelStatistics);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormStatistics";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Statistics";
			this.Load += new System.EventHandler(this.FormStatistics_Load);
			this.ResumeLayout(false);
		}
		private System.Windows.Forms.Label labelStatistics;
		private System.Windows.Forms.Button buttonOK;
	}
}
