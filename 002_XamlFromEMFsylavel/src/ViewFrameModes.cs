/*
 * Defines bit flags that can be combined with bitwise OR.
 */
using System;
using System.Windows.Forms;

namespace Sylavel.EmfToXaml.WinEmfToXaml
{
	[Flags()]
	public enum ViewFrameModes
	{
		/// <summary>
		/// Zero means no flag is set; Drawing | Generic gives 5.
		/// </summary>
		None = 0,
		Drawing = 1,
		Object = 2,
		Generic = 4
	}
}
