/*
 * Holds an ellipse's bounding box and reports itself convertible. The converter maps the box
 * corners to viewport space and emits a Canvas-positioned Ellipse.
 */
using EMRELLIPSE = Sylavel.EmfToXaml.Interop.GDI32.EMRELLIPSE;

namespace Sylavel.EmfToXaml
{
	/// <summary>
	/// Provide information about EmfRecordType.Ellipse record
	/// </summary>
	public class Ellipse : EmfMetaRecord
	{
		#region Fields
		private System.Drawing.Rectangle _bound;
		#endregion

		#region Constructors
		internal Ellipse(EMRELLIPSE record) 
		{
			// FromLTRB gives width right − left, e.g. left 10, right 50 → width 40. A reversed box
			// gives a negative size, which the converter's Math.Abs and Math.Min absorb.
			_bound = System.Drawing.Rectangle.FromLTRB(record.rclBox.left, record.rclBox.top, record.rclBox.right, record.rclBox.bottom);
		}
		#endregion

		#region Properties
		public System.Drawing.Rectangle Bound
		{
			get
			{
				return _bound;
			}
		}
		#endregion

		#region Methods
		public override bool IsConvertible
		{
			get
			{
				return true;
			}
		}
		#endregion
	}
}
