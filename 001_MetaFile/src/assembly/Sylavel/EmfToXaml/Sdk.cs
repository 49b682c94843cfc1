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
		Transparent = 1,
		Opaque = 2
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
		Text = 1,	
		LoMetric = 2,	
		HiMetric = 3,	
		LoEnglish = 4,	
		HiEenglish = 5,	
		Twips = 6,	
		Isotropic = 7,	
		Anisotropic = 8	
	}

	public enum PaletteEntryFlags
	{
		Reserved = 1,
		Explicit = 2,
		NoCollapse = 4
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
		Alternate = 1,	
		Winding = 2,	
	}

	/// <summary>
	/// Definisce il metodo di selezione della regione
	/// </summary>
	public enum RegionSelectionMode
	{
		And = 1,
		Or = 2,
		Xor = 3,
		Diff = 4,
		Copy = 5
	}
}
