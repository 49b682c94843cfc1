/*
 * Paints the loaded metafile, or only the selected frame's record, into a control whose size
 * follows the view mode. Normal mode sizes the control to the metafile bounds times the zoom. The
 * other modes dock it to fill its parent, and BestFit or Stretch then choose the drawing
 * rectangle. Every playback goes through one shared callback that reports each frame's Skip flag.
 * Metafile reloads, skip changes and zoom or mode changes trigger a recompute and a repaint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Sylavel.EmfToXaml;
using Sylavel.EmfToXaml.Interop;
using Sylavel.EmfToXaml.WinEmfToXaml;
using Sylavel.EmfToXaml.WinEmfToXaml.Components;

namespace Sylavel.EmfToXaml.WinEmfToXaml.Controls
{
	public class MetafileViewer : ControlBase
	{
		/// <summary>
		/// Created once in the constructor and passed to every playback call.
		/// </summary>
		private PlayRecordEventHandler playRecordHandler;
		public event EventHandler ZoomChanged;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private ViewMode _viewMode;

		private float _zoom = 1F;

		public MetafileViewer() {
			playRecordHandler = new PlayRecordEventHandler(OnPlayRecordCallback);

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) components.Dispose();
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
		}
		#endregion

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual bool ShouldSerializeViewMode() {
			return false;
		}

		[Browsable(false)]
		public ViewMode ViewMode {
			get { return _viewMode; }
			set { 
				ViewMode old = _viewMode;
				_viewMode = value; 
				RefreshViewMode();
				if (old!=value) {
					// Leaving Normal mode resets the stored zoom to 1 without raising ZoomChanged.
					if (_viewMode!=ViewMode.Normal) _zoom = 1F;
					Invalidate();
				}
			}
		}

		[Browsable(false)]
		public float Zoom {
			get { 
				// Zoom applies only in Normal mode; every other mode reports 1.
				return (ViewMode==ViewMode.Normal ? _zoom : 1F); 
			}
			set { 
				if (_zoom!=value) {
					_zoom = value;
					RefreshViewMode();
					Invalidate();
					OnZoomChanged();
				}
			}
		}

		protected virtual void OnZoomChanged() {
			if (ZoomChanged!=null) ZoomChanged(this, EventArgs.Empty);
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad (e);
			// Each viewer starts in BestFit, which docks it to fill its parent.
			ViewMode = ViewMode.BestFit;
			if (MainForm!=null) {
				MainForm.MetafileRefreshed+=new EventHandler(MainForm_MetafileRefreshed);
				MainForm.Frames.SkipChanged+=new EventHandler(Frames_SkipChanged);
			}
		}

		protected override void OnResize(EventArgs e) {
			base.OnResize (e);
			Invalidate();
		}

		private RectangleF GetWindowRectangle() {
			// With no metafile or no records the bounds are a zero rectangle, which BestFit then
			// treats as neither wide nor tall.
			if (MainForm.Metafile!=null && MainForm.MetaRecords.Count>0)
				return Rectangle.FromLTRB(MainForm.Metafile.Header.Bounds.Left, MainForm.Metafile.Header.Bounds.Top, MainForm.Metafile.Header.Bounds.Right, MainForm.Metafile.Header.Bounds.Bottom);
			else return new RectangleF(0, 0, 0, 0);
		}

		/// <summary>
		/// Calcola il rettangolo in cui disegnare l'immagine
		/// </summary>
		/// <returns></returns>
		public Rectangle GetDrawRectangle() {
			RectangleF windowBounds = GetWindowRectangle();
			// Calcolo per vedere come disegnarlo
			float newWidth = this.ClientSize.Width;
			float newHeight = this.ClientSize.Height;
			if (ViewMode==ViewMode.BestFit) {
				// Wide image: for bounds of 200x100 and a 400x300 client, the width becomes 400
				// and the height 200.
				if (windowBounds.Width>windowBounds.Height) {
					// Viene verticalizzata
					newWidth = ClientRectangle.Width;
					newHeight = windowBounds.Height * ClientRectangle.Width / windowBounds.Width;
				}
				// A tall image, or a wide one that overflows the height, is fitted to the height
				// instead: for 200x100 bounds in a 400x100 client, the height becomes 100 and the
				// width 200.
				if (windowBounds.Height>windowBounds.Width || newHeight>ClientRectangle.Height) {
					newHeight = ClientRectangle.Height;
					newWidth = windowBounds.Width * ClientRectangle.Height / windowBounds.Height;
				}
			} else if (ViewMode==ViewMode.Stretch) {
				// Ricalcolo visto che non invoca il resize
				newWidth = ClientRectangle.Width;
				newHeight = ClientRectangle.Height;
			}

			// Rettangolo dell'immagine
			return new Rectangle(0, 0, Convert.ToInt32(newWidth), Convert.ToInt32(newHeight));
		}

		public void DrawMetafile(Graphics gr, Rectangle destination) {
			// Cancella il fondo
			if (MainForm==null || MainForm.Metafile == null) return;
			gr.Clear(SystemColors.Window);
			// The HDC must be released before the Graphics object is used again, so playback
			// happens strictly between GetHdc and ReleaseHdc.
			IntPtr hdc = gr.GetHdc();
			// Ridisegna le informazioni
			if (MainForm.PlayAllFrames) MainForm.Metafile.PlayAll(hdc, destination, playRecordHandler);
			else if (MainForm.SelectedFrameIndex>=0) MainForm.Frames[MainForm.SelectedFrameIndex].MetaRecord.PlayRecord(hdc, destination, playRecordHandler);
			gr.ReleaseHdc(hdc);
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
			base.OnPaint (e);

			DrawMetafile(e.Graphics, GetDrawRectangle());
		}

		private void MainForm_MetafileRefreshed(object sender, EventArgs e) {
			if (InvokeRequired) { Invoke(new EventHandler(MainForm_MetafileRefreshed), new object[]{this, e}); return; }
			RefreshViewMode();
			Invalidate();
		}

		private void RefreshViewMode() {
			// Undocking first lets the ClientSize assignment in Normal mode take effect.
			Dock = DockStyle.None;
			if (MainForm!=null && MainForm.Metafile!=null) {
				if (ViewMode==ViewMode.Normal) {
					RectangleF bounds = GetWindowRectangle();
					SizeF size = new SizeF(bounds.Size.Width * Zoom, bounds.Size.Height * Zoom);
					ClientSize = size.ToSize();
				} else Dock = DockStyle.Fill;
			}
		}

		private bool OnPlayRecordCallback(int index) {
			// The callback receives a record index and returns the Skip flag of the frame at that
			// index.
			return (MainForm.Frames[index].Skip);
		}

		private void Frames_SkipChanged(object sender, EventArgs e) {
			Invalidate();
		}
	}
}
