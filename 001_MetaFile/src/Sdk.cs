using System;


namespace Sylavel.EmfToXaml
{
	/// <summary>
	/// EventHandler that fire after convert a record
	/// </summary>
	public delegate void AfterConvertRecordEventHandler(object sender, AfterConvertRecordEventArgs e);

	/// <summary>
	/// Definisce il modo dello sfondo
	/// </summary>
	public enum BackModes
	{
		/// <summary>
		/// These numbers are the GDI background-mode values, cast straight from records, so they
		/// must not change.
		/// </summary>
		Transparent = 1,
		Opaque = 2
	}

	/// <summary>
	/// Definisce i tipi dei record EMF (EMR_*)
	/// </summary>
	public enum EmfMetaRecordTypes
	{
		/// <summary>
		/// Each value is the EMR_* record type number read from the file; renumbering would
		/// misclassify records.
		/// </summary>
		Header = 1,
		PolyBezier = 2,
		Polygon = 3,
		Polyline = 4,
		PolyBezierTo = 5,
		PolylineTo = 6,
		PolyPolyline = 7,
		PolyPolygon = 8,
		SetWindowExtEx = 9,
		SetWindowOrgEx = 10,
		SetViewPortExtEx = 11,
		SetViewPortOrgEx = 12,
		SetBrushOrgEx = 13,
		Eof = 14,
		SetPixelv = 15,
		SetMapPerFlags = 16,
		SetMapMode = 17,
		SetBkMode = 18,
		SetPolyFillMode = 19,
		SetROP2 = 20,
		SetStretchBltMode = 21,
		SetTextAlign = 22,
		SetColorAdjustment = 23,
		SetTextColor = 24,
		SetBkColor = 25,
		OffsetClipRgn = 26,
		MoveToEx = 27,
		SetMetaRgn = 28,
		ExcludeClipRect = 29,
		IntersectClipRect = 30,
		ScaleViewPortExtEx = 31,
		ScaleWindowExtEx = 32,
		SaveDC = 33,
		RestoreDC = 34,
		SetWorldTransform = 35,
		ModifyWorldTransform = 36,
		SelectObject = 37,
		CreatePen = 38,
		CreateBrushIndirect = 39,
		DeleteObject = 40,
		AngleArc = 41,
		Ellipse = 42,
		Rectangle = 43,
		RoundRect = 44,
		Arc = 45,
		Chord = 46,
		Pie = 47,
		SelectPalette = 48,
		CreatePalette = 49,
		SetPaletteEntries = 50,
		ResizePalette = 51,
		RealizePalette = 52,
		ExtFloodFill = 53,
		LineTo = 54,
		ArcTo = 55,
		PolyDraw = 56,
		SetArcDirection = 57,
		SetMiterLimit = 58,
		BeginPath = 59,
		EndPath = 60,
		CloseFigure = 61,
		FillPath = 62,
		StrokeAndFillPath = 63,
		StrokePath = 64,
		FlattenPath = 65,
		WidenPath = 66,
		SelectClipPath = 67,
		AbortPath = 68,
		/// <summary>
		/// The reserved entries keep the numbering contiguous with the record types.
		/// </summary>
		Reserved69 = 69,
		GDIComment = 70,
		FillRgn = 71,
		FrameRgn = 72,
		InvertRgn = 73,
		PaintRgn = 74,
		ExtSelectClipRgn = 75,
		BitBlt = 76,
		StretchBlt = 77,
		MaskBlt = 78,
		PlgBlt = 79,
		SetDIBitsToDevice = 80,
		StretchDIBits = 81,
		ExtCreateFontIndirectW = 82,
		ExtTextOutA = 83,
		ExtTextOutW = 84,
		PolyBezier16 = 85,
		Polygon16 = 86,
		Polyline16 = 87,
		PolyBezierTo16 = 88,
		PolylineTo16 = 89,
		PolyPolyline16 = 90,
		PolyPolygon16 = 91,
		PolyDraw16 = 92,
		CreateMonoBrush = 93,
		CreateDIBPatternBrushPt = 94,
		ExtCreatePen = 95,
		PolyTextOutA = 96,
		PolyTextOutW = 97,
		SetICMMode = 98,
		CreateColorSpace = 99,
		SetColorSpace = 100,
		DeleteColorSpace = 101,
		GLSRecord = 102,
		GLSBoundedRecord = 103,
		PixelFormat = 104,
		DrawEscape = 105,
		ExtEscape = 106,
		StartDoc = 107,
		SmallTextOut = 108,
		ForceUFIMapping = 109,
		NamedEscape = 110,
		ColorCorrectPalette = 111,
		SetICMProfileA = 112,
		SetICMProfileW = 113,
		AlphaBlend = 114,
		SetLayout = 115,
		TransparentBlt = 116,
		Reserved117 = 117,
		GradientFill = 118,
		SetLinkedUFIs = 119,
		SetTextJustification = 120,
		ColorMatchToTargetW = 121,
		CreateColorSpaceW = 122
	}

	/// <summary>
	/// EventHandler that fire before convert a record
	/// </summary>
	public delegate void BeforeConvertRecordEventHandler(object sender, BeforeConvertRecordEventArgs e);

	/// <summary>
	/// Definisce gli stili dei pennelli
	/// </summary>
	public enum BrushStyles
	{
		/// <summary>
		/// Hollow and Null share the value 1, so ToString on a value of 1 may yield either name.
		/// </summary>
		Solid = 0,
		Hollow = 1,
		Null = 1,
		Hatched = 2,
		Pattern = 3,
		Indexed = 4,
		DibPattern = 5,
		DibPatternPt = 6,
		Pattern8X8 = 7,
		DibPattern8X8 = 8,
		MonoPattern = 9
	}

	/// <summary>
	/// Definisce le modalità di disegno (R2_*)
	/// </summary>
	public enum DrawModes
	{
		/// <summary>
		/// These are R2_* codes, cast directly from the mode field of SetROP2 records.
		/// </summary>
		Black = 1,
		NotMergePen = 2,
		MaskNotPen = 3,
		NotCopyPen = 4,
		MaskPenNot = 5,
		Not = 6,
		XorPen = 7,
		NotMaskPen = 8,
		MaskPen = 9,
		NotXorPen = 10,
		Nop = 11,
		MergeNotPen = 12,
		CopyPen = 13,
		MergePenNot = 14,
		MergePen = 15,
		White = 16
	}

	/// <summary>
	/// Definisce gli hatch style di un oggetto brush
	/// </summary>
	public enum HatchStyles
	{
		Horizontal = 0, 	
		Vertical = 1,	
		FDiagonal = 2,	
		BDiagonal = 3,	
		Cross = 4, 	
		DiagCross = 5
	}

	/// <summary>
	/// Definisce il mode di mappatura delle unità
	/// </summary>
	public enum MapModes
	{
		/// <summary>
		/// These are cast directly from SetMapMode records, so the values start at 1 and must stay
		/// in step with GDI.
		/// </summary>
		Text = 1,	
		LoMetric = 2,	
		HiMetric = 3,	
		LoEnglish = 4,	
		HiEenglish = 5,	
		Twips = 6,	
		Isotropic = 7,	
		Anisotropic = 8	
	}

	/// <summary>
	/// Each value is a single bit, so entries can combine them with |.
	/// </summary>
	public enum PaletteEntryFlags
	{
		Reserved = 1,
		Explicit = 2,
		NoCollapse = 4
	}

	/// <summary>
	/// Definisce gli stili delle penne (PS_*)
	/// </summary>
	public enum PenStyle
	{
		/// <summary>
		/// All values fit in the 4 bits LogicalPen keeps; Null (5) is what sets LogicalPen.IsNull.
		/// </summary>
		Solid = 0,
		Dash = 1,
		Dot = 2,
		DashDot = 3,
		DashDotDot = 4,
		Null = 5,
		InsideFrame = 6,
		UserStyle = 7,
		Alternate = 8
	}

	/// <summary>
	/// EventHandler that fire before convert a metarecord event
	/// </summary>
	public delegate bool PlayRecordEventHandler(int metaRecordIndex);
	
	/// <summary>
	/// Definisce le metodi del riempimento di un poligono
	/// </summary>
	public enum PolyFillMode
	{
		/// <summary>
		/// These match GDI's ALTERNATE and WINDING values.
		/// </summary>
		Alternate = 1,	
		Winding = 2,	
	}

	/// <summary>
	/// Definisce il metodo di selezione della regione
	/// </summary>
	public enum RegionSelectionMode
	{
		/// <summary>
		/// These match the RGN_* combine codes.
		/// </summary>
		And = 1,
		Or = 2,
		Xor = 3,
		Diff = 4,
		Copy = 5
	}

	/// <summary>
	/// Definisce gli oggetti di default (stock objects)
	/// </summary>
	public enum StockObjectType
	{
		/// <summary>
		/// None (-1) has no GDI counterpart, and 9 has no member here.
		/// </summary>
		None = -1,
		WhiteBrush = 0,
		LtGrayBrush = 1,
		GrayBrush = 2,
		DkGrayBrush = 3,
		BlackBrush = 4,
		NullBrush = 5,
		WhitePen = 6,
		BlackPen = 7,
		NullPen = 8,
		OemFixedFont = 10,
		AnsiFixedFont = 11,
		AnsiVarFont = 12,
		SystemFont = 13,
		DeviceDefaultFont = 14,
		DefaultPalette = 15,
		SystemFixedFont = 16,
		DefaultGuiFont = 17,
		DcBrush = 18,
		DcPen = 19
	}
}
