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

		internal static LogicalPen CreateNullPen()
		{
			LogicalPen p = new LogicalPen();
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
