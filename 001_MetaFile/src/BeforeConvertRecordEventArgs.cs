using System;

namespace Sylavel.EmfToXaml
{
	/// <summary>
	/// Provides data for the EmfConverter.BeforeConvertRecord event.
	/// </summary>
	public class BeforeConvertRecordEventArgs : EventArgs
	{
		#region Fields
		private EmfMetaRecord _metaRecord;
		/// <summary>
		/// Stays false unless a handler sets it.
		/// </summary>
		private bool _skip;
		#endregion
		#region Constructors

		/// <summary>
		/// Initializes a new instance of BeforeConvertRecordEventArgs.
		/// </summary>
		/// <param name="metaRecord">The metarecord to convert.</param>
		public BeforeConvertRecordEventArgs(EmfMetaRecord metaRecord)
		{
			// A record is required, so handlers can always read MetaRecord without checking for
			// null.
			if (metaRecord==null)
				throw new ArgumentNullException("metaRecord");
			_metaRecord = metaRecord;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the record.
		/// </summary>
		public EmfMetaRecord MetaRecord
		{
			get
			{
				return _metaRecord;
			}
		}

		/// <summary>
		/// Gets or sets value (default is false) that determines if the record must be skipped.
		/// </summary>
		public bool Skip
		{
			get
			{
				return _skip;
			}
			set
			{
				_skip = value;
			}
		}
		#endregion
	}
}
