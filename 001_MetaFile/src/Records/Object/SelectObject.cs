/*
 * Makes an object current in the context. A handle with the top bit set selects a stock pen or
 * brush, and any other handle selects the 1-based entry of the object table. ChangeContext applies
 * the stock case first. Stock handles set the index to 0, so the table lookup that follows is
 * skipped for them.
 */
using System;
using System.Drawing;

using EMRSELECTOBJECT = Sylavel.EmfToXaml.Interop.GDI32.EMRSELECTOBJECT;

namespace Sylavel.EmfToXaml
{
	/// <summary>
	/// Provide information about EmfRecordType.SelectObject record
	/// </summary>
	public class SelectObject : EmfMetaRecord
	{
		#region Fields
		private int _objectIndex;
		private StockObjectType type = StockObjectType.None;
		#endregion

		#region Constructors
		internal SelectObject(EMRSELECTOBJECT record) 
		{
			// For example, 0x80000005 gives stockType 5 and index 0, while 0x00000003 gives index
			// 3.
			if ((record.ihObject & 0x80000000) == 0x80000000) 
			{
				// Stock Object
				uint stockType = record.ihObject & 0x7FFFFFFF;
				Interop.GDI32.GetStockObject(stockType);
				type = (StockObjectType)Enum.ToObject(typeof(StockObjectType), stockType);
				_objectIndex = 0;
			} 
			else 
			{
				// Object Index
				_objectIndex = Convert.ToInt32(record.ihObject);
			}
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
			base.ChangeContext();

			NewContext();

			// Gestione oggetti di default
			if (type!=StockObjectType.None)
			{
				// Stock types without a case here leave the context as it was.
				switch (type)
				{
					case StockObjectType.WhitePen:
						// Default White Pen
						break;
					case StockObjectType.NullPen:
						// Default Null Pen
						Context._currentPen = LogicalPen.CreateNullPen();
						break;
					// _currentObject is cleared only when it was the brush, so a selected pen or
					// palette stays current.
					case StockObjectType.NullBrush:
						// Default Null Brush
						if (Context._currentObject==Context._currentBrush)
							Context._currentObject = null;
						Context._currentBrush = null;
						break;
					case StockObjectType.BlackPen:
						Context._currentPen = LogicalPen.CreateBlackPen();
						// Default Black Pen
						break;
					case StockObjectType.WhiteBrush:
						// Default White Brush
						Context._currentBrush = LogBrush.CreateWhiteBrush();
						break;
						
				}
			}

			if (ObjectIndex>0 && ObjectIndex<=Context.Objects.Count)
			{
				object obj = Context.Objects[this.ObjectIndex-1];
				Context._currentObject = obj;
				// Inside this branch the object always becomes _currentObject, and the type tests
				// then update the one slot that matches.
				if (obj is LogBrush)
					Context._currentBrush = (LogBrush)obj;

				if (obj is LogicalPen)
					Context._currentPen = (LogicalPen)obj;

				if (obj is PaletteEntry)
					Context._currentPalette = (PaletteEntry)obj;
			}
		}
		#endregion
	}
}
