/*
 * Carries a new viewport origin. ChangeContext writes it into the context and recomputes the scale
 * factors that PointToViewPort uses.
 */
using System.Drawing;

using EMRSETVIEWPORTORGEX	= Sylavel.EmfToXaml.Interop.GDI32.EMRSETVIEWPORTORGEX;

namespace Sylavel.EmfToXaml
{
	/// <summary>
	/// Provide information about EmfRecordType.SetViewportOrgEx
	/// </summary>
	public class SetViewPortOrgEx : EmfMetaRecord
	{
		#region Fields
		private Point _viewPortOrigin;
		#endregion

		#region Constructors
		internal SetViewPortOrgEx(EMRSETVIEWPORTORGEX record)
		{
			_viewPortOrigin = new Point(record.ptlOrigin.x, record.ptlOrigin.y);
		}
		#endregion

		#region Properties
		public Point ViewPortOrigin
		{
			get
			{
				return _viewPortOrigin;
			}
		}
		#endregion

		#region Methods
		internal override void ChangeContext()
		{
			base.ChangeContext();

			NewContext();

			Context._viewPortOrigin = this.ViewPortOrigin;
			// Runs after the origin is stored. PointToViewPort then maps x as (x − window origin)
			// × ScaleXFactor + viewport origin, e.g. (15 − 10) × 2 + 100 = 110.
			Context.ComputeScaleFactors();
		}
		#endregion
	}
}
