#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace Cave
{
	partial class FormPickPut : Form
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
			this.labelBag = new System.Windows.Forms.Label();
			this.numericUpDownBag = new System.Windows.Forms.NumericUpDown();
			this.labelFloor = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownBag)).BeginInit();
			this.SuspendLayout();
			this.labelBag.AutoSize = true;
			this.labelBag.Location = new System.Drawing.Point(12, 14);
			this.labelBag.Name = "labelBag";
			this.labelBag.Size = new System.Drawing.Size(67, 13);
			this.labelBag.TabIndex = 0;
			this.labelBag.Text = "Gold in bag:";
			this.numericUpDownBag.Location = new System.Drawing.Point(100, 12);
			this.numericUpDownBag.Name = "numericUpDownBag";
			this.numericUpDownBag.Size = new System.Drawing.Size(80, 20);
			this.numericUpDownBag.TabIndex = 1;
			this.numericUpDownBag.ValueChanged += new System.EventHandler(this.numericUpDownBag_ValueChanged);
			this.labelFloor.AutoSize = true;
			this.labelFloor.Location = new System.Drawing.Point(12, 44);
			this.labelFloor.Name = "labelFloor";
			this.labelFloor.Size = new System.Drawing.Size(74, 13);
			this.labelFloor.TabIndex = 2;
			this.labelFloor.Text = "Gold on floor:";
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(24, 72);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 3;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(105, 72);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 4;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(204, 107);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.labelFloor);
			this.Controls.Add(this.numericUpDownBag);
			this.Controls.Add(this.labelBag);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormPickPut";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Pick/Put";
			this.Load += new System.EventHandler(this.FormPickPut_Load);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownBag)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		private System.Windows.Forms.Label labelBag;
		private System.Windows.Forms.NumericUpDown numericUpDownBag;
		private System.Windows.Forms.Label labelFloor;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
	}
}
