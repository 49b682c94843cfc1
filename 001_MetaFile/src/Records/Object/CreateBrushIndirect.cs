/*
 * Wraps a brush-creation record. The constructor decodes the logical brush, and ChangeContext adds
 * it to the context's object table, where SelectObject and DeleteObject later find it.
 */
using System.Drawing;

using EMRCREATEBRUSHINDIRECT = Sylavel.EmfToXaml.Interop.GDI32.EMRCREATEBRUSHINDIRECT;
using LOGBRUSH32 = Sylavel.EmfToXaml.Interop.GDI32.LOGBRUSH32;

namespace Sylavel.EmfToXaml
{
	/// <summary>
	/// Provide information about EmfRecordType.CreateBrushIndirect
	/// </summary>
	public class CreateBrushIndirect : EmfMetaRecord
	{
		#region Fields
		private uint _brushIndex;
		private LogBrush _brush;
		#endregion

		#region Constructors
		internal CreateBrushIndirect(EMRCREATEBRUSHINDIRECT record) 
		{
			_brushIndex = record.ihBrush;
			_brush = new LogBrush(record.lb);
		}
		#endregion

		#region Properties
		public uint BrushIndex
		{
			get
			{
				return _brushIndex;
			}
		}
		
		public LogBrush Brush
		{
			get
			{
				return _brush;
			}
		}
		#endregion

		#region Methods
		internal override void ChangeContext()
		{
			base.ChangeContext();

			NewContext();

			// Both of those look up Objects[index − 1], so a record index of 1 reaches the object
			// at position 0.
			Context.Objects.AddObject(Brush);

		}
		#endregion
	}
}
