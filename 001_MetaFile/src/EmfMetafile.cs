using System;
using System.Drawing;
using System.Drawing.Imaging;
using Sylavel.EmfToXaml.Interop;
using System.Runtime.InteropServices;
using System.IO;

namespace Sylavel.EmfToXaml
{
	/// <summary>
	/// Rappresenta un file Emf
	/// </summary>
	public class EmfMetafile: IDisposable
	{
		/// <summary>
		/// Size in bytes of the placeable WMF header that precedes the standard WMF data.
		/// </summary>
		private const int headerSize = 22;
		private string _fileName;
		private Metafile meta;
		private EnhMetafileHeader _header;
		private IntPtr hemf = IntPtr.Zero;
		/// <summary>
		/// This is true only when hemf came straight from GetEnhMetaFile. An EMF converted from a
		/// WMF is handed to meta, which owns it.
		/// </summary>
		private bool ownHemf;
		private EmfMetaRecordsCollection _records;
		/// <summary>
		/// Records are collected here and published to _records only after the enumeration returns.
		/// </summary>
		private EmfMetaRecordsCollection reading;
		private MetaFileContext lastContext;
		private int counter = 0;

		/// <summary>
		/// Inizializza un nuovo file a partire da un file su disco
		/// </summary>
		/// <param name="fileName">Path dell'EMF</param>
		public EmfMetafile(string fileName)
		{
			if (fileName == null)
				throw new ArgumentNullException("fileName");
			if (!File.Exists(fileName))
				throw new FileNotFoundException(string.Empty, fileName);

			_fileName = fileName;
			this.Load();
		}

		/// <summary>
		/// Raccoglie tutti i record di metafile
		/// </summary>
		public EmfMetaRecordsCollection GetMetafileRecords()
		{
			return GetMetafileRecords(Rectangle.Empty);
		}

		/// <summary>
		/// Play all metafile records
		/// </summary>
		/// <param name="hdc">Handle of device</param>
		/// <param name="destination">Area of media in which play metafile</param>
		public void PlayAll(IntPtr hdc, Rectangle destination)
		{
			PlayAll(hdc, destination, null);
		}
		
		/// <summary>
		/// Play all metafile records
		/// </summary>
		/// <param name="hdc">Handle of device</param>
		/// <param name="destination">Area of media in which play metafile</param>	
		/// <param name="playRecordCallback">Event callback for metafile record</param>
		public void PlayAll(IntPtr hdc, Rectangle destination, PlayRecordEventHandler playRecordCallback)
		{
			RECT rect = new RECT();
			rect.bottom = destination.Bottom;
			rect.top	= destination.Top;
			rect.left	= destination.Left;
			rect.right	= destination.Right;
			MetafileViewer mv = new MetafileViewer(hemf, hdc, rect, playRecordCallback);
			mv.PlayAll();			
		}

		/// <summary>
		/// Play metafile record to a specify record
		/// </summary>
		/// <param name="hdc">Handle of canvas</param>
		/// <param name="destination">Area of media in which play metafile</param>
		/// <param name="index">Max record to play</param>
		/// <remarks>Play start from first record to index record</remarks>
		public void PlayToRecord(IntPtr hdc, Rectangle destination, int index)
		{
			PlayToRecord(hdc, destination, index, null);
		}

		/// <summary>
		/// Play metafile record to a specify record
		/// </summary>
		/// <param name="hdc">Handle of canvas</param>
		/// <param name="destination">Area of media in which play metafile</param>
		/// <param name="index">Max record to play</param>
		/// <param name="playRecordCallback">Event callback for metafile record</param>
		/// <remarks>Play start from first record to index record</remarks>
		public void PlayToRecord(IntPtr hdc, Rectangle destination, int index, PlayRecordEventHandler playRecordCallback)
		{
			RECT rect = new RECT();
			rect.left	= destination.Left;
			rect.right	= destination.Right;
			rect.top	= destination.Top;
			rect.bottom	= destination.Bottom;
			MetafileRecordViewer mv = new MetafileRecordViewer(hemf, hdc, rect, index, playRecordCallback);
			mv.PlayToIndex();
		}

		/// <summary>
		/// Ottiene l'header del metafile
		/// </summary>
		private void GetEnhMetafileHeader()
		{
			// The header is copied into a managed structure before the unmanaged buffer is freed.
			int size = Marshal.SizeOf(typeof(GDI32.ENHMETAHEADER));
			IntPtr buffer = Marshal.AllocHGlobal(size);
			GDI32.GetEnhMetaFileHeader(hemf, Convert.ToUInt32(size), buffer);
			GDI32.ENHMETAHEADER header = (GDI32.ENHMETAHEADER)Marshal.PtrToStructure(buffer, typeof(GDI32.ENHMETAHEADER));

			_header = new EnhMetafileHeader(header); 
			Marshal.FreeHGlobal(buffer);
		}

		/// <summary>
		/// Raccoglie tutti i record di metafile
		/// </summary>
		public EmfMetaRecordsCollection GetMetafileRecords(Rectangle destination)
		{
			// Records are enumerated once. Later calls return the cached collection whatever
			// destination they pass.
			if (_records != null)
				return _records;
			lock (this)
			{
				// A caller that waited for the lock takes the records the first one read
				if (_records != null)
					return _records;
				this.counter = 0;
				this.reading = new EmfMetaRecordsCollection();

				RECT rect = new RECT();
				// An empty destination falls back to the metafile's own bounds.
				if (destination.IsEmpty)
					destination = this.Header.Bounds;
				rect.left	= destination.Left;
				rect.top	= destination.Top;
				rect.right	= destination.Right;
				rect.bottom = destination.Bottom;

				byte[] lpData = new byte[4] {0, 0, 0, 0};
				this.lastContext = null;
				// No device context is passed, so the enumeration only collects records and draws
				// nothing.
				IntPtr hDestDC = IntPtr.Zero;
				if (GDI32.EnumEnhMetaFile(hDestDC, hemf, new GDI32.ENHMFENUMPROC(this.onEnumEnhMetaFile), ref lpData, ref rect) == 0)
					throw new InvalidOperationException("Metafile is not an EMF");
				
				// Only a whole enumeration is kept: after a failure the next call reads the file again
				_records = this.reading;
				return _records;
			}
		}

		#region Private methods
		/// <summary>
		/// Carica il metafile
		/// </summary>
		private void Load()
		{
			// Loads through System.Drawing first to learn whether the file is WMF or EMF. A WMF is
			// converted to an EMF handle so that the rest of the class works only with enhanced
			// metafiles.
			meta = new Metafile(_fileName);

			MetafileHeader header = meta.GetMetafileHeader();
			hemf = header.IsWmf() ? GDI32.GetMetaFile(_fileName) : GDI32.GetEnhMetaFile(_fileName);
			ownHemf = !header.IsWmf();
			if (header.IsWmf())
			{
				meta.Dispose();
				byte[] wmfBuffer = null;
				IntPtr hmf = IntPtr.Zero;
				if (header.IsWmfPlaceable())
					using(FileStream st = new FileStream(_fileName, FileMode.Open, FileAccess.Read))
					{
						wmfBuffer = new byte[header.MetafileSize];
						// Skips the 22-byte placeable header. The remaining bytes are the standard
						// WMF that SetMetaFileBitsEx expects.
						st.Seek(headerSize, SeekOrigin.Begin);	// Salto l'header
						st.Read(wmfBuffer, 0, wmfBuffer.Length);
						hmf = GDI32.SetMetaFileBitsEx(wmfBuffer.Length, ref wmfBuffer[0]);
					}
				else 
				{
					hmf = hemf;
					// The first call, with size 0, only returns the size needed. The second call
					// fills a buffer of that size.
					int size = GDI32.GetMetaFileBitsEx(hmf, 0, ref wmfBuffer);
					if (size == 0)
						throw new InvalidOperationException("Cannot convert WMF to EMF format");
					
					wmfBuffer = new byte[size];
					size = GDI32.GetMetaFileBitsEx(hmf, wmfBuffer.Length, ref wmfBuffer);
					if (size == 0)
						throw new InvalidOperationException("Cannot convert WMF to EMF format");

				}
				if (hmf == IntPtr.Zero)
					throw new InvalidOperationException("Cannot convert WMF to EMF format");
				
				GDI32.METAFILEPICT pict = new GDI32.METAFILEPICT();
				// The WMF bits are converted into a new EMF handle, after which the temporary WMF
				// handle is released.
				hemf = GDI32.SetWinMetaFileBits(wmfBuffer.Length, ref wmfBuffer[0], IntPtr.Zero, ref pict);
				GDI32.DeleteMetaFile(hmf);
				 meta = new Metafile(hemf, true);
			}

			this.GetEnhMetafileHeader();
		}

		/// <summary>
		/// EMF Enumerator
		/// </summary>
		private int onEnumEnhMetaFile(IntPtr hDC, IntPtr lpHTable, IntPtr lpEMFR, int nObj,IntPtr lpData)
		{
			// Each record gets the running index and the context left by the previous record, so
			// context state builds up in file order.
			GDI32.EMR emr = (GDI32.EMR)Marshal.PtrToStructure(lpEMFR, typeof(GDI32.EMR));
			EmfMetaRecord newRecord = EmfMetaRecord.FromEMR(this, this.counter, emr, lpHTable, lpEMFR, nObj, this.lastContext);
			this.counter++;

			this.lastContext = newRecord.Context;
			this.reading.Add(newRecord);

			// Returning 1 keeps the enumeration going until the last record.
			return 1;
		}
		#endregion Private methods
   
		#region Properties

		/// <summary>
		/// Ottiene l'header del metafile
		/// </summary>
		public EnhMetafileHeader Header
		{
			get { return _header; }
		}

		/// <summary>
		/// Ottiene l'handle di windows del metafile
		/// </summary>
		public IntPtr HandleEmf
		{
			get { return hemf; }
		}
		#endregion Properties

		#region Classes

		/// <summary>
		/// MetafileRecordViewer
		/// </summary>
		private class MetafileRecordViewer
		{
			/// <summary>
			/// Plays records 0 to maxIndex inclusive. With maxIndex = 3, the callback runs four
			/// times and then stops the enumeration.
			/// </summary>
			int counter = 0;
			private IntPtr hemf; 
			private IntPtr hdc; 
			private RECT rect; 
			private int maxIndex;
			private PlayRecordEventHandler playRecordCallback;

			internal MetafileRecordViewer(IntPtr hemf, IntPtr hdc, RECT rect, int maxIndex, PlayRecordEventHandler playRecordCallback)
			{
				this.playRecordCallback = playRecordCallback;
				this.rect = rect;
				this.hdc = hdc;
				this.hemf = hemf;
				this.maxIndex = maxIndex;
				this.counter = 0;
			}

			internal int PlayToIndex()
			{
				byte[] lpData = new byte[4] {0, 0, 0, 0};
				return GDI32.EnumEnhMetaFile(this.hdc, this.hemf, new GDI32.ENHMFENUMPROC(OnEnumEnhMetaFile), ref lpData, ref this.rect);
			}

			private int OnEnumEnhMetaFile(IntPtr hDC, IntPtr lpHTable, IntPtr lpEMFR, int nObj,IntPtr lpData)
			{
				// A callback that returns true suppresses playing this record, but the record is
				// still counted toward maxIndex.
				if (playRecordCallback == null || !playRecordCallback(counter))
					GDI32.PlayEnhMetaFileRecord(hdc, lpHTable, lpEMFR, nObj);
				// Returning 0 stops EnumEnhMetaFile right after the record at maxIndex.
				if (counter == maxIndex)
					return 0;
				counter++;
				return 1;
			}
		}
		
		/// <summary>
		/// Metafile Viewer
		/// </summary>
		private class MetafileViewer
		{
			int counter = 0;
			private IntPtr hemf; 
			private IntPtr hdc; 
			private RECT rect;
			private PlayRecordEventHandler playRecordCallback;

			internal MetafileViewer(IntPtr hemf, IntPtr hdc, RECT rect, PlayRecordEventHandler playRecordCallback)
			{
				this.playRecordCallback = playRecordCallback;
				this.rect = rect;
				this.hdc = hdc;
				this.hemf = hemf;
				this.counter = 0;
			}

			internal int PlayAll()
			{
				byte[] lpData = new byte[4] {0, 0, 0, 0};
				return GDI32.EnumEnhMetaFile(this.hdc, this.hemf, new GDI32.ENHMFENUMPROC(OnEnumEnhMetaFile), ref lpData, ref this.rect);
			}

			private int OnEnumEnhMetaFile(IntPtr hDC, IntPtr lpHTable, IntPtr lpEMFR, int nObj,IntPtr lpData)
			{
				// Same rule as above, but the enumeration is never stopped early.
				if (playRecordCallback == null || !playRecordCallback(counter))
					GDI32.PlayEnhMetaFileRecord(hdc, lpHTable, lpEMFR, nObj);
				counter++;
				return 1;
			}
		}

		#endregion

		#region IDisposable

		/// <summary>
		/// hemf is zeroed after release so that HandleEmf no longer returns the released handle.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (this.meta != null)
				this.meta.Dispose();
			// The EMF handle opened by Load is ours; the one converted from a WMF belongs to meta
			if (this.ownHemf)
				GDI32.DeleteEnhMetaFile(this.hemf);
			this._fileName = null;
			this._header = null;
			this.hemf = IntPtr.Zero;
		}

		/// <summary>
		/// Finalizza l'oggetto liberando le risorse
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Distruttore
		/// </summary>
		~EmfMetafile()
		{
			this.Dispose(false);
		}
        
		#endregion IDisposable
	}
}
