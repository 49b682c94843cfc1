/*
 * Wraps a text-color record, decoding its Win32 color in the constructor and storing it as the
 * context's text color in ChangeContext.
 */
using System;
using System.Drawing;

using EMRSETTEXTCOLOR	= Sylavel.EmfToXaml.Interop.GDI32.EMRSETTEXTCOLOR;

namespace Sylavel.EmfToXaml
{
	/// <summary>
	/// Provide information about EmfRecordType.SetTextColor
	/// </summary>
	public class SetTextColor : EmfMetaRecord
	{
		#region Fields
		private Color _color;
		#endregion

		#region Constructors
		internal SetTextColor(EMRSETTEXTCOLOR record) 
		{
			// As in SetBackColor, a crColor above Int32.MaxValue leaves the color empty rather
			// than overflowing Convert.ToInt32.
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

			Context._textColor = this.Color;
		}
		#endregion
	}
}
