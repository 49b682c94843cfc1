/*
 * Shows a fixed-size About dialog. After InitializeComponent builds the labels, the constructor
 * fills the bold heading with the application's product name and version. Enter or OK closes the
 * dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Sylavel.EmfToXaml.WinEmfToXaml
{
	/// <summary>
	/// About box
	/// </summary>
	public class AboutForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelProduct;
		private System.Windows.Forms.Label labelDescription;
		private System.Windows.Forms.Button buttonOk;

		public AboutForm()
		{
			InitializeComponent();
			this.labelProduct.Text = string.Format("{0} {1}", Application.ProductName, Application.ProductVersion);
		}

		private void InitializeComponent()
		{
			this.labelProduct = new System.Windows.Forms.Label();
			this.labelDescription = new System.Windows.Forms.Label();
			this.buttonOk = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelProduct
			// 
			this.labelProduct.Font = new System.Drawing.Font(this.Font, System.Drawing.FontStyle.Bold);
			this.labelProduct.Location = new System.Drawing.Point(12, 12);
			this.labelProduct.Name = "labelProduct";
			this.labelProduct.Size = new System.Drawing.Size(296, 20);
			// 
			// labelDescription
			// 
			this.labelDescription.Location = new System.Drawing.Point(12, 40);
			this.labelDescription.Name = "labelDescription";
			this.labelDescription.Size = new System.Drawing.Size(296, 40);
			this.labelDescription.Text = "Sylavel - Emf to Xaml converter: converts Windows metafiles (EMF, WMF) to XAML.";
			// 
			// buttonOk
			// 
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Location = new System.Drawing.Point(233, 88);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Text = "OK";
			// 
			// AboutForm
			// 
			this.AcceptButton = this.buttonOk;
			this.ClientSize = new System.Drawing.Size(320, 124);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.labelProduct, this.labelDescription, this.buttonOk });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About EmfToXaml";
			this.ResumeLayout(false);
		}
	}
}
