/*
 * Wraps a palette-creation record. The constructor copies the logical palette, and ChangeContext
 * installs its entries as the context's palette list.
 */
using EMRCREATEPALETTE		= Sylavel.EmfToXaml.Interop.GDI32.EMRCREATEPALETTE;

namespace Sylavel.EmfToXaml
{
	/// <summary>
	/// Provide information about EmfRecordType.CreatePalette
	/// </summary>
	public class CreatePalette : EmfMetaRecord
	{
		#region Fields
		private uint _paletteIndex;
		private LogPalette _palette;
		#endregion

		#region Constructors
		internal CreatePalette(EMRCREATEPALETTE record) 
		{
			_paletteIndex = record.ihPal;
			_palette = new LogPalette(record.lgpl);
		}
		#endregion

		#region Properties
		public uint PaletteIndex
		{
			get
			{
				return _paletteIndex;
			}
		}

		public LogPalette Palette
		{
			get
			{
				return _palette;
			}
		}
		#endregion

		#region Methods
		internal override void ChangeContext()
		{
			base.ChangeContext();

			NewContext();

			// Replaces the whole list rather than appending to it, so SelectPalette's 1-based
			// index reads into these entries, with index 1 giving the first.
			Context._palettes = new PalettesCollection(_palette.Entries);
		}
		#endregion
	}
}
