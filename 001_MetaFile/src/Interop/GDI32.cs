/*
 * Declares the Win32 GDI structures and gdi32.dll entry points used to load, enumerate and replay
 * metafiles. The top-level structs are fixed layouts for points, sizes and rectangles. The GDI32
 * class holds the P/Invoke signatures, the per-record enumeration callback type, and the EMF
 * record structures that a raw record pointer can be read into with Marshal.PtrToStructure.
 * Records with variable-length data come in two forms: a _TEMP struct for the fixed-size prefix,
 * and a struct with the same name minus the suffix that adds the trailing arrays as managed
 * fields.
 */
using System;
using System.Runtime.InteropServices;

namespace Sylavel.EmfToXaml.Interop
{
	/// <summary>
	/// Four signed 32-bit edges in left, top, right, bottom order; EmfMetafile copies a Rectangle's
	/// edges into it field by field before passing it by reference to EnumEnhMetaFile.
	/// </summary>
	[StructLayout(LayoutKind.Sequential), Serializable]
	public struct RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}

	/// <summary>
	/// Same layout as RECT, used where record and header structures store bounds.
	/// </summary>
	[StructLayout(LayoutKind.Sequential), Serializable]
	public struct RECTL
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}

	/// <summary>
	/// 16-bit coordinate pair, the point format of the compact *16 drawing records.
	/// </summary>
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

	/// <summary>
	/// Funzioni e strutture di gdi32.dll usate per leggere e riprodurre i metafile
	/// </summary>
	public class GDI32
	{
		/// <summary>
		/// Values for SetGraphicsMode; world transforms in the device context take effect only in
		/// GM_ADVANCED.
		/// </summary>
		public const int GM_COMPATIBLE = 1;
		public const int GM_ADVANCED = 2;

		/// <summary>
		/// Called once per record during EnumEnhMetaFile; lpHTable and nObj are the handle table
		/// and its size that PlayEnhMetaFileRecord needs, and a zero return stops the enumeration,
		/// which is how MetafileRecordViewer stops after its last index.
		/// </summary>
		public delegate int ENHMFENUMPROC(IntPtr hDC, IntPtr lpHTable, IntPtr lpEMFR, int nObj, IntPtr lpData);

		/// <summary>
		/// Opens an enhanced metafile from disk and returns its handle, or zero on failure; the
		/// handle must be released with DeleteEnhMetaFile.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern IntPtr GetEnhMetaFile(string lpszMetaFile);

		/// <summary>
		/// Opens a 16-bit Windows metafile; the resulting handle is released with DeleteMetaFile,
		/// not DeleteEnhMetaFile.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern IntPtr GetMetaFile(string lpszMetaFile);

		/// <summary>
		/// Copies at most cbBuffer bytes of the header into lpemh; the caller allocates and frees
		/// that unmanaged buffer.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern uint GetEnhMetaFileHeader(IntPtr hemf, uint cbBuffer, IntPtr lpemh);

		/// <summary>
		/// Walks every record in order, calling lpEnhMetaFunc for each; lpData is handed through to
		/// the callback untouched, and a zero return means the walk failed or was stopped by the
		/// callback.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern int EnumEnhMetaFile(IntPtr hdc, IntPtr hemf, ENHMFENUMPROC lpEnhMetaFunc, ref byte[] lpData, ref RECT lpRect);

		/// <summary>
		/// Plays a single record pointer into hdc, resolving object indices through the handle
		/// table given to the callback.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern bool PlayEnhMetaFileRecord(IntPtr hdc, IntPtr lpHandletable, IntPtr lpEnhMetaRecord, int nHandles);

		/// <summary>
		/// Builds an in-memory WMF from raw bytes; passing ref to the first array element sends its
		/// address, so the array must have at least one element.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern IntPtr SetMetaFileBitsEx(int nSize, ref byte lpData);

		/// <summary>
		/// SizeParamIndex = 1 tells the marshaller that nSize is the element count of lpvData;
		/// EmfMetafile calls it once with 0 to learn the size and again with a buffer of that size.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern int GetMetaFileBitsEx(IntPtr hmf, int nSize, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] ref byte[] lpvData);

		/// <summary>
		/// Converts 16-bit metafile bits into an enhanced metafile; a zero hdcRef makes GDI use the
		/// resolution of the current output device.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern IntPtr SetWinMetaFileBits(int nSize, ref byte lpMeta16Data, IntPtr hdcRef, ref METAFILEPICT lpMFP);

		[DllImport("gdi32.dll")]
		public static extern bool DeleteEnhMetaFile(IntPtr hemf);

		[DllImport("gdi32.dll")]
		public static extern bool DeleteMetaFile(IntPtr hmf);

		[DllImport("gdi32.dll")]
		public static extern IntPtr GetStockObject(uint fnObject);

		[DllImport("gdi32.dll")]
		public static extern int SetGraphicsMode(IntPtr hdc, int iMode);

		/// <summary>
		/// Common prefix of every record: iType is the record type code (the values listed in
		/// EmfMetaRecordTypes) and nSize the whole record length in bytes, including any trailing
		/// data.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct EMR
		{
			public uint iType;
			public uint nSize;
		}

		/// <summary>
		/// Field order and widths must match the native header exactly, since EmfMetafile sizes its
		/// buffer with Marshal.SizeOf of this struct and reads it back with PtrToStructure.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct ENHMETAHEADER
		{
			public uint iType;
			public uint nSize;
			public RECTL rclBounds;
			public RECTL rclFrame;
			public uint dSignature;
			public uint nVersion;
			public uint nBytes;
			public uint nRecords;
			public ushort nHandles;
			public ushort sReserved;
			public uint nDescription;
			public uint offDescription;
			public uint nPalEntries;
			public SIZEL szlDevice;
			public SIZEL szlMillimeters;
			public uint cbPixelFormat;
			public uint offPixelFormat;
			public uint bOpenGL;
			public SIZEL szlMicrometers;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct METAFILEPICT
		{
			public int mm;
			public int xExt;
			public int yExt;
			public IntPtr hMF;
		}

		/// <summary>
		/// SizeConst = 1 makes the marshaller copy only the first byte of the trailing data; the
		/// remaining cbData bytes have to be read from the record pointer at their offset.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct EMRGDICOMMENT
		{
			public EMR emr;
			public uint cbData;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
			public byte[] Data;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct EMRSELECTCLIPPATH
		{
			public EMR emr;
			public uint iMode;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct EMRSETVIEWPORTEXTEX
		{
			public EMR emr;
			public SIZEL szlExtent;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct EMRSETVIEWPORTORGEX
		{
			public EMR emr;
			public POINTL ptlOrigin;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct EMRSETTEXTCOLOR
		{
			public EMR emr;
			public uint crColor;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct EMRSELECTOBJECT
		{
			public EMR emr;
			public uint ihObject;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct EMRSELECTPALETTE
		{
			public EMR emr;
			public uint ihPal;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct LOGPEN
		{
			public uint lopnStyle;
			public POINT lopnWidth;
			public uint lopnColor;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct EMRCREATEPEN
		{
			public EMR emr;
			public uint ihPen;
			public LOGPEN lopn;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct LOGBRUSH32
		{
			public uint lbStyle;
			public int lbColor;
			public uint lbHatch;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct EMRCREATEBRUSHINDIRECT
		{
			public EMR emr;
			public uint ihBrush;
			public LOGBRUSH32 lb;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct PALETTEENTRY
		{
			public byte peRed;
			public byte peGreen;
			public byte peBlue;
			public byte peFlags;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct LOGPALETTE
		{
			public short palVersion;
			public ushort palNumEntries;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
			public PALETTEENTRY[] palPalEntry;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct EMRCREATEPALETTE
		{
			public EMR emr;
			public uint ihPal;
			public LOGPALETTE lgpl;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct EMRCREATEPALETTE_TEMP
		{
			public EMR emr;
			public uint ihPal;
			public LOGPALETTE lgpl;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct EMRELLIPSE
		{
			public EMR emr;
			public RECTL rclBox;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct EMREXTSELECTCLIPRGN
		{
			public EMR emr;
			public uint cbRgnData;
			public uint iMode;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
			public byte[] RgnData;
		}

		/// <summary>
		/// Fixed prefix of a polyline record; the cptl points that follow in memory are not part of
		/// this layout, so its marshalled size is the offset where they begin.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct EMRPOLYLINE_TEMP
		{
			public EMR emr;
			public RECTL rclBounds;
			public uint cptl;
		}

		/// <summary>
		/// Full form with the point array as a managed field; with no marshalling size for aptl it
		/// is filled field by field rather than read with PtrToStructure.
		/// </summary>
		public struct EMRPOLYLINE
		{
			public EMR emr;
			public RECTL rclBounds;
			public uint cptl;
			public POINTL[] aptl;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct EMRPOLYLINE16_TEMP
		{
			public EMR emr;
			public RECTL rclBounds;
			public uint cpts;
		}

		public struct EMRPOLYLINE16
		{
			public EMR emr;
			public RECTL rclBounds;
			public uint cpts;
			public POINTS[] apts;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct EMRPOLYPOLYLINE16_TEMP
		{
			public EMR emr;
			public RECTL rclBounds;
			public uint nPolys;
			public uint cpts;
		}

		/// <summary>
		/// The nPolys per-polyline point counts come first, then cpts 16-bit points in total,
		/// shared out among the polylines by those counts.
		/// </summary>
		public struct EMRPOLYPOLYLINE16
		{
			public EMR emr;
			public RECTL rclBounds;
			public uint nPolys;
			public uint cpts;
			public uint[] aPolyCounts;
			public POINTS[] apts;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct EMRPOLYDRAW_TEMP
		{
			public EMR emr;
			public RECTL rclBounds;
			public uint cptl;
		}

		/// <summary>
		/// abTypes holds one type byte for each of the cptl points.
		/// </summary>
		public struct EMRPOLYDRAW
		{
			public EMR emr;
			public RECTL rclBounds;
			public uint cptl;
			public POINTL[] aptl;
			public byte[] abTypes;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct EMRPOLYDRAW16_TEMP
		{
			public EMR emr;
			public RECTL rclBounds;
			public uint cpts;
		}

		public struct EMRPOLYDRAW16
		{
			public EMR emr;
			public RECTL rclBounds;
			public uint cpts;
			public POINTS[] apts;
			public byte[] abTypes;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct EMRINVERTRGN
		{
			public EMR emr;
			public RECTL rclBounds;
			public uint cbRgnData;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
			public byte[] RgnData;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct EMRFILLRGN
		{
			public EMR emr;
			public RECTL rclBounds;
			public uint cbRgnData;
			public uint ihBrush;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
			public byte[] RgnData;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct EMRFRAMERGN
		{
			public EMR emr;
			public RECTL rclBounds;
			public uint cbRgnData;
			public uint ihBrush;
			public SIZEL szlStroke;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
			public byte[] RgnData;
		}

		/// <summary>
		/// The fixed 588-byte lcs block is kept as raw bytes rather than a typed structure.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct EMRCREATECOLORSPACEW
		{
			public EMR emr;
			public uint ihCS;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 588)]
			public byte[] lcs;		// LOGCOLORSPACEW
			public uint dwFlags;
			public uint cbData;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
			public byte[] Data;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct EMRCOLORMATCHTOTARGET
		{
			public EMR emr;
			public uint dwAction;
			public uint dwFlags;
			public uint cbName;
			public uint cbData;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
			public byte[] Data;
		}

		/// <summary>
		/// Only the header fields: nVer vertices and nTri triangles or rectangles follow in the
		/// record, their meaning chosen by ulMode.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct EMRGRADIENTFILL
		{
			public EMR emr;
			public RECTL rclBounds;
			public uint nVer;
			public uint nTri;
			public uint ulMode;
		}
	}
}
