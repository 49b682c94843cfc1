/*
 * Runs a three-page wizard that writes the metafile held by MainForm to a XAML file. The first
 * page takes the output path, the second picks a wrapper (Viewbox, ScrollViewer, or
 * TransformDecorator with optional scrolling and percent scaling) and shows a matching sample
 * image, and the third runs the conversion. wizard_ValidatePage keeps the user on a page while the
 * filename is empty or a scale box does not parse. When the converter page appears,
 * wizard_AfterPageDisplayed starts ConvertFile on a thread-pool thread. That worker reads the
 * controls and writes the log only through Invoke. It asks MainForm.Frames which records to skip,
 * and ConvertFileCompleted puts any exception into the log.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using WizardControl;
using Sylavel.EmfToXaml.WinEmfToXaml.Components;

namespace Sylavel.EmfToXaml.WinEmfToXaml
{
	/// <summary>
	/// Wizard for export file metafile to XAML 
	/// </summary>
	public class ExportForm : System.Windows.Forms.Form
	{
		private WizardControl.Wizard wizard;
		private WizardControl.WizardPage wizardFileName;
		private System.Windows.Forms.TextBox outputFilename;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.Button btnOutputFileBrowser;
		private System.Windows.Forms.ErrorProvider errorProvider;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private WizardControl.WizardPage wizardSettings;
		private System.Windows.Forms.CheckBox openOuputFile;
		private System.Windows.Forms.RadioButton viewBoxRadio;
		private System.Windows.Forms.Panel transformPanel;
		private System.Windows.Forms.Panel scalePanel;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.RadioButton scrollViewerRadio;
		private System.Windows.Forms.RadioButton transformRadio;
		private System.Windows.Forms.CheckBox scrollableOption;
		private System.Windows.Forms.CheckBox scaleOption;
		private System.Windows.Forms.TextBox scaleX;
		private System.Windows.Forms.TextBox scaleY;
		private System.Windows.Forms.PictureBox pictureSample;
		private System.Windows.Forms.ImageList imageList;
		private WizardControl.WizardPage wizardConverter;
		private System.Windows.Forms.RichTextBox progressOutput;

		/// <summary>
		/// Source of the metafile, the per-record frames and the default filename; it stays null
		/// with the parameterless constructor.
		/// </summary>
		private MainForm _mainForm;

		public ExportForm()
		{
			InitializeComponent();

		}

		public ExportForm(MainForm mainForm)
		{
			InitializeComponent();

			_mainForm = mainForm;

			this.wizard.FinishSuccessText = "Metafile converted correctly to XAML format.";
			// Swaps only the extension, e.g. C:\img\chart.emf becomes C:\img\chart.xaml.
			this.outputFilename.Text = System.IO.Path.ChangeExtension(mainForm.CurrentFilename, ".xaml");

			// Images 0, 1 and 2 pair with the Viewbox, ScrollViewer and TransformDecorator radios;
			// Viewbox is checked by default, so the form starts with image 0.
			this.pictureSample.Image = this.imageList.Images[0];
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ExportForm));
			this.wizard = new WizardControl.Wizard();
			this.wizardFileName = new WizardControl.WizardPage();
			this.outputFilename = new System.Windows.Forms.TextBox();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.btnOutputFileBrowser = new System.Windows.Forms.Button();
			this.errorProvider = new System.Windows.Forms.ErrorProvider();
			this.label1 = new System.Windows.Forms.Label();
			this.wizardSettings = new WizardControl.WizardPage();
			this.openOuputFile = new System.Windows.Forms.CheckBox();
			this.viewBoxRadio = new System.Windows.Forms.RadioButton();
			this.scrollViewerRadio = new System.Windows.Forms.RadioButton();
			this.transformRadio = new System.Windows.Forms.RadioButton();
			this.transformPanel = new System.Windows.Forms.Panel();
			this.scrollableOption = new System.Windows.Forms.CheckBox();
			this.scaleOption = new System.Windows.Forms.CheckBox();
			this.scalePanel = new System.Windows.Forms.Panel();
			this.scaleX = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.scaleY = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.pictureSample = new System.Windows.Forms.PictureBox();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.wizardConverter = new WizardControl.WizardPage();
			this.progressOutput = new System.Windows.Forms.RichTextBox();
			this.wizard.SuspendLayout();
			this.wizardFileName.SuspendLayout();
			this.wizardSettings.SuspendLayout();
			this.transformPanel.SuspendLayout();
			this.scalePanel.SuspendLayout();
			this.wizardConverter.SuspendLayout();
			this.SuspendLayout();
			// 
			// wizard
			// 
			this.wizard.BannerBitmap = ((System.Drawing.Image)(resources.GetObject("wizard.BannerBitmap")));
			this.wizard.CloseForm = false;
			this.wizard.Controls.Add(this.wizardFileName);
			this.wizard.Controls.Add(this.wizardSettings);
			this.wizard.Controls.Add(this.wizardConverter);
			this.wizard.Dock = System.Windows.Forms.DockStyle.Fill;
			this.wizard.Location = new System.Drawing.Point(0, 0);
			this.wizard.Name = "wizard";
			this.wizard.Size = new System.Drawing.Size(497, 360);
			this.wizard.TabIndex = 0;
			this.wizard.WelcomeBitmap = ((System.Drawing.Image)(resources.GetObject("wizard.WelcomeBitmap")));
			this.wizard.WelcomeText = "This wizard allow you to export metafile to Avalon XAML format";
			this.wizard.Finished += new WizardControl.Wizard.FinishedEventHandler(this.wizard_Finished);
			this.wizard.AfterPageDisplayed += new WizardControl.Wizard.AfterPageDisplayedEventHandler(this.wizard_AfterPageDisplayed);
			this.wizard.Cancelled += new WizardControl.Wizard.CancelledEventHandler(this.wizard_Cancelled);
			this.wizard.ValidatePage += new WizardControl.Wizard.ValidatePageEventHandler(this.wizard_ValidatePage);
			// 
			// wizardFileName
			// 
			this.wizardFileName.Controls.Add(this.openOuputFile);
			this.wizardFileName.Controls.Add(this.label1);
			this.wizardFileName.Controls.Add(this.btnOutputFileBrowser);
			this.wizardFileName.Controls.Add(this.outputFilename);
			this.wizardFileName.Description = "Choose destination filename";
			this.wizardFileName.Heading = "Destination";
			this.wizardFileName.Location = new System.Drawing.Point(21, 71);
			this.wizardFileName.Name = "wizardFileName";
			this.wizardFileName.Size = new System.Drawing.Size(456, 230);
			this.wizardFileName.TabIndex = 0;
			// 
			// outputFilename
			// 
			this.outputFilename.Location = new System.Drawing.Point(8, 32);
			this.outputFilename.Name = "outputFilename";
			this.outputFilename.Size = new System.Drawing.Size(352, 20);
			this.outputFilename.TabIndex = 0;
			this.outputFilename.Text = "";
			// 
			// saveFileDialog
			// 
			this.saveFileDialog.DefaultExt = "xaml";
			this.saveFileDialog.Filter = "XML document (*.xml)|*.xml|XAML document (*.xaml)|*.xaml";
			this.saveFileDialog.RestoreDirectory = true;
			this.saveFileDialog.Title = "Choose destination filename";
			this.saveFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.saveFileDialog_FileOk);
			// 
			// btnOutputFileBrowser
			// 
			this.btnOutputFileBrowser.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOutputFileBrowser.Location = new System.Drawing.Point(376, 30);
			this.btnOutputFileBrowser.Name = "btnOutputFileBrowser";
			this.btnOutputFileBrowser.TabIndex = 3;
			this.btnOutputFileBrowser.Text = "Sfoglia...";
			this.btnOutputFileBrowser.Click += new System.EventHandler(this.btnOutputFileBrowser_Click);
			// 
			// errorProvider
			// 
			this.errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.errorProvider.ContainerControl = this;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(51, 16);
			this.label1.TabIndex = 4;
			this.label1.Text = "Filename";
			// 
			// wizardSettings
			// 
			this.wizardSettings.Controls.Add(this.pictureSample);
			this.wizardSettings.Controls.Add(this.transformPanel);
			this.wizardSettings.Controls.Add(this.transformRadio);
			this.wizardSettings.Controls.Add(this.scrollViewerRadio);
			this.wizardSettings.Controls.Add(this.viewBoxRadio);
			this.wizardSettings.Description = "Choose export settings for addictional xaml objects";
			this.wizardSettings.Heading = "Export settings";
			this.wizardSettings.Location = new System.Drawing.Point(21, 71);
			this.wizardSettings.Name = "wizardSettings";
			this.wizardSettings.Size = new System.Drawing.Size(456, 230);
			this.wizardSettings.TabIndex = 1;
			// 
			// openOuputFile
			// 
			this.openOuputFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.openOuputFile.Location = new System.Drawing.Point(8, 64);
			this.openOuputFile.Name = "openOuputFile";
			this.openOuputFile.Size = new System.Drawing.Size(160, 24);
			this.openOuputFile.TabIndex = 5;
			this.openOuputFile.Text = "Open output file after wizard";
			// 
			// viewBoxRadio
			// 
			this.viewBoxRadio.Checked = true;
			this.viewBoxRadio.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.viewBoxRadio.Location = new System.Drawing.Point(24, 8);
			this.viewBoxRadio.Name = "viewBoxRadio";
			this.viewBoxRadio.Size = new System.Drawing.Size(64, 24);
			this.viewBoxRadio.TabIndex = 0;
			this.viewBoxRadio.TabStop = true;
			this.viewBoxRadio.Text = "Viewbox";
			this.viewBoxRadio.CheckedChanged += new System.EventHandler(this.viewBoxRadio_CheckedChanged);
			// 
			// scrollViewerRadio
			// 
			this.scrollViewerRadio.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.scrollViewerRadio.Location = new System.Drawing.Point(24, 32);
			this.scrollViewerRadio.Name = "scrollViewerRadio";
			this.scrollViewerRadio.Size = new System.Drawing.Size(80, 24);
			this.scrollViewerRadio.TabIndex = 1;
			this.scrollViewerRadio.Text = "ScrollViewer";
			this.scrollViewerRadio.CheckedChanged += new System.EventHandler(this.scrollViewerRadio_CheckedChanged);
			// 
			// transformRadio
			// 
			this.transformRadio.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.transformRadio.Location = new System.Drawing.Point(24, 56);
			this.transformRadio.Name = "transformRadio";
			this.transformRadio.Size = new System.Drawing.Size(120, 24);
			this.transformRadio.TabIndex = 2;
			this.transformRadio.Text = "TransformDecorator";
			this.transformRadio.CheckedChanged += new System.EventHandler(this.transformRadio_CheckedChanged);
			// 
			// transformPanel
			// 
			this.transformPanel.Controls.Add(this.scalePanel);
			this.transformPanel.Controls.Add(this.scaleOption);
			this.transformPanel.Controls.Add(this.scrollableOption);
			this.transformPanel.Enabled = false;
			this.transformPanel.Location = new System.Drawing.Point(40, 80);
			this.transformPanel.Name = "transformPanel";
			this.transformPanel.Size = new System.Drawing.Size(216, 120);
			this.transformPanel.TabIndex = 3;
			// 
			// scrollableOption
			// 
			this.scrollableOption.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.scrollableOption.Location = new System.Drawing.Point(8, 8);
			this.scrollableOption.Name = "scrollableOption";
			this.scrollableOption.TabIndex = 0;
			this.scrollableOption.Text = "Scrollable";
			// 
			// scaleOption
			// 
			this.scaleOption.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.scaleOption.Location = new System.Drawing.Point(8, 32);
			this.scaleOption.Name = "scaleOption";
			this.scaleOption.TabIndex = 1;
			this.scaleOption.Text = "Scale";
			this.scaleOption.CheckedChanged += new System.EventHandler(this.scaleOption_CheckedChanged);
			// 
			// scalePanel
			// 
			this.scalePanel.Controls.Add(this.label4);
			this.scalePanel.Controls.Add(this.scaleY);
			this.scalePanel.Controls.Add(this.label5);
			this.scalePanel.Controls.Add(this.label3);
			this.scalePanel.Controls.Add(this.scaleX);
			this.scalePanel.Controls.Add(this.label2);
			this.scalePanel.Enabled = false;
			this.scalePanel.Location = new System.Drawing.Point(24, 56);
			this.scalePanel.Name = "scalePanel";
			this.scalePanel.Size = new System.Drawing.Size(160, 56);
			this.scalePanel.TabIndex = 2;
			// 
			// scaleX
			// 
			this.errorProvider.SetIconPadding(this.scaleX, 10);
			this.scaleX.Location = new System.Drawing.Point(24, 8);
			this.scaleX.Name = "scaleX";
			this.scaleX.Size = new System.Drawing.Size(32, 20);
			this.scaleX.TabIndex = 1;
			this.scaleX.Text = "100";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(8, 10);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(12, 16);
			this.label2.TabIndex = 0;
			this.label2.Text = "X";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label3.Location = new System.Drawing.Point(58, 12);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(14, 16);
			this.label3.TabIndex = 2;
			this.label3.Text = "%";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label4.Location = new System.Drawing.Point(58, 35);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(14, 16);
			this.label4.TabIndex = 5;
			this.label4.Text = "%";
			// 
			// scaleY
			// 
			this.errorProvider.SetIconPadding(this.scaleY, 10);
			this.scaleY.Location = new System.Drawing.Point(24, 32);
			this.scaleY.Name = "scaleY";
			this.scaleY.Size = new System.Drawing.Size(32, 20);
			this.scaleY.TabIndex = 4;
			this.scaleY.Text = "100";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label5.Location = new System.Drawing.Point(8, 35);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(12, 16);
			this.label5.TabIndex = 3;
			this.label5.Text = "Y";
			// 
			// pictureSample
			// 
			this.pictureSample.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureSample.Location = new System.Drawing.Point(248, 8);
			this.pictureSample.Name = "pictureSample";
			this.pictureSample.Size = new System.Drawing.Size(176, 200);
			this.pictureSample.TabIndex = 4;
			this.pictureSample.TabStop = false;
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList.ImageSize = new System.Drawing.Size(176, 200);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// wizardConverter
			// 
			this.wizardConverter.Controls.Add(this.progressOutput);
			this.wizardConverter.Description = "EmfToXaml is now converting metafile records";
			this.wizardConverter.Heading = "Converting";
			this.wizardConverter.Location = new System.Drawing.Point(21, 71);
			this.wizardConverter.Name = "wizardConverter";
			this.wizardConverter.Size = new System.Drawing.Size(456, 230);
			this.wizardConverter.TabIndex = 2;
			// 
			// progressOutput
			// 
			this.progressOutput.Dock = System.Windows.Forms.DockStyle.Fill;
			this.progressOutput.Location = new System.Drawing.Point(0, 0);
			this.progressOutput.Name = "progressOutput";
			this.progressOutput.ReadOnly = true;
			this.progressOutput.Size = new System.Drawing.Size(456, 230);
			this.progressOutput.TabIndex = 1;
			this.progressOutput.Text = "";
			// 
			// ExportForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(497, 360);
			this.Controls.Add(this.wizard);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExportForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Export to XAML";
			this.wizard.ResumeLayout(false);
			this.wizardFileName.ResumeLayout(false);
			this.wizardSettings.ResumeLayout(false);
			this.transformPanel.ResumeLayout(false);
			this.scalePanel.ResumeLayout(false);
			this.wizardConverter.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public MainForm MainForm
		{
			get { return _mainForm; }
		}

		private void wizard_ValidatePage(object sender, WizardControl.WizardPageValidateEventArgs e)
		{
			// If page is file
			if(e.Page == wizardFileName)
			{
				// If there is not a filename set error
				this.errorProvider.SetError(this.outputFilename, string.Empty);
				// The error was cleared just above, so a corrected name removes the icon; text of
				// only spaces counts as empty.
				if(this.outputFilename.Text.Trim().Length == 0)
				{
					this.errorProvider.SetError(this.outputFilename, "Output filename required");	
					// A false Valid keeps the wizard on this page.
					e.Valid = false;
					return;
				}
			}
			// If page if settings
			else if(e.Page == this.wizardSettings)
			{
				// clean error
				this.errorProvider.SetError(this.scaleX, string.Empty);
				this.errorProvider.SetError(this.scaleY, string.Empty);
				// Check number
				if(!IsNumber(this.scaleX.Text))
				{
					// There is no early return, so both boxes can show errors at once; they are
					// checked even while scalePanel is disabled, so a bad value blocks Next
					// whatever wrapper is chosen.
					this.errorProvider.SetError(this.scaleX, string.Format("'{0}' is not a valid number", this.scaleX.Text));	
					e.Valid = false;
				}
				// Check number
				if(!IsNumber(this.scaleY.Text))
				{
					this.errorProvider.SetError(this.scaleY, string.Format("'{0}' is not a valid number", this.scaleY.Text));	
					e.Valid = false;
				}
			}

		}

		/// <summary>
		/// Tests parsing under the current culture, e.g. "150" gives true and "abc" throws
		/// FormatException and gives false.
		/// </summary>
		private bool IsNumber(string s)
		{
			try
			{
				float.Parse(s);
				return true;
			}
			catch(FormatException)
			{
				return false;
			}
		}

		/// <summary>
		/// If click button will be open save dialog
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnOutputFileBrowser_Click(object sender, System.EventArgs e)
		{
			// The result is ignored because the chosen path reaches the textbox through the FileOk
			// handler.
			this.saveFileDialog.ShowDialog(this);
		}


		/// <summary>
		/// Filename chosen
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void saveFileDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Copy filename to textbox
			this.outputFilename.Text = this.saveFileDialog.FileName;
		}

		/// <summary>
		/// Callback of event checked changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void scaleOption_CheckedChanged(object sender, System.EventArgs e)
		{
			// If scale is check enable scale panel
			this.scalePanel.Enabled = this.scaleOption.Checked;
		}

		/// <summary>
		/// Callback of event checked changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void transformRadio_CheckedChanged(object sender, System.EventArgs e)
		{
			// Toggle image
			if(this.transformRadio.Checked)
				this.pictureSample.Image = this.imageList.Images[2];
			
			// Toggle options
			this.transformPanel.Enabled = this.transformRadio.Checked;
		}

		/// <summary>
		/// Callback of event checked changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void viewBoxRadio_CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.viewBoxRadio.Checked)
				this.pictureSample.Image = this.imageList.Images[0];
		}

		/// <summary>
		/// Callback of event checked changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void scrollViewerRadio_CheckedChanged(object sender, System.EventArgs e)
		{
			// Toggle image
			if(this.scrollViewerRadio.Checked)
				this.pictureSample.Image = this.imageList.Images[1];
		}

		/// <summary>
		/// Runs on every page change, so Next is first reset to its default text and then renamed
		/// only on the settings page.
		/// </summary>
		private void wizard_AfterPageDisplayed(object sender, WizardControl.WizardPageEventArgs e)
		{
			this.wizard.NextText = "Next";
			// Each page starts with Next enabled: only the conversion disables it, while it runs
			this.wizard.NextButton.Enabled = true;

			// If page is settings
			if(e.Page == this.wizardSettings)
			{
				this.wizard.NextText = "Convert";
			}
				// If page is converter
			else if(e.Page == this.wizardConverter)
			{
				// Start export process
				MethodInvoker method = new MethodInvoker(this.ConvertFile);
				// Passing the delegate as the async state lets ConvertFileCompleted call EndInvoke
				// on it; running off the UI thread lets the log repaint while records convert.
				method.BeginInvoke(new AsyncCallback(this.ConvertFileCompleted), method);

			}		
		}

		/// <summary>
		/// Runs on the worker thread. Next is disabled for the duration and re-enabled only when
		/// ConvertToXaml returns without throwing.
		/// </summary>
		private void ConvertFile()
		{
			// Disable next buttn
			this.Invoke(new MethodInvoker(delegate { this.wizard.NextButton.Enabled = false; }));
			string fileName = null;

			// Istance new converter
			using(EmfToXamlConverter converter = new EmfToXamlConverter(this.MainForm.Metafile))
			{
				// The settings are read on the form's thread
				this.Invoke(new MethodInvoker(delegate
				{
					// ScrollViewer sets only Scrollable; Viewbox sets nothing and leaves the
					// converter's defaults.
					if(this.scrollViewerRadio.Checked)
					{
						converter.Scrollable = true;
					}
					if(this.transformRadio.Checked)
					{
						converter.SurroundWithTransform = true;
						// With the transform wrapper, the checkbox decides Scrollable.
						converter.Scrollable = this.scrollableOption.Checked;

						if(this.scaleOption.Checked)
						{
							// Turns percentages into factors, e.g. X=150 and Y=50 give SizeF(1.5,
							// 0.5); validation on leaving the settings page ensured both parse.
							converter.Scale = new SizeF(float.Parse(this.scaleX.Text)/100, float.Parse(this.scaleY.Text)/100);	
						}	
					}
					// The filename is copied here so the worker never reads the TextBox directly.
					fileName = this.outputFilename.Text;
				}));

				// Add events
				converter.BeforeConvertRecord += new BeforeConvertRecordEventHandler(this.Converter_BeforeConvertRecord);
				converter.AfterConvertRecord += new AfterConvertRecordEventHandler(this.Converter_AfterConvertRecord);

				// Start converter
				this.AddLog("Start conversion...\r\n", false);
				// The record handlers fire inside this call on the worker thread; AddLog marshals
				// their output to the form.
				converter.ConvertToXaml(fileName);
				this.AddLog(string.Format("\r\nFinisced: skipped {0} records", converter.Skipped), false);
			}

			// Enable next button
			this.Invoke(new MethodInvoker(delegate { this.wizard.NextButton.Enabled = true; }));
		}

		/// <summary>
		/// End of the conversion thread: a failure is shown in the log, and Next stays disabled on this page
		/// </summary>
		private void ConvertFileCompleted(IAsyncResult result)
		{
			// EndInvoke rethrows any exception raised in ConvertFile, and its message is logged in
			// red.
			try
			{
				((MethodInvoker)result.AsyncState).EndInvoke(result);
			}
			catch(Exception ex)
			{
				// Nothing to show once the wizard is closed
				if(!this.IsDisposed)
					this.AddLog(ex.Message, true);
			}
		}

		/// <summary>
		/// Matches AddLog's signature so Invoke can call it again on the form's thread.
		/// </summary>
		private delegate void AddLogInvoker(string text, bool warn);

		/// <summary>
		/// Add content to log
		/// </summary>
		/// <param name="text">Text to append</param>
		private void AddLog(string text, bool warn)
		{
			// Test invoker
			if(this.InvokeRequired)
			{
				// Invoke is synchronous, so the worker waits until the line is appended.
				this.Invoke(new AddLogInvoker(this.AddLog), new object [] { text, warn });
				return;
			}

			// The colour set here applies to the text appended next.
			if(warn)
				this.progressOutput.SelectionColor = Color.Red;

			this.progressOutput.AppendText("- " + text + "\r\n");
			this.progressOutput.Select();
			this.progressOutput.ScrollToCaret();
			// Resets to black so later normal lines are not red.
			this.progressOutput.SelectionColor = Color.Black;
		}

		/// <summary>
		/// A record that has a Frame takes that frame's Skip flag; a record without one keeps
		/// whatever Skip the converter gave it.
		/// </summary>
		private void Converter_BeforeConvertRecord(object sender, BeforeConvertRecordEventArgs e)
		{
			// Retrive Frame of this record
			Frame frame = this.MainForm.Frames.GetFromMetaRecord(e.MetaRecord);
			if(frame != null)
				e.Skip = frame.Skip;
		}

		private void Converter_AfterConvertRecord(object sender, AfterConvertRecordEventArgs e)
		{
			// Writes one log line per record with its type, plus a red line when the record could
			// not be converted.
			this.AddLog(e.MetaRecord.IType.ToString(), false);
			if(!e.Convertible)
				this.AddLog("\tNon supported", true);
		}

		private void wizard_Finished(object sender, System.EventArgs e)
		{
			if(this.openOuputFile.Checked)
			{
				// Passes the path to Process.Start, which opens it with the application associated
				// with its extension.
				Process.Start(this.outputFilename.Text);
			}

			this.Close();
		}

		private void wizard_Cancelled(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
