using System.Windows.Forms;

namespace Sylavel.EmfToXaml.WinEmfToXaml.Controls
{
	/// <summary>
	/// Base dei controlli della MainForm
	/// </summary>
	public class ControlBase : UserControl
	{
		/// <summary>
		/// La MainForm che contiene il controllo
		/// </summary>
		public MainForm MainForm
		{
			// Null until the control sits on a MainForm, so callers test for null.
			get { return FindForm() as MainForm; }
		}
	}
}
