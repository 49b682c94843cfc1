using System;

using EMRSELECTPALETTE = Sylavel.EmfToXaml.Interop.GDI32.EMRSELECTPALETTE;

namespace Sylavel.EmfToXaml
{
	/// <summary>
	/// Provide information about EmfRecordType.SelectPalette
	/// </summary>
	public class SelectPalette : EmfMetaRecord
	{
		#region Fields
		private int _paletteIndex;
		#endregion

		#region Constructors
		internal SelectPalette(EMRSELECTPALETTE record) 
		{
			// An ihPal above Int32.MaxValue cannot be converted; it falls back to 0, which
			// ChangeContext then ignores.
			if (record.ihPal <= (uint)Int32.MaxValue)
				_paletteIndex = Convert.ToInt32(record.ihPal);
			else
				// Default Palette
				_paletteIndex = 0;
		}
		#endregion

		#region Properties
		public int PaletteIndex
		{
			get
			{
				return _paletteIndex;
			}
		}
		#endregion

		#region Methods
		internal override void ChangeContext()
		{
			// The index is read in the palette's entries, so it is bounded by them
			if (PaletteIndex>0 && PaletteIndex<=Context.Palettes.Count)
			{
				base.ChangeContext();
				
				NewContext();

				// The index is 1-based: PaletteIndex 1 selects Palettes[0]. An index of 0 leaves
				// the context untouched.
				Context._currentPalette = Context.Palettes[this.PaletteIndex-1];
				// The selected palette also becomes the current object.
				Context._currentObject = Context._currentPalette;
			}
		}
		#endregion
	}
}
