/*
 * Wraps a pen-creation record, decoding the logical pen in the constructor and adding it to the
 * context's object table in ChangeContext.
 */
using System.Drawing;

using EMRCREATEPEN = Sylavel.EmfToXaml.Interop.GDI32.EMRCREATEPEN;

namespace Sylavel.EmfToXaml
{
	/// <summary>
	/// Provide information about EmfRecordType.CreatePen
	/// </summary>
	public class CreatePen : EmfMetaRecord
	{
		#region Fields
		private LogicalPen _pen;
		#endregion

		#region Constructors
		internal CreatePen(EMRCREATEPEN record) 
		{
			_pen = new LogicalPen(record.lopn);
		}
		#endregion

		#region Properties
		public LogicalPen Pen
		{
			get
			{
				return _pen;
			}
		}
		#endregion

		#region Methods
		internal override void ChangeContext()
		{
			base.ChangeContext();

			NewContext();

			// Added as a LogicalPen, the type SelectObject tests for before making it the current
			// pen.
			Context.Objects.AddObject(Pen);
		}
		#endregion
	}
}
