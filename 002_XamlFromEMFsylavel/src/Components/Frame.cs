/*
 * Wraps one metafile record so the frame list can show it, together with flags that a viewer can
 * set. Changing Skip raises SkipChanged only when the value actually changes. FramesCollection
 * subscribes to that event on every frame it builds and relays it, so listeners there get at most
 * one notice per real change. IsDrawOperation and IsObjectOperation sort the wrapped record by its
 * runtime type.
 */
using System;
using Sylavel.EmfToXaml.WinEmfToXaml.Controls;

namespace Sylavel.EmfToXaml.WinEmfToXaml.Components
{
	/// <summary>
	/// Un record del metafile come viene mostrato nella lista dei frame
	/// </summary>
	public class Frame
	{
		private FramesCollection _frames;
		private EmfMetaRecord _metaRecord;
		private bool _skip;

		public event EventHandler SkipChanged;

		public Frame(FramesCollection frames, EmfMetaRecord metaRecord)
		{
			_frames = frames;
			_metaRecord = metaRecord;
		}

		public EmfMetaRecord MetaRecord
		{
			get { return _metaRecord; }
		}

		public FramesCollection Frames
		{
			get { return _frames; }
		}

		/// <summary>
		/// Se true il record non viene riprodotto né esportato
		/// </summary>
		public bool Skip
		{
			get { return _skip; }
			set
			{
				if (_skip == value) return;
				_skip = value;
				if (SkipChanged != null) SkipChanged(this, EventArgs.Empty);
			}
		}

		public bool Added { get; set; }

		public bool Visible { get; set; }

		public FrameViewer Viewer { get; set; }

		public bool IsDrawOperation
		{
			// Only these three record types count as drawing; any other record type gives false.
			get { return _metaRecord is Ellipse || _metaRecord is Polygon || _metaRecord is PolyPolygon; }
		}

		public bool IsObjectOperation
		{
			get
			{
				return _metaRecord is CreatePen || _metaRecord is CreateBrushIndirect || _metaRecord is SelectObject
					|| _metaRecord is DeleteObject || _metaRecord is CreatePalette || _metaRecord is SelectPalette;
			}
		}
	}
}
