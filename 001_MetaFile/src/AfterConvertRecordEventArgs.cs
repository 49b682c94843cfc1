namespace Sylavel.EmfToXaml
{
	/// <summary>
	/// Provides data for the EmfConverter.AfterConvertRecordEventHandler event.
	/// </summary>
	public class AfterConvertRecordEventArgs : BeforeConvertRecordEventArgs
	{
		#region Fields
		private bool _convertible;
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of AfterConvertRecordEventArgs class with the specified metaRecord and if Xaml has been convered.
		/// </summary>
		/// <param name="metaRecord">The metarecord converted.</param>
		/// <param name="convertible">if true Xaml code has been created.</param>
		public AfterConvertRecordEventArgs(EmfMetaRecord metaRecord, bool convertible) : base(metaRecord)
		{
			// Convertible reports the outcome of a conversion. Unlike the inherited Skip, it is
			// fixed when the args are built and cannot be changed by a handler.
			_convertible = convertible;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets if Xaml code has been generated.
		/// </summary>
		public bool Convertible
		{
			get
			{
				return _convertible;
			}
		}
		#endregion
	}
}
