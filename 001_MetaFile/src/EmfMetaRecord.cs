namespace Sylavel.EmfToXaml
{
	using System;
    using System.Drawing;
    using System.ComponentModel;

	using static Interop.GDI32;

	/// <summary>
	/// Rappresenta uno meta record creato dalla funzione EnumEnhMetaFile
	/// </summary>
	public class EmfMetaRecord
	{
        protected EMR               _emr;
		protected IntPtr			_lpEMFR;
		private IntPtr				_lpHTable;
		private EmfMetaRecordTypes  _iType;
        private MetaFileContext     _context;
		private int					_nObj;
        private int                 _index;

        private EmfMetafile         _metafile;

        /// <summary>
        /// Creates a new instance
        /// </summary>
        internal EmfMetaRecord() {}

        /// <summary>
        /// Perform all operation needed to obtain a new context with changes
        /// </summary>
        internal virtual void ChangeContext()
        {
        }

        /// <summary>
        /// The first record gets a new context. Later ones take a Clone() of the inherited context
        /// rather than writing into the instance that earlier records hold.
        /// </summary>
        internal virtual void NewContext()
        {
            if (_context == null)
                _context = new MetaFileContext();
            else
                _context = _context.Clone();
        }

		/// <summary>
		/// Riproduce il metafile fino a questo record
		/// </summary>
		/// <param name="hdc">Handle del device context </param>
		/// <param name="destination">Area destinazione </param>
		public void PlayRecord(IntPtr hdc, Rectangle destination)
		{
			// Plays every record from the first one up to and including this record's index, not
			// only this record.
			_metafile.PlayToRecord(hdc, destination, _index);
		}

		/// <summary>
		/// Riproduce il metafile fino a questo record
		/// </summary>
		/// <param name="hdc">Handle del device context </param>
		/// <param name="destination">Area destinazione </param>
        /// <param name="playRecordCallback">Funzione da chiamare prima di eseguire il record</param>
        public void PlayRecord(IntPtr hdc, Rectangle destination, PlayRecordEventHandler playRecordCallback)
        {
            _metafile.PlayToRecord(hdc, destination, _index, playRecordCallback);
        }

        /// <summary>
        /// Summary description for MetaRecordFactory.
        /// </summary>
        /// <param name="metafile">Metafile</param>
        /// <param name="index">Indice</param>
        public static EmfMetaRecord FromEMR(EmfMetafile metafile, 
            int index, 
            EMR emr,
            IntPtr lpHTable, 
            IntPtr lpEMFR,
            int nObj, 
            MetaFileContext lastContext)
        {
            // The steps run in order: unmarshal by type, count unknown records, copy the
            // enumeration data, then call ChangeContext. Overrides of ChangeContext read the
            // fields assigned just before the call.
            EMRRecordMarshaler marshaler;
            EmfMetaRecord meta;

            marshaler = new EMRRecordMarshaler(emr, lpEMFR);
            // Effettuo l'unmarshal
            meta = marshaler.GetMetaRecordFromIType();
            // Recupero il tipo
            EmfMetaRecordTypes type = (EmfMetaRecordTypes)Enum.ToObject(typeof(EmfMetaRecordTypes), emr.iType);

            // Verifico se ho un unknow record
            if (meta is UnknowMetaRecord)
            {
                // An unknown first record has no inherited context yet, so one is created to hold
                // the counter.
                if (lastContext == null)
                    lastContext = new MetaFileContext();

                // lastContext is the previous record's own object, so the increment is visible
                // through that record's Context too.
                lastContext._recordsSkipped++;
            }

            meta._index = index;
            meta._metafile = metafile;
            meta._context = lastContext;
            meta._nObj = nObj;
            meta._emr = emr;
            meta._lpHTable = lpHTable;
            meta._lpEMFR = lpEMFR;
            meta._iType = type;

            // This must run after _context and _emr are set, because subclasses derive the new
            // state from them.
            meta.ChangeContext();

            return meta;
        }

        /// <summary>
        /// Summary description for IType
        /// </summary>
        [Description("GDI record type")]
        [Category("General")]
        public EmfMetaRecordTypes IType
        {
            get
            {
                return _iType;
            }
        }

        /// <summary>
        /// Summary description for Context.
        /// </summary>
        [Browsable(false)]
        public MetaFileContext Context
        {
            get
            {
                return _context;
            }
        }

        /// <summary>
        /// Summary description for Index
        /// </summary>
        [Browsable(false)]
        public int Index
        {
            get
            {
                return _index;
            }
        }

        /// <summary>
        /// Summary description for Metafile
        /// </summary>
        [Browsable(false)]
        public EmfMetafile Metafile
        {
            get
            {
                return _metafile;
            }
        }

        /// <summary>
        /// Summary description for IsConvertible
        /// </summary>
        [Description("Indicate if this records is convertible to XAML")]
        [Category("General")]
        public virtual bool IsConvertible
        {
            // The base record produces no XAML. Convertible record types override this.
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Summary description for IsSupported
        /// </summary>
        [Description("Indicate if this record is supported by this converter")]
        [Category("General")]
        public virtual bool IsSupported
        {
            get
            {
                return true;
            }
        }
	}
}
