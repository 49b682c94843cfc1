namespace Sylavel.EmfToXaml
{
	/// <summary>
	/// Summary description for UnknowMetaRecord.
	/// </summary>
	public class UnknowMetaRecord: EmfMetaRecord
	{
    }
}
