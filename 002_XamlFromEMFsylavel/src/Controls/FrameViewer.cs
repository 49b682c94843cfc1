using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Sylavel.EmfToXaml;
using Sylavel.EmfToXaml.Interop;
using Sylavel.EmfToXaml.WinEmfToXaml;
using Sylavel.EmfToXaml.WinEmfToXaml.Components;

namespace Sylavel.EmfToXaml.WinEmfToXaml.Controls {
	/// <summary>
	/// Summary description for FrameViewer.
	/// </summary>
	public class FrameViewer : ControlBase {
		private Frame _frame;
		private System.Windows.Forms.CheckBox exportFrame;
		private System.Windows.Forms.ToolTip toolTip;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private bool _selected;

		private PlayRecordEventHandler playRecordHandler;

		public FrameViewer() {
			InitializeComponent();
		}

		public bool Selected {
			get { return _selected; }
			set { 
				bool old = _selected;
				_selected = value; 
				if (old!=value) Invalidate();
			}
		}

		public Frame Frame {
			get { return _frame; }
		}

		public FrameViewer(Frame frame) {
			playRecordHandler = new PlayRecordEventHandler(OnPlayRecordCallback);

			InitializeComponent();
			if (frame == null) throw new ArgumentNullException("frame");
			_frame = frame;
			EventHandler handler = new EventHandler(Frame_SkipChanged);
			// Subscribes to the frames up to and including this one, so a Skip change in any of
			// them repaints this preview; if the frame is absent from the list, all are
			// subscribed.
			for (int i = 0; i<frame.Frames.Count; i++) {
				frame.Frames[i].SkipChanged+=handler;
				// Esce quando aggiunge il frame stesso
				if (frame.Frames[i]==frame) break;
			}
			Frame_SkipChanged(this, EventArgs.Empty);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.exportFrame = new System.Windows.Forms.CheckBox();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// exportFrame
			// 
			this.exportFrame.Checked = true;
			this.exportFrame.CheckState = System.Windows.Forms.CheckState.Checked;
			this.exportFrame.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.exportFrame.Location = new System.Drawing.Point(0, 0);
			this.exportFrame.Name = "exportFrame";
			this.exportFrame.Size = new System.Drawing.Size(11, 11);
			this.exportFrame.TabIndex = 0;
			this.toolTip.SetToolTip(this.exportFrame, "Show/export this frame");
			this.exportFrame.CheckedChanged += new System.EventHandler(this.ExportFrame_CheckedChanged);
			// 
			// toolTip
			// 
			this.toolTip.ShowAlways = true;
			// 
			// FrameViewer
			// 
			this.Controls.Add(this.exportFrame);
			this.Name = "FrameViewer";
			this.Size = new System.Drawing.Size(120, 104);
			this.ResumeLayout(false);

		}
		#endregion

		private void Frame_SkipChanged(object sender, EventArgs e) {
			// Attenzione: block recursion
			if (exportFrame.Checked==Frame.Skip) exportFrame.Checked=!Frame.Skip;
			Invalidate();
		}

		private void ExportFrame_CheckedChanged(object sender, System.EventArgs e) {
			Frame.Skip = !exportFrame.Checked;
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
			base.OnPaint (e);
			if (MainForm==null || MainForm.Metafile == null) return;
			Graphics g = e.Graphics;
			
			g.Clear(SystemColors.Window);
			
			IntPtr hdc = g.GetHdc();
			// Advanced mode lets records apply world transforms; the old mode is restored before
			// the DC goes back to Graphics.
			int oldMode = GDI32.SetGraphicsMode(hdc, GDI32.GM_ADVANCED);
			Frame.MetaRecord.PlayRecord(hdc, ClientRectangle, playRecordHandler);
			GDI32.SetGraphicsMode(hdc, oldMode);
			g.ReleaseHdc(hdc);

			g.DrawRectangle(SystemPens.ControlDark, ClientRectangle);
			// Right and Bottom lie just outside the area, hence the minus one.
			g.DrawLine(SystemPens.ControlDarkDark, ClientRectangle.X, ClientRectangle.Bottom-1, ClientRectangle.Right, ClientRectangle.Bottom-1);
			g.DrawLine(SystemPens.ControlDarkDark, ClientRectangle.Right-1, ClientRectangle.Y, ClientRectangle.Right-1, ClientRectangle.Bottom-1);

			// Ombra per selezione
			if (Selected) {
				// Alpha 150 of 255 is about 59% opaque, so the preview stays visible under the
				// highlight.
				Color c = Color.FromArgb(150, SystemColors.Highlight);
				using (SolidBrush brush = new SolidBrush(c)) {
					g.FillRectangle(brush, ClientRectangle);
				}
			}
		}

		private bool OnPlayRecordCallback(int index) {
			return (MainForm.Frames[index].Skip);
		}
	}
}
