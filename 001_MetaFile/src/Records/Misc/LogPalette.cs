/*
 * Copies a Win32 logical palette into managed form: its version and one PaletteEntry per color.
 */
using System;

using LOGPALETTE = Sylavel.EmfToXaml.Interop.GDI32.LOGPALETTE;

namespace Sylavel.EmfToXaml
{
	/// <summary>
	/// Provide information about an EmfRecordType.CreatePalette structure
	/// </summary>
	public class LogPalette
	{
		#region Fields
		private short _version;
		private PaletteEntry[] _entries;
		#endregion

		#region Constructors
		internal LogPalette(LOGPALETTE palette) 
		{
			_version = palette.palVersion;
			// The array is sized from palNumEntries, so only that many entries are read. A count
			// of zero gives an empty array and so an empty palette list.
			_entries = new PaletteEntry[palette.palNumEntries];
			for (int count=0 ; count<_entries.Length; count++)
			{
				_entries[count] = new PaletteEntry(palette.palPalEntry[count]);
			}
		}
		#endregion

		#region Properties
		public short Version
		{
			get
			{
				return _version;
			}
		}

		public PaletteEntry[] Entries
		{
			get
			{
				return _entries;
			}
		}
		#endregion
	}
}
