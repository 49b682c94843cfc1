namespace Sylavel.EmfToXaml
{
	/// <summary>
	/// Defines Xaml known constants.
	/// </summary>
	public class XamlConstants
	{
		/// <summary>
		/// Xaml namespace.
		/// </summary>
		public const string XamlNamespace = "http://schemas.microsoft.com/2003/xaml";

		/// <summary>
		/// Xaml definition.
		/// </summary>
		public const string XamlDefinition = "Definition";

	}
}
