/*
 * Decodes a Win32 logical brush into a style, a hatch style and a color. The converter's SetFill
 * writes that color as the Fill of drawn shapes.
 */
using System;
using System.Drawing;

using LOGBRUSH32 = Sylavel.EmfToXaml.Interop.GDI32.LOGBRUSH32;

namespace Sylavel.EmfToXaml
{
	/// <summary>
	/// Provide information about LOGBRUSH32 Win32 structure.
	/// </summary>
	public class LogBrush
	{
		#region Fields
		private BrushStyles _style;
		private Color _color;
		private HatchStyles _hatchStyle;
		#endregion

		#region Constructors
		/// <summary>
		/// Being private, this is reached only through CreateWhiteBrush, which sets color and style
		/// itself. The hatch style stays at its default.
		/// </summary>
		private LogBrush()
		{
		}
		
		internal LogBrush(LOGBRUSH32 brush)
		{
			_style = (BrushStyles)Enum.ToObject(typeof(BrushStyles), brush.lbStyle);
			_hatchStyle = (HatchStyles)Enum.ToObject(typeof(HatchStyles), brush.lbHatch);
			// For any other style, _color stays Color.Empty, since lbColor is read only for
			// hatched and solid brushes.
			if (_style==BrushStyles.Hatched || _style==BrushStyles.Solid)
				_color = ColorTranslator.FromWin32(brush.lbColor);
		}
		#endregion

		#region Methods
		internal static LogBrush CreateWhiteBrush()
		{
			LogBrush b = new LogBrush();
			b._color = Color.White;
			b._style = BrushStyles.Solid;
			return b;
		}
		#endregion

		#region Properties
		public BrushStyles Style
		{
			get
			{
				return _style;
			}
		}
			
		public Color Color
		{
			get
			{
				return _color;
			}
		}

		public HatchStyles HatchStyle
		{
			get
			{
				return _hatchStyle;
			}
		}
		#endregion
	}
}
