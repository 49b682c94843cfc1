/*
 * Holds a clip-region selection as a mode and raw region bytes. It has no ChangeContext override,
 * and the converter's switch passes ExtSelectClipRgn without emitting XAML.
 */
using System;

using EMREXTSELECTCLIPRGN = Sylavel.EmfToXaml.Interop.GDI32.EMREXTSELECTCLIPRGN;

namespace Sylavel.EmfToXaml
{
	/// <summary>
	/// Provide information about EmfRecordType.ExtSelectClipRgn record
	/// </summary>
	public class ExtSelectClipRegion : EmfMetaRecord
	{
		#region Fields
		private RegionSelectionMode _mode;
		private byte[] _regionData;
		#endregion

		#region Constructors
		internal ExtSelectClipRegion(EMREXTSELECTCLIPRGN record) 
		{
			// Enum.ToObject accepts any iMode, so an undefined value is kept as is rather than
			// rejected.
			_mode = (RegionSelectionMode)Enum.ToObject(typeof(RegionSelectionMode), record.iMode);
			_regionData = record.RgnData;
		}
		#endregion

		#region Properties
		public RegionSelectionMode Mode
		{
			get
			{
				return _mode;
			}
		}

		public byte[] RegionData
		{
			get
			{
				return _regionData;
			}
		}
		#endregion
	}
}
