/*
 * Defines three display choices, Stretch, BestFit and Normal, as a plain enum.
 */
using System.Windows.Forms;

namespace Sylavel.EmfToXaml.WinEmfToXaml.Controls
{
	public enum ViewMode
	{
		Stretch,
		BestFit,
		Normal
	}
}
