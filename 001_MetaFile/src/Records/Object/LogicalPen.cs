/*
 * Decodes a Win32 logical pen into a color, a width, a style and a null flag. The converter's
 * SetStroke emits a stroke only for a pen that is not null, and uses Width.X as the thickness.
 */
using System.Drawing;

using LOGPEN = Sylavel.EmfToXaml.Interop.GDI32.LOGPEN;

namespace Sylavel.EmfToXaml
{
	/// <summary>
	/// Provide information about LOGPEN structure.
	/// </summary>
	public class LogicalPen
	{
		#region Fields
		private Color _color;
		private Point _width;
		private PenStyle _style;
		private bool _isNull = false;
		#endregion

		#region Constructors
		private LogicalPen()
		{
		}

		internal LogicalPen(LOGPEN pen)
		{
			// Only the low four bits hold the style, so 0x00010005 yields style 5.
			_style = (PenStyle)(pen.lopnStyle & 0xF);
			_width = new Point(pen.lopnWidth.x, pen.lopnWidth.y);
			_color = ColorTranslator.FromWin32((int)pen.lopnColor);
			_isNull = _style == PenStyle.Null;
		}

		internal static LogicalPen CreateBlackPen()
		{
			LogicalPen p = new LogicalPen();
			p._color = Color.Black;
			// A Width.X of 1 makes the converter write StrokeThickness "1".
			p._width = new Point(1, 0);
			p._style = PenStyle.Solid;
			return p;
		}

		internal static LogicalPen CreateNullPen()
		{
			LogicalPen p = new LogicalPen();
			// Color, width and style stay at their defaults. IsNull alone keeps SetStroke from
			// using them.
			p._isNull = true;
			return p;
		}
		#endregion

		#region Properties
		public Color Color
		{
			get
			{
				return _color;
			}
		}

		public Point Width
		{
			get
			{
				return _width;
			}
		}

		public bool IsNull
		{
			get
			{
				return _isNull;
			}
		}

		public PenStyle Style
		{
			get
			{
				return _style;
			}
		}
		#endregion
	}
}
