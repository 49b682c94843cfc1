using System;
using System.Runtime.InteropServices;

namespace Sylavel.EmfToXaml.Interop
{
	[StructLayout(LayoutKind.Sequential), Serializable]
	public struct RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}

	[StructLayout(LayoutKind.Sequential), Serializable]
	public struct RECTL
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}

	[StructLayout(LayoutKind.Sequential), Serializable]
	public struct POINTS
	{
		public short x;
		public short y;
	}


	[StructLayout(LayoutKind.Sequential), Serializable]
	public struct POINT
	{
		public int x;
		public int y;	//	LONG
	}

	[StructLayout(LayoutKind.Sequential), Serializable]
	public struct POINTL
	{
		public int x;
		public int y;
	}

	public struct SIZE
	{
		public short cx;
		public short cy;
	}

	public struct SIZEL
	{
		public int cx;
		public int cy;
	}

}
