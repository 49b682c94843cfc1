/*
 * Carries a new window origin, the point that PointToViewPort subtracts before scaling, and stores
 * it in the context in ChangeContext.
 */
using System.Drawing;

using EMRSETWINDOWORGEX = Sylavel.EmfToXaml.Interop.GDI32.EMRSETVIEWPORTORGEX;

namespace Sylavel.EmfToXaml
{
	/// <summary>
	/// Provide information about EmfRecordType.SetWindowOrgEx
	/// </summary>
	public class SetWindowOrgEx : EmfMetaRecord
	{
		#region Fields
		private Point _windowOrigin;
		#endregion

		#region Constructors
		internal SetWindowOrgEx(EMRSETWINDOWORGEX record)
		{
			_windowOrigin = new Point(record.ptlOrigin.x, record.ptlOrigin.y);
		}
		#endregion

		#region Properties
		public Point WindowOrigin
		{
			get
			{
				return _windowOrigin;
			}
		}
		#endregion

		#region Methods
		internal override void ChangeContext()
		{
			base.ChangeContext();

			NewContext();

			Context._windowOrigin = this.WindowOrigin;
			// Recomputed after the new origin is in place. With window origin 10, factor 2 and
			// viewport origin 0, a point at x 10 maps to 0.
			Context.ComputeScaleFactors();
		}
		#endregion
	}
}
