/*
 * Collects a sender address, a subject and a message, and passes them to the EmailSender web
 * service when Send is clicked. The second constructor fills in the subject and message in
 * advance. Cancel closes the dialog with DialogResult.Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Sylavel.EmfToXaml.WinEmfToXaml.Controls
{
	/// <summary>
	/// Invia un messaggio all'autore tramite il web service EmailSender
	/// </summary>
	public class FeedbackForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox fromAddress;
		private System.Windows.Forms.TextBox subject;
		private System.Windows.Forms.TextBox message;
		private System.Windows.Forms.Button buttonSend;
		private System.Windows.Forms.Button buttonCancel;

		public FeedbackForm(MainForm mainForm)
		{
			InitializeComponent();
		}

		public FeedbackForm(MainForm mainForm, string subject, string message) : this(mainForm)
		{
			this.subject.Text = subject;
			this.message.Text = message;
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.fromAddress = new System.Windows.Forms.TextBox();
			this.subject = new System.Windows.Forms.TextBox();
			this.message = new System.Windows.Forms.TextBox();
			this.buttonSend = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labels
			// 
			this.label1.Location = new System.Drawing.Point(8, 12);
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.Text = "From";
			this.label2.Location = new System.Drawing.Point(8, 40);
			this.label2.Size = new System.Drawing.Size(64, 16);
			this.label2.Text = "Subject";
			this.label3.Location = new System.Drawing.Point(8, 68);
			this.label3.Size = new System.Drawing.Size(64, 16);
			this.label3.Text = "Message";
			// 
			// fromAddress
			// 
			this.fromAddress.Location = new System.Drawing.Point(72, 8);
			this.fromAddress.Name = "fromAddress";
			this.fromAddress.Size = new System.Drawing.Size(320, 20);
			// 
			// subject
			// 
			this.subject.Location = new System.Drawing.Point(72, 36);
			this.subject.Name = "subject";
			this.subject.Size = new System.Drawing.Size(320, 20);
			// 
			// message
			// 
			this.message.Location = new System.Drawing.Point(72, 64);
			this.message.Multiline = true;
			this.message.Name = "message";
			this.message.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.message.Size = new System.Drawing.Size(320, 160);
			// 
			// buttonSend
			// 
			this.buttonSend.Location = new System.Drawing.Point(236, 236);
			this.buttonSend.Name = "buttonSend";
			this.buttonSend.Text = "Send";
			this.buttonSend.Click += new System.EventHandler(this.buttonSend_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(317, 236);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Text = "Cancel";
			// 
			// FeedbackForm
			// 
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(404, 270);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.label1, this.fromAddress, this.label2, this.subject, this.label3, this.message, this.buttonSend, this.buttonCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FeedbackForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Send feedback";
			this.ResumeLayout(false);
		}

		private void buttonSend_Click(object sender, System.EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			try
			{
				// The dialog closes with OK only if this call returns. Any exception is shown in a
				// message box and leaves the form open with its text intact, so the user can try
				// again.
				new ASPItalia.com.EmailSender().SendMessage(this.fromAddress.Text, this.subject.Text, this.message.Text);
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				// This runs on both paths, so the wait cursor never stays after a failure.
				this.Cursor = Cursors.Default;
			}
		}
	}
}
