/*
 * Decodes one palette color. The three channels and the flags are kept as read, and an opaque
 * Color is built from the channels once, in the constructor.
 */
using System;
using System.Drawing;

using PALETTEENTRY = Sylavel.EmfToXaml.Interop.GDI32.PALETTEENTRY;

namespace Sylavel.EmfToXaml
{
	/// <summary>
	/// Provide information about a LogPalette structure
	/// </summary>
	public class PaletteEntry
	{
		#region Fields
		private byte _red;
		private byte _green;
		private byte _blue;
		private PaletteEntryFlags _flags;
		private Color _entryColor;
		#endregion

		#region Constructors
		internal PaletteEntry(PALETTEENTRY entry) 
		{
			_red = entry.peRed;
			_green = entry.peGreen;
			_blue = entry.peBlue;
			// Enum.ToObject keeps flag bits that PaletteEntryFlags does not name.
			_flags = (PaletteEntryFlags)Enum.ToObject(typeof(PaletteEntryFlags), entry.peFlags);
			// FromArgb with three arguments sets alpha to 255, so red 255, green 128, blue 0 gives
			// ARGB (255, 255, 128, 0). The flags play no part.
			_entryColor = Color.FromArgb(Red, Green, Blue);	
		}
		#endregion

		#region Properties
		public Color EntryColor
		{
			get
			{
				return _entryColor;
			}
		}

		public byte Red
		{
			get
			{
				return _red;
			}
		}
		public byte Green
		{
			get
			{
				return _green;
			}
		}
		public byte Blue
		{
			get
			{
				return _blue;
			}
		}
		public PaletteEntryFlags Flags
		{
			get
			{
				return _flags;
			}
		}
		#endregion
	}
}
