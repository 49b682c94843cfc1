using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;

namespace Sylavel.EmfToXaml
{
	/// <summary>
	/// Provide conversion logic from a metafile to Xaml format.
	/// </summary>
	public class EmfToXamlConverter : IDisposable
	{
		#region Fields
		private EmfMetafile _file;
		private EmfMetaRecordsCollection _records;
		private XmlDocument _document;
		private XmlElement _container;
		private SizeF _scale;
		private bool _surroundWithTransform = false;
		private bool _scrollable = false;
		private int _skipped;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of EmfToXamlConverter class using a specified EmfMetafile object.
		/// </summary>
		/// <param name="metafile">EmfMetafile object instance that represents the EMF file to convert.</param>
		/// <exception cref="System.ArgumentNullException">
		/// metafile is null.
		/// </exception>
		public EmfToXamlConverter(EmfMetafile metafile)
		{
			if (metafile==null)
				throw new ArgumentNullException("metafile");

			_file = metafile;
			// The caller owns a metafile passed in this way, so Dispose leaves it open.
			externFile = true;
		}

		/// <summary>
		/// Initializes a new instance of EmfToXamlConverter using EMF metafile file name.
		/// </summary>
		/// <param name="fileName">File name of the file to load.</param>
		/// <exception cref="System.ArgumentNullException">
		/// fileName is null.
		/// </exception>
		public EmfToXamlConverter(string fileName)
		{
			if (fileName==null)
				throw new ArgumentNullException("fileName");

			_file = new EmfMetafile(fileName);
		}
		#endregion

		#region Methods
		/// <summary>
		/// Convert the metafile to Xaml format, creating the file.
		/// </summary>
		/// <param name="fileName">File name where to save the Xaml</param>
		/// <returns></returns>
		public MetaFileContext ConvertToXaml(string fileName)
		{
			// Load file
			using (StreamWriter stream = new StreamWriter(fileName, false))
			{
				return this.ConvertToXaml(stream);
			}
		}

		/// <summary>
		/// Convert the metafile to Xaml format.
		/// </summary>
		/// <param name="stream">Stream where save the Xaml</param>
		/// <returns></returns>
		public MetaFileContext ConvertToXaml(Stream stream)
		{
			// Load file
			StreamWriter streamWriter = new StreamWriter(stream);
			return this.ConvertToXaml(streamWriter);
		}
		
		/// <summary>
		/// Convert the metafile to Xaml format.
		/// </summary>
		/// <param name="writer">TextWriter instance where save the Xaml</param>
		/// <returns></returns>
		public MetaFileContext ConvertToXaml(TextWriter writer)
		{
			// Store metafile
			_records = _file.GetMetafileRecords();
			// The context returned at the end is the last record's context, so the metafile must
			// yield at least one record.
			_document = new XmlDocument();
			
			// Convert records
			ConvertRecords();

			// Save it as XML
			_document.Save(writer);

			// Return context
			return _records[_records.Count-1].Context;
		}
		#endregion
		#region Events Methods

		/// <summary>
		/// Called by record converter before converting a record
		/// </summary>
		/// <param name="metaRecord">The record to convert</param>
		/// <returns>true if the record must be skipped</returns>
		protected virtual bool OnBeforeConvertRecord(EmfMetaRecord metaRecord)
		{
			// With no subscriber, every record is converted.
			if (BeforeConvertRecord!=null)
			{
				BeforeConvertRecordEventArgs e = new BeforeConvertRecordEventArgs(metaRecord);
				BeforeConvertRecord(this, e);
				return e.Skip;
			}
			return false;
		}

		/// <summary>
		/// Called by record converter after converting a record
		/// </summary>
		/// <param name="metaRecord">The converted record</param>
		/// <param name="convertible">true if Xaml code has been created</param>
		protected virtual void OnAfterConvertRecord(EmfMetaRecord metaRecord, bool convertible)
		{
			if (AfterConvertRecord!=null)
				AfterConvertRecord(this, new AfterConvertRecordEventArgs(metaRecord, convertible));
		}

		#endregion

		#region Events
		/// <summary>
		/// Occured before attempting to convert a record.
		/// </summary>
		public event BeforeConvertRecordEventHandler BeforeConvertRecord;
	
		/// <summary>
		/// Occured after record conversion.
		/// </summary>
		public event AfterConvertRecordEventHandler AfterConvertRecord;
		#endregion

		#region ConverterImplementation
		/// <summary>
		/// Convert all records
		/// </summary>
		private void ConvertRecords()
		{
			// Create the container
			_container = this.CreateElement("Canvas", _document);

			// This builds Canvas > TransformDecorator > Canvas. _container moves to the inner
			// Canvas, so shapes land inside the scaled part.
			if (this.SurroundWithTransform)
			{
				// Create a transform
				_container = this.CreateElement("TransformDecorator", _container);
				XmlElement transform = this.CreateElement("TransformDecorator.Transform", _container);
				transform = this.CreateElement("ScaleTransform", transform);
				if (this.Scale!=SizeF.Empty)
				{
					this.CreateAttribute("ScaleX", this.Scale.Width.ToString(System.Globalization.NumberFormatInfo.InvariantInfo), transform);
					this.CreateAttribute("ScaleY", this.Scale.Height.ToString(System.Globalization.NumberFormatInfo.InvariantInfo), transform);
				}
				this._container = this.CreateElement("Canvas", _container);
			}

			// The wrapper is inserted above the current root, so _container still points at the
			// innermost Canvas.
			if (this.Scrollable)
			{
				// Create a scrollviewer
				XmlNode root = _document.DocumentElement;
				// The root must be detached before a new document element can be added, because an
				// XmlDocument allows only one.
				_document.RemoveChild(root);
				XmlElement viewer = this.CreateElement("ScrollViewer", _document);
				viewer.AppendChild(root);
			}

			// Viewbox
			if (this.Scale==SizeF.Empty && !this.Scrollable)
			{
				// Create a viewbox
				XmlNode root = _document.DocumentElement;
				_document.RemoveChild(root);
				XmlElement viewer = this.CreateElement("Viewbox", _document);
				viewer.AppendChild(root);
			}

			// Reset on every conversion, so Skipped reflects only the last run.
			_skipped = 0;

			// Convert records
			for (int count=0; count<_records.Count; count++)
			{
				EmfMetaRecord record = _records[count];
				
				// Invoke event to see if this record is to skipped.
				bool skip = OnBeforeConvertRecord(record);

				// OK, convert it!
				bool converted = true;
				// A record skipped by the event handler is counted in Skipped and still reported
				// to AfterConvertRecord with converted left true.
				if (!skip)
				{
					#region Switch
					switch (record.IType)
					{
						// These records only change state, and that state was already folded into
						// each record's Context when the records were built. They emit nothing and
						// count as converted.
						case EmfMetaRecordTypes.SetWindowExtEx:
						case EmfMetaRecordTypes.SetWindowOrgEx:
						case EmfMetaRecordTypes.SetViewPortExtEx:
						case EmfMetaRecordTypes.SetViewPortOrgEx:
						case EmfMetaRecordTypes.Eof:
						case EmfMetaRecordTypes.SetMapMode:
						case EmfMetaRecordTypes.SetPolyFillMode:
						case EmfMetaRecordTypes.SetROP2:
					
						case EmfMetaRecordTypes.SetTextColor:
						case EmfMetaRecordTypes.SetBkColor:
					
						case EmfMetaRecordTypes.SelectObject:
						case EmfMetaRecordTypes.CreatePen:
						case EmfMetaRecordTypes.CreateBrushIndirect:
						case EmfMetaRecordTypes.DeleteObject:
						case EmfMetaRecordTypes.CreatePalette:
				
						case EmfMetaRecordTypes.GDIComment:

						case EmfMetaRecordTypes.ExtSelectClipRgn:
							break;

						case EmfMetaRecordTypes.SetBkMode:
							this.SetBKMode((SetBackMode)record);
							break;

						case EmfMetaRecordTypes.Ellipse:
							Ellipse((Ellipse)record);
							break;
						case EmfMetaRecordTypes.Polygon16:
							Polygon16((Polygon)record);
							break;
						case EmfMetaRecordTypes.PolyPolygon16:
							PolyPolygon16((PolyPolygon)record);
							break;

						case EmfMetaRecordTypes.SetPixelv:
						case EmfMetaRecordTypes.SetMapPerFlags:
						case EmfMetaRecordTypes.SetTextAlign:
						case EmfMetaRecordTypes.SetColorAdjustment:
						case EmfMetaRecordTypes.SetBrushOrgEx:
						case EmfMetaRecordTypes.SetStretchBltMode:

						case EmfMetaRecordTypes.AngleArc:
						// Any type not handled above is reported as not converted and counted as
						// skipped.
						default:
							converted = false;
							skip = true;
							break;
					}
					#endregion
				}

				if (skip)
				{
					_skipped++;
				}
				
				OnAfterConvertRecord(record, converted);
			}
		}

		private void Ellipse(Ellipse record)
		{
			XmlElement e = CreateElement("Ellipse", _container);
			// The bound corners go through the window/viewport mapping, as the polygon points do
			PointF from = PointToViewPort(record.Bound.Location, record), to = PointToViewPort(new Point(record.Bound.Right, record.Bound.Bottom), record);
			// Abs and Min normalize corners that the mapping flips. From (10,40) and to (30,20),
			// the result is Left 10, Top 20, Width 20, Height 20.
			SizeF size = new SizeF(Math.Abs(to.X - from.X), Math.Abs(to.Y - from.Y));
			PointF point = new PointF(Math.Min(from.X, to.X), Math.Min(from.Y, to.Y));
			CreateAttribute("Canvas.Left", point.X.ToString(System.Globalization.NumberFormatInfo.InvariantInfo), e);
			CreateAttribute("Canvas.Top", point.Y.ToString(System.Globalization.NumberFormatInfo.InvariantInfo), e);
			CreateAttribute("Width", size.Width.ToString(System.Globalization.NumberFormatInfo.InvariantInfo), e);
			CreateAttribute("Height", size.Height.ToString(System.Globalization.NumberFormatInfo.InvariantInfo), e);
			SetStroke(record, e);
			SetFill(record, e);
		}

		private void Polygon16(Polygon record)
		{
			XmlElement e = CreateElement("Polygon", _container);
			StringBuilder sb = new StringBuilder();
			string prefix = string.Empty;
			// Points are written as "x,y" pairs separated by spaces, using invariant formatting so
			// that the decimal separator is always a dot.
			foreach (Point p in record.Points)
			{
				PointF point = PointToViewPort(p, record);
				sb.Append(prefix);
				sb.Append(point.X.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
				sb.Append(",");
				sb.Append(point.Y.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
				prefix = " ";
			}
			CreateAttribute("Points", sb.ToString(), e);
			SetStroke(record, e);
			SetFill(record, e);
		}

		private void PolyPolygon16(PolyPolygon record)
		{
			XmlElement e = CreateElement("Path", _container);
			StringBuilder sb = new StringBuilder();
			int start = 0;
			// Each count takes that many points from a running start index. With counts {3,4}, the
			// subpaths use points 0–2 and then 3–6, each closed with Z.
			for (int item=0; item<record.PointsNumber.Length; item++)
			{
				int pointsInPolygon = record.PointsNumber[item];
				// A negative count, or one that needs more points than remain, ends the path at
				// the previous subpath.
				if (pointsInPolygon < 0 || pointsInPolygon > record.Points.Length - start)
					break;
				for (int count=start; count<start+pointsInPolygon; count++)
				{
					PointF point = PointToViewPort(record.Points[count], record);
					if (count==start)
						sb.Append(" M ");
					else
						sb.Append(" L ");
					sb.Append(point.X.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
					sb.Append(" ");
					sb.Append(point.Y.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
				}
				start += record.PointsNumber[item];
				sb.Append(" Z");
			}
			CreateAttribute("Data", sb.ToString(), e);
			SetStroke(record, e);
			SetFill(record, e);
		}

		private void SetStroke(EmfMetaRecord record, XmlElement node)
		{
			// No stroke attributes are written when there is no pen or the pen is null. Only the
			// pen width's X value is used.
			if (record.Context.CurrentPen!=null && !record.Context.CurrentPen.IsNull)
			{
				CreateAttribute("Stroke", this.ColorToXaml(record.Context.CurrentPen.Color), node);
				CreateAttribute("StrokeThickness", record.Context.CurrentPen.Width.X.ToString(), node);
			}

		}

		private void SetFill(EmfMetaRecord record, XmlElement node)
		{
			if (record.Context.CurrentBrush!=null)
			{
				CreateAttribute("Fill", this.ColorToXaml(record.Context.CurrentBrush.Color), node);
			}
		}

		private void SetBKMode(SetBackMode record)
		{
			// A background is written only in opaque mode with a non-empty back colour, and it
			// applies to the whole container.
			if (!record.Context.BackColor.IsEmpty && record.BackMode==BackModes.Opaque)
			{
				CreateAttribute("Background", ColorToXaml(record.Context.BackColor), this._container);
			}
		}

		public static PointF PointToViewPort(Point point, EmfMetaRecord record)
		{
			return PointToViewPort(new PointF(Convert.ToSingle(point.X), Convert.ToSingle(point.Y)), record);
		}

		public static PointF PointToViewPort(PointF point, EmfMetaRecord record)
		{
			// Window coordinates are shifted to the window origin, scaled, then shifted to the
			// viewport origin. With window origin 100, scale 0.5 and viewport origin 10, x = 300
			// maps to 110.
			float x = ((point.X-record.Context.WindowOrigin.X) * record.Context.ScaleXFactor) + record.Context.ViewPortOrigin.X;
			float y = ((point.Y-record.Context.WindowOrigin.Y) * record.Context.ScaleYFactor) + record.Context.ViewPortOrigin.Y;
			PointF p = new PointF(x, y);
			return p;
		}

		public static SizeF SizeToViewPort(Size size, EmfMetaRecord record)
		{
			return SizeToViewPort(new SizeF(size), record);
		}

		public static SizeF SizeToViewPort(SizeF size, EmfMetaRecord record)
		{
			// A size is only scaled: the origins move points, not lengths
			PointF point = new PointF(size.Width * record.Context.ScaleXFactor, size.Height * record.Context.ScaleYFactor);
			return new SizeF(point);
		}

		private string ColorToXaml(Color color)
		{
			// Named colours are written by name. Otherwise the known-colour name is used, and if
			// there is none, an HTML #RRGGBB string.
			if (color.IsNamedColor)
				return color.Name;

			if (color.IsKnownColor)
				return color.ToKnownColor().ToString();

			return ColorTranslator.ToHtml(color);
		}
		#endregion

		#region XmlHelpers

		private XmlAttribute CreateAttribute(string name, XmlNode node)
		{
			return this.CreateAttribute(name, string.Empty, node);
		}

		private XmlAttribute CreateAttribute(string name, string value, XmlNode node)
		{
			XmlAttribute attr = _document.CreateAttribute(name);
			node.Attributes.Append(attr);
			attr.InnerText = value;
			return attr;
		}

		private XmlElement CreateElement(string name, XmlNode parent)
		{
			// Every element is created in the XAML namespace, and attributes are left without a
			// namespace.
			XmlElement e = _document.CreateElement(name, XamlConstants.XamlNamespace);
			parent.AppendChild(e);
			return e;
		}
		#endregion

		#region Properties
		public bool SurroundWithTransform
		{
			get
			{
				return _surroundWithTransform;
			}
			set
			{
				_surroundWithTransform = value;
			}
		}

		public bool Scrollable
		{
			get
			{
				return _scrollable;
			}
			set
			{
				_scrollable = value;
			}
		}

	
		/// <summary>
		/// Number of skipped record
		/// </summary>
		public int Skipped
		{
			get
			{
				return _skipped;
			}
		}

		/// <summary>
		/// Scaling factor of resulting image
		/// </summary>
		public SizeF Scale
		{
			get
			{
				return _scale;
			}
			set
			{
				_scale = value;
			}
		}
		#endregion
		
		#region IDisposable Members

		/// <summary>
		/// Free unmanaged resource used by this istance
		/// </summary>
		protected virtual void Dispose(bool disposing) 
		{
			// Only a metafile this instance opened from a file name is disposed.
			if (_file != null && !externFile) 
			{
				_file.Dispose();
			}
			_file = null;
		}
		
		/// <summary>
		/// Dispose this instance and free all unmanaged used by this
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// Finalize this istance
		/// </summary>
		~EmfToXamlConverter()
		{
			Dispose(false);
		}
		/// <summary>
		/// Set only by the constructor that takes an EmfMetafile. It defaults to false for the
		/// file-name constructor.
		/// </summary>
		private bool externFile = false;
		#endregion
	}
}
