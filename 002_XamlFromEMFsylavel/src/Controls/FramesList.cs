/*
 * Shows one thumbnail viewer per metafile frame in a horizontal strip and tracks which one is
 * selected. A layout pass walks the main form's frame list. It creates viewers lazily, only for
 * slots that reach into the visible area. It places the frames that pass the current view-mode
 * filter and parks the rest off-screen. Painting, parent resizes and frame refreshes all re-run
 * this layout. A click on a viewer selects it and raises SelectedFrameIndexChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Sylavel.EmfToXaml;
using Sylavel.EmfToXaml.WinEmfToXaml;
using Sylavel.EmfToXaml.WinEmfToXaml.Components;

namespace Sylavel.EmfToXaml.WinEmfToXaml.Controls {
	public class FramesList : ControlBase {
		/// <summary>
		/// Subtracted from the control height to get the square viewer side; with the default
		/// height of 112 each viewer is 80 pixels wide and slots are 88 pixels apart.
		/// </summary>
		const int margin = 32;
		/// <summary>
		/// Right edge of the most recently created viewer; painting beyond it triggers another
		/// layout pass that creates more viewers.
		/// </summary>
		int lastRight;

		public event EventHandler SelectedFrameIndexChanged;

		/// <summary>
		/// An index into Controls, with -1 meaning no selection; it is reset to -1 whenever the
		/// frames are refreshed.
		/// </summary>
		private int _selectedFrameIndex = -1;

		public FramesList() {
			InitializeComponent();
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad (e);
			if (MainForm!=null) MainForm.Frames.FramesRefreshed+=new EventHandler(Frames_FramesRefreshed);
		}

		private void InitializeComponent() {
			Name = "FramesList";
			Size = new System.Drawing.Size(544, 112);
		}

		public int SelectedFrameIndex {
			get { return _selectedFrameIndex; }
		}

		public override void Refresh() {
			base.Refresh ();
			RefreshLayout(Parent.ClientRectangle, true);
		}

		private void Frames_FramesRefreshed(object sender, EventArgs e) {
			// Invoke re-runs this handler on the control's own thread, because child controls may
			// only be disposed and added there.
			if (InvokeRequired) { Invoke(new EventHandler(Frames_FramesRefreshed), new object[]{this, e}); return; }

			// The old frames' viewers are released with their window handles
			for (int i = Controls.Count-1; i>=0; i--)
				Controls[i].Dispose();
			Controls.Clear();
			_selectedFrameIndex = -1;
			OnSelectedFrameIndexChanged();
			RefreshLayout(Parent.ClientRectangle, true);
		}

		protected virtual void OnSelectedFrameIndexChanged() {
			if (SelectedFrameIndexChanged!=null) SelectedFrameIndexChanged(this, EventArgs.Empty);
		}

		protected override void OnParentChanged(EventArgs e) {
			base.OnParentChanged (e);
			if (Parent!=null) Parent.Resize+=new EventHandler(Parent_Resize);
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint (e);
			// Only a repaint that reaches past the last created viewer needs new viewers, so
			// scrolling into unseen slots builds them on demand.
			if (e.ClipRectangle.Left>=lastRight) {
				Point p = ((ScrollableControl)Parent).AutoScrollPosition;
				// AutoScrollPosition is negative while scrolled, so flipping the signs gives the
				// top-left of the visible area in strip coordinates.
				p.X*=-1;
				p.Y*=-1;
				RefreshLayout(new Rectangle(p, Parent.ClientSize), false);
			}
		}

		private void DoRefreshLayout(Rectangle clip, bool resize) {
			int pos = 0;
			Size size = new Size(Height-margin, Height-margin);

			for (int i = 0; i<MainForm.Frames.Count; i++) {
				Point position = new Point(pos*(size.Width+8), 4);
				Frame frame = MainForm.Frames[i];
				FrameViewer viewer = null;
				// A viewer is created only when its slot starts inside the clip; it stays parked
				// at a negative location until the visibility test below places it.
				if (position.X<=clip.Right && !frame.Added) {
					// Add!!!
					viewer = new FrameViewer(frame);
					viewer.Location = new Point(-viewer.Size.Width, -viewer.Size.Height);
					viewer.Click+=new EventHandler(Frame_Click);
					Controls.Add(viewer);
					frame.Added = true;
					frame.Visible = false;
					lastRight = position.X + size.Width;
					frame.Viewer = viewer;
				} else if (frame.Added) {
					viewer = frame.Viewer;
				}
				// Visualizza/nasconde
				if ((MainForm.ViewFrameMode & ViewFrameModes.Drawing)==ViewFrameModes.Drawing && frame.IsDrawOperation ||
					(MainForm.ViewFrameMode & ViewFrameModes.Object)==ViewFrameModes.Object && frame.IsObjectOperation ||
					((MainForm.ViewFrameMode & ViewFrameModes.Generic)==ViewFrameModes.Generic)) {
					if (viewer!=null) {
						frame.Visible = true;
						viewer.Size = size;
						viewer.Location = position;
					} 
					// The slot counter advances for every frame that passes the filter, even one
					// with no viewer yet, so positions and the strip width allow for viewers not
					// yet created.
					pos++;
				} else if (viewer!=null && frame.Visible) {
					// A filtered-out viewer is moved out of sight rather than removed, so it keeps
					// its place in Controls.
					position = new Point(-viewer.Size.Width, -viewer.Size.Height);
					viewer.Location = position;
					frame.Visible = false;
				}
			}
			// The strip is as wide as all the visible slots, e.g. 3 matching frames at 88 pixels
			// each give 264.
			if (resize)
				Width = pos*(size.Width+8);
		}

		delegate void RefreshLayoutInvoker(Rectangle clip, bool resize);

		private void RefreshLayout(Rectangle clip, bool resize) {
			if (MainForm==null || MainForm.Metafile == null) return;
			if (InvokeRequired) { 
				Invoke(new RefreshLayoutInvoker(RefreshLayout), new object[]{clip, resize}); return; 
			}
			// Locking on the control keeps two layout passes from interleaving their viewer
			// creation.
			lock (this) {
				DoRefreshLayout(clip, resize);
			}
		}

		public void SelectFrame(int index) {
			_selectedFrameIndex = index;
			for (int i = 0; i<Controls.Count; i++) {
				FrameViewer fv = (FrameViewer)Controls[i];
				fv.Selected = false;
				if (i==index) fv.Selected = true;
			}
			OnSelectedFrameIndexChanged();
		}

		private void Frame_Click(object sender, EventArgs e) {
			FrameViewer fv = (FrameViewer)sender;
			int index = Controls.IndexOf(fv);
			SelectFrame(index);
		}

		private void Parent_Resize(object sender, EventArgs e) {
			RefreshLayout(Parent.ClientRectangle, true);
		}
	}
}
