/*
 * Wraps a background-color record. The constructor decodes a Win32 color, and ChangeContext stores
 * it as the context's back color, which the converter's SetBKMode paints as a Background when the
 * mode is opaque.
 */
using System;
using System.Drawing;

using EMRSETTEXTCOLOR	= Sylavel.EmfToXaml.Interop.GDI32.EMRSETTEXTCOLOR;

namespace Sylavel.EmfToXaml
{
	/// <summary>
	/// Provide information about EmfRecordType.SetBackColor
	/// </summary>
	public class SetBackColor : EmfMetaRecord
	{
		#region Fields
		private Color _color;
		#endregion

		#region Constructors
		internal SetBackColor(EMRSETTEXTCOLOR record) 
		{
			// A crColor above Int32.MaxValue leaves _color as Color.Empty. Otherwise FromWin32
			// reads 0x00BBGGRR, so 0x000000FF gives red.
			if (record.crColor <= (uint)Int32.MaxValue)
				_color = ColorTranslator.FromWin32(Convert.ToInt32(record.crColor));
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
		#endregion

		#region Methods
		internal override void ChangeContext()
		{
			base.ChangeContext();

			NewContext();

			Context._backColor = this.Color;
		}

		public override bool IsConvertible
		{
			get
			{
				// Viene sempre gestito a parte
				return true;
			}
		}
		#endregion
	}
}
