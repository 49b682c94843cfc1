/*
 * Removes an object from the context's table and clears any current pen, brush, palette or object
 * slot that refers to it.
 */
using System;

using EMRSELECTOBJECT = Sylavel.EmfToXaml.Interop.GDI32.EMRSELECTOBJECT;

namespace Sylavel.EmfToXaml
{
	/// <summary>
	/// Provide information about EmfRecordType.DeleteObject record
	/// </summary>
	public class DeleteObject : EmfMetaRecord
	{
		#region Fields
		private int _objectIndex;
		#endregion

		#region Constructors
		internal DeleteObject(EMRSELECTOBJECT record) 
		{
			// Handles above Int32.MaxValue, such as those with the top bit set, become 0, which
			// ChangeContext ignores.
			if (record.ihObject <= Int32.MaxValue)
				_objectIndex = Convert.ToInt32(record.ihObject);
			else
				_objectIndex = 0;
		}
		#endregion

		#region Properties
		public int ObjectIndex
		{
			get
			{
				return _objectIndex;
			}
		}
		#endregion

		#region Methods
		internal override void ChangeContext()
		{
			// An out-of-range index changes nothing, not even the base context step. Index 2 in a
			// table of three removes Objects[1].
			if (ObjectIndex>0 && ObjectIndex<=Context.Objects.Count)
			{
				base.ChangeContext();
				
				NewContext();

				object obj = Context.Objects[this.ObjectIndex-1];
				// Comparisons are by reference, so only slots holding this exact object are
				// cleared.
				if (Context._currentObject==obj)
					Context._currentObject = null;
				if (Context._currentPen==obj)
					Context._currentPen = null;
				if (Context._currentBrush==obj)
					Context._currentBrush= null;
				if (Context._currentPalette==obj)
					Context._currentPalette= null;
				
				Context.Objects.RemoveObject(obj);
			}
		}
		#endregion
	}
}
