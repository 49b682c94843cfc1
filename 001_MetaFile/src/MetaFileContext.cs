/*
 * Holds the drawing state in force at one record of a metafile and the object table that records
 * refer to. MetaFileContext gathers mapping mode, extents, origins, colours, modes and the
 * selected pen, brush and palette; its fields are internal, so code in the same assembly writes
 * them and other callers read them through read-only properties. Clone lets each record keep its
 * own snapshot, with a private copy of the object table. ObjectsCollection hands out 1-based
 * indices for objects and reuses freed slots; PalettesCollection is a read-only list of palette
 * entries.
 */
using System;
using Sylavel.EmfToXaml;

namespace Sylavel.EmfToXaml
{
	using System.Drawing;
	using System.Collections;

	///<summary>Rappresenta il contesto di un metarecord</summary>
	public class MetaFileContext: System.ICloneable
	{
		internal MapModes _mapMode;
		internal Size _windowExtent;
		internal Size _viewPortExtent;
		internal Point _windowOrigin;
		internal Point _viewPortOrigin;
		internal Color _textColor;
		internal Color _backColor;
		internal DrawModes _drawMode;
		internal BackModes _backMode;
		ObjectsCollection _objects;
		internal int _recordsSkipped;
		internal object _currentObject;
		internal PaletteEntry _currentPalette;
		internal PalettesCollection _palettes;
		internal PolyFillMode _polyFillMode;

		internal LogBrush _currentBrush;
		internal LogicalPen _currentPen;
		/// <summary>
		/// Both factors start at 1, meaning no scaling, until ComputeScaleFactors sets them.
		/// </summary>
		internal float _scaleXFactor = 1f;
		internal float _scaleYFactor = 1f;

		/// <summary>
		/// Ricalcola i fattori di scala
		/// </summary>
		internal void ComputeScaleFactors()
		{
			// Only the isotropic and anisotropic modes scale; in other modes the previous factors
			// are kept. Example: viewport width 200 and window width 100 give _scaleXFactor 2.0.
			if (this.MapMode == MapModes.Anisotropic || this.MapMode == MapModes.Isotropic)
			{
				// A zero window extent skips the division and leaves that factor at its previous
				// value.
				if (this.WindowExtent.Width != 0)
					this._scaleXFactor = (float)this.ViewPortExtent.Width / this.WindowExtent.Width;
				if (this.WindowExtent.Height != 0)
					this._scaleYFactor = (float)this.ViewPortExtent.Height / this.WindowExtent.Height;
				// A NaN result is replaced with 1 so later scaling never multiplies by NaN.
				if (float.IsNaN(this._scaleXFactor))
					this._scaleXFactor = 1f;
				if (float.IsNaN(this._scaleYFactor))
					this._scaleYFactor = 1f;
			}
		}

		#region Properties

		/// <summary>
		/// Fattore di scala orizzontale
		/// </summary>
		public float ScaleXFactor
		{
			get { return this._scaleXFactor; }
		}

		/// <summary>
		/// Fattore di scala verticale
		/// </summary>
		public float ScaleYFactor
		{
			get { return this._scaleYFactor; }
		}

		/// <summary>
		/// Pennello corrente
		/// </summary>
		public LogBrush CurrentBrush
		{ 
			get { return _currentBrush; }
		}

		/// <summary>
		/// Penna corrente
		/// </summary>
		public LogicalPen CurrentPen
		{ 
			get { return _currentPen; }
		}

		public MapModes MapMode
		{
			get { return _mapMode; }
		}

		public Size WindowExtent
		{
			get { return _windowExtent; }
		}

		public PolyFillMode PolyFillMode
		{
			get { return _polyFillMode; }
		}

		public Size ViewPortExtent
		{
			get { return _viewPortExtent; }
		}

		public Point ViewPortOrigin
		{
			get { return _viewPortOrigin; }
		}

		public Point WindowOrigin
		{
			get { return _windowOrigin; }
		}

		public object CurrentObject
		{ 
			get { return _currentObject; }
		}

		public PaletteEntry CurrentPalette
		{ 
			get { return _currentPalette; }
		}

		/// <summary>
		/// Colore di sfondo
		/// </summary>
		public Color BackColor
		{
			get { return _backColor; }
		}

		/// <summary>
		/// Numero di record saltati
		/// </summary>
		public int RecordsSkipped
		{
			get { return _recordsSkipped; }
		}

		/// <summary>
		/// Collezione degli oggetti
		/// </summary>
		public ObjectsCollection Objects
		{
			// Created empty on first access, so this property never returns null.
			get 
			{ 
				if (_objects == null)
					_objects = new ObjectsCollection();
				return _objects; 
			}
		}

		/// <summary>
		/// Collezione delle palette
		/// </summary>
		public PalettesCollection Palettes
		{
			// Created empty on first access; the collection is read-only, so nothing can be added
			// to it afterwards.
			get 
			{ 
				if (_palettes == null)
					_palettes = new PalettesCollection(null);
				return _palettes; 
			}
		}

		public BackModes BackMode
		{
			get { return _backMode; }
		}

		public Color TextColor
		{
			get { return _textColor; }
		}

		public DrawModes DrawMode
		{
			get { return _drawMode; }
		}

		#endregion Properties

		#region ICloneable

		/// <summary>
		/// MemberwiseClone copies every field; _objects then gets its own array so adding or
		/// removing objects in the clone leaves the original's table alone, while the stored
		/// objects themselves and _palettes stay shared.
		/// </summary>
		public MetaFileContext Clone()
		{
			MetaFileContext clone = (MetaFileContext)this.MemberwiseClone();
			if (_objects != null)
				clone._objects = (ObjectsCollection) _objects.Clone();
			return clone;
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}
		#endregion ICloneable
	}

	/// <summary>
	/// Definisce la collezione degli oggetti del metafile
	/// </summary>
	public class ObjectsCollection: ICollection, ICloneable
	{
		/// <summary>
		/// Initial slot count and the number of slots added each time the array is full.
		/// </summary>
		private const int inc = 16;
		private object[] list = new object[inc];
		private int _size = 0;

		#region Internal methods

		/// <summary>
		/// Stores obj in the first empty slot and returns its position plus one, so the object
		/// added at list[i] is read back with this[i - 1]; a null obj would leave its slot looking
		/// empty.
		/// </summary>
		internal int AddObject(object obj)
		{
			int i;
			for(i=0; i<list.Length; i++)
				if (list[i] == null)
				{
					list[i] = obj;
					return i + 1;
				}

			// No free slot: with 16 slots full, i ends at 16, the array grows to 32, obj goes into
			// slot 16 and 17 is returned.
			object[] newList = new object[list.Length + inc];
			list.CopyTo(newList, 0);
			newList[list.Length] = obj;
			list = newList;
			_size++;
			return i + 1;
		}

		/// <summary>
		/// Compares by reference and clears only the first match, freeing that slot for the next
		/// AddObject; an object not in the list leaves everything unchanged.
		/// </summary>
		internal void RemoveObject(object obj)
		{
			for(int i=0; i<list.Length; i++)
				if (list[i] == obj)
				{
					list[i] = null;
					this._size--;
					return;
				}
		}

		#endregion Internal methods

		#region Properties

		/// <summary>
		/// Ottiene l'oggetto all'indice specificato
		/// </summary>
		public object this[int index]
		{
			get { return list[index]; }
		}

		#endregion Properties

		#region ICloneable

		/// <summary>
		/// Copies the slot array, so the clone's table can change on its own while both still point
		/// to the same objects.
		/// </summary>
		public object Clone()
		{
			ObjectsCollection clone = new ObjectsCollection(); 
			clone._size = this._size;
			clone.list = new object[this.list.Length];
			this.list.CopyTo(clone.list, 0);
			return clone;
		}

		#endregion ICloneable

		#region ICollection

		public bool IsSynchronized
		{
			get { return list.IsSynchronized; }
		}

		public int Count
		{
			get { return list.Length; }
		}

		public void CopyTo(Array array, int index)
		{
			list.CopyTo(array, index);
		}

		public object SyncRoot
		{
			get { return list.SyncRoot; }
		}

		#endregion ICollection

		#region IEnumerable

		public IEnumerator GetEnumerator()
		{
			return null;
		}

		#endregion IEnumerable
	}
      
	/// <summary>
	/// Palette
	/// </summary>
	public class PalettesCollection: System.Collections.ReadOnlyCollectionBase
	{
		internal PalettesCollection(PaletteEntry[] palettes)
		{
			if (palettes != null)
				foreach(PaletteEntry palette in palettes)
					InnerList.Add(palette);
		}

		/// <summary>
		/// Indexer
		/// </summary>
		public PaletteEntry this[int index]
		{
			get { return (PaletteEntry) InnerList[index]; }
		}
	}
}
