/*
 * Turns one raw enhanced-metafile record, given as its EMR header and a pointer to its bytes, into
 * a typed EmfMetaRecord. GetMetaRecordFromIType switches on the header's iType. Fixed-size records
 * are copied in one step with Marshal.PtrToStructure. Records with trailing arrays go through a
 * get helper, which reads a fixed header struct and then copies each array element at its computed
 * byte offset. Every trailing read is first checked by checkRecordData against the size stored in
 * the record itself, so a count that overruns the record throws ArgumentException instead of
 * reading beyond it. Record types not mapped here become UnknowMetaRecord.
 */
namespace Sylavel.EmfToXaml
{
	using System;
	using System.Runtime.InteropServices;

	using Sylavel.EmfToXaml.Interop;
	using static Sylavel.EmfToXaml.Interop.GDI32;

	/// <summary>
	/// Summary description for MetaRecordMarshaler.
	/// </summary>
	class EMRRecordMarshaler
	{
		/// <summary>
		/// Only iType is read from this header, to choose the branch in GetMetaRecordFromIType.
		/// </summary>
		private EMR _emr;
		/// <summary>
		/// Start of the record's bytes. Every offset in this class is relative to it, and the Int32
		/// at offset 4 is read as the record's total size.
		/// </summary>
		private IntPtr _lpEMFR;

		/// <summary>
		/// Stores the header and the pointer and reads nothing yet. The pointer must still address
		/// the record's bytes when GetMetaRecordFromIType runs.
		/// </summary>
		public EMRRecordMarshaler(EMR emr, IntPtr lpEMFR)
		{
			_emr = emr;
			_lpEMFR = lpEMFR;
		}

		/// <summary>
		/// Returns one new record object per call. Mapped types are built from their unmarshaled
		/// structs. No-payload types get a plain EmfMetaRecord, and everything else gets
		/// UnknowMetaRecord, which EmfMetaRecord.FromEMR counts in the context's skipped-record
		/// total.
		/// </summary>
		internal EmfMetaRecord GetMetaRecordFromIType()
		{
			switch (_emr.iType)
			{
				// The header record is treated like an unmapped one, so it is also counted as
				// skipped.
				case (int)EmfMetaRecordTypes.Header: 
					return new UnknowMetaRecord();
				case (int)EmfMetaRecordTypes.GDIComment: // Commento GDI
					return getEMRGDICOMMENT();
                case (int)EmfMetaRecordTypes.SetPolyFillMode: // Modalità riempimento
                    // The mode records here, and the three that follow, are all read through
                    // EMRSELECTCLIPPATH and use only its iMode field, so one struct serves four
                    // record types.
                    EMRSELECTCLIPPATH emrPolyFillMode;
                    emrPolyFillMode = (EMRSELECTCLIPPATH)Marshal.PtrToStructure(_lpEMFR, typeof(EMRSELECTCLIPPATH));
                    return new SetPolyFillMode(emrPolyFillMode);
                case (int)EmfMetaRecordTypes.SetBkMode: // Modalità disegno
                    EMRSELECTCLIPPATH emrBackMode;
                    emrBackMode = (EMRSELECTCLIPPATH)Marshal.PtrToStructure(_lpEMFR, typeof(EMRSELECTCLIPPATH));
                    return new SetBackMode(emrBackMode);
                case (int)EmfMetaRecordTypes.SetROP2: // Modalità disegno
                    EMRSELECTCLIPPATH emrSetRop2;
                    emrSetRop2 = (EMRSELECTCLIPPATH)Marshal.PtrToStructure(_lpEMFR, typeof(EMRSELECTCLIPPATH));
                    return new SetROP2(emrSetRop2);
                case (int)EmfMetaRecordTypes.SetMapMode: // Modalità mappa
                    EMRSELECTCLIPPATH emrMapMode;
                    emrMapMode = (EMRSELECTCLIPPATH)Marshal.PtrToStructure(_lpEMFR, typeof(EMRSELECTCLIPPATH));
                    return new SetMapMode(emrMapMode);
                case (int)EmfMetaRecordTypes.SetViewPortExtEx: // Grandezza ViewPort
                    EMRSETVIEWPORTEXTEX emrSetViewPortExtEx;
                    emrSetViewPortExtEx = (EMRSETVIEWPORTEXTEX)Marshal.PtrToStructure(_lpEMFR, typeof(EMRSETVIEWPORTEXTEX));
                    return new SetViewPortExtEx(emrSetViewPortExtEx);
                case (int)EmfMetaRecordTypes.SetWindowExtEx: // Grandezza Window
                    // The window extent record is read with the viewport extent struct and uses
                    // the same szlExtent field.
                    EMRSETVIEWPORTEXTEX emrSetWindowExtEx;
                    emrSetWindowExtEx = (EMRSETVIEWPORTEXTEX)Marshal.PtrToStructure(_lpEMFR, typeof(EMRSETVIEWPORTEXTEX));
                    return new SetWindowExtEx(emrSetWindowExtEx);
                case (int)EmfMetaRecordTypes.SetTextColor: // Colore disegno
                    EMRSETTEXTCOLOR emrTextColor;
                    emrTextColor = (EMRSETTEXTCOLOR)Marshal.PtrToStructure(_lpEMFR, typeof(EMRSETTEXTCOLOR));
                    return new SetTextColor(emrTextColor);
                case (int)EmfMetaRecordTypes.SetBkColor: // Colore sfondo
                    // The background colour is read with the text colour struct and handed to
                    // SetBackColor.
                    EMRSETTEXTCOLOR emrBackColor;
                    emrBackColor = (EMRSETTEXTCOLOR)Marshal.PtrToStructure(_lpEMFR, typeof(EMRSETTEXTCOLOR));
                    return new SetBackColor(emrBackColor);
                // These records carry nothing after the header. They map to the base
                // EmfMetaRecord, whose ChangeContext does nothing, and they are not counted as
                // skipped because they are not UnknowMetaRecord.
                case (int)EmfMetaRecordTypes.SetMetaRgn: // Record senza dati
                case (int)EmfMetaRecordTypes.RealizePalette:
                case (int)EmfMetaRecordTypes.BeginPath:
                case (int)EmfMetaRecordTypes.EndPath:
                case (int)EmfMetaRecordTypes.CloseFigure:
                case (int)EmfMetaRecordTypes.FlattenPath:
                case (int)EmfMetaRecordTypes.WidenPath:
                case (int)EmfMetaRecordTypes.AbortPath:
                    return new EmfMetaRecord();
                case (int)EmfMetaRecordTypes.SetWindowOrgEx: // Origine window
                    // The window origin is read with the viewport origin struct.
                    EMRSETVIEWPORTORGEX emrSetWindowOrgEx;
                    emrSetWindowOrgEx = (EMRSETVIEWPORTORGEX)Marshal.PtrToStructure(_lpEMFR, typeof(EMRSETVIEWPORTORGEX));
                    return new SetWindowOrgEx(emrSetWindowOrgEx);
                case (int)EmfMetaRecordTypes.SetViewPortOrgEx: // Origine viewport
                    EMRSETVIEWPORTORGEX emrSetViewPortOrgEx;
                    emrSetViewPortOrgEx = (EMRSETVIEWPORTORGEX)Marshal.PtrToStructure(_lpEMFR, typeof(EMRSETVIEWPORTORGEX));
                    return new SetViewPortOrgEx(emrSetViewPortOrgEx);
                case (int)EmfMetaRecordTypes.CreatePalette: // Crea palette
                    return getEMRCREATEPALETTE();
                case (int)EmfMetaRecordTypes.SelectPalette: // Seleziona palette
                    EMRSELECTPALETTE emrSelectPalette;
                    emrSelectPalette = (EMRSELECTPALETTE)Marshal.PtrToStructure(_lpEMFR, typeof(EMRSELECTPALETTE));
                    return new SelectPalette(emrSelectPalette);
                case (int)EmfMetaRecordTypes.SelectObject: // Seleziona oggetto
                    EMRSELECTOBJECT emrSelectObject;
                    emrSelectObject = (EMRSELECTOBJECT)Marshal.PtrToStructure(_lpEMFR, typeof(EMRSELECTOBJECT));
                    return new SelectObject(emrSelectObject);
                case (int)EmfMetaRecordTypes.DeleteObject: // Cancella oggetto
                    // DeleteObject is read with the same struct as SelectObject.
                    EMRSELECTOBJECT emrDeleteObject;
                    emrDeleteObject = (EMRSELECTOBJECT)Marshal.PtrToStructure(_lpEMFR, typeof(EMRSELECTOBJECT));
                    return new DeleteObject(emrDeleteObject);
                case (int)EmfMetaRecordTypes.CreateBrushIndirect: // Crea brush
                    EMRCREATEBRUSHINDIRECT emrCreateBrushIndirect;
                    emrCreateBrushIndirect = (EMRCREATEBRUSHINDIRECT)Marshal.PtrToStructure(_lpEMFR, typeof(EMRCREATEBRUSHINDIRECT));
                    return new CreateBrushIndirect(emrCreateBrushIndirect);
                case (int)EmfMetaRecordTypes.Polygon16: // Disegna poligono
                    // Polygon16 is unmarshaled with the polyline16 layout; getEMRPOLYLINE16
                    // performs the bounds check on its point array.
                    EMRPOLYLINE16 emrPolygon;
                    emrPolygon = getEMRPOLYLINE16();
                    return new Polygon(emrPolygon);
                case (int)EmfMetaRecordTypes.ExtSelectClipRgn: // Seleziona clip region
                    return getEMREXTSELECTCLIPRGN();
                case (int)EmfMetaRecordTypes.CreatePen: // Crea pen
                    EMRCREATEPEN emrCreatePen;
                    emrCreatePen = (EMRCREATEPEN)Marshal.PtrToStructure(_lpEMFR, typeof(EMRCREATEPEN));
                    return new CreatePen(emrCreatePen);
                case (int)EmfMetaRecordTypes.PolyPolygon16: // Disegna polipoligono
                    return getEMRPOLYPOLYLINE16();
                case (int)EmfMetaRecordTypes.Ellipse: // Disegna ellisse
                    EMRELLIPSE emrEllipse;
                    emrEllipse = (EMRELLIPSE)Marshal.PtrToStructure(_lpEMFR, typeof(EMRELLIPSE));
                    return new Ellipse(emrEllipse);
                default:
					// Any iType not listed, including values outside EmfMetaRecordTypes, becomes
					// UnknowMetaRecord rather than throwing.
					return new UnknowMetaRecord();
			}
		}

		/// <summary>
		/// Record layout: a fixed part whose point array starts at byte 28, then cpts POINTS, then
		/// one type byte per point.
		/// </summary>
		private object getEMRPOLYDRAW16()
		{
			EMRPOLYDRAW16_TEMP tmp = (EMRPOLYDRAW16_TEMP)Marshal.PtrToStructure(_lpEMFR, typeof(EMRPOLYDRAW16_TEMP));
			EMRPOLYDRAW16 mrPolyDraw16;

			// Each point takes its marshaled size plus one type byte. For example, with cpts = 3
			// and a 4-byte POINTS the check needs 28 + 15 = 43 bytes or more in the record, or it
			// throws.
			checkRecordData(28, (long)tmp.cpts * (Marshal.SizeOf(typeof(POINTS)) + 1));

			mrPolyDraw16.rclBounds = tmp.rclBounds;
            mrPolyDraw16.cpts = tmp.cpts;
            mrPolyDraw16.emr = tmp.emr;
            mrPolyDraw16.apts = new POINTS[tmp.cpts];
            mrPolyDraw16.abTypes = new byte[tmp.cpts];
			
			int n = 28;
            for (int i = 0; i < tmp.cpts; i++)
			{
				// Point i lies at byte 28 + i × the marshaled size of POINTS.
				IntPtr pPtr = new IntPtr(_lpEMFR.ToInt32() + n + i * Marshal.SizeOf(typeof(POINTS)));
				POINTS pt = (POINTS)Marshal.PtrToStructure(pPtr, typeof(POINTS));
                mrPolyDraw16.apts[i] = pt;
			}
            // The type bytes begin right after the last point and are read into a new array of
            // cpts bytes.
            mrPolyDraw16.abTypes = readBytesFromPtr(_lpEMFR, 28 + (int)tmp.cpts * Marshal.SizeOf(typeof(POINTS)), (int)tmp.cpts);
            return mrPolyDraw16;
		}

		/// <summary>
		/// Same layout as getEMRPOLYDRAW16, but with 32-bit POINTL points instead of 16-bit ones.
		/// </summary>
		private object getEMRPOLYDRAW()
		{
			EMRPOLYDRAW_TEMP tmp = (EMRPOLYDRAW_TEMP)Marshal.PtrToStructure(_lpEMFR, typeof(EMRPOLYDRAW_TEMP));
			EMRPOLYDRAW mrPolyDraw;

			checkRecordData(28, (long)tmp.cptl * (Marshal.SizeOf(typeof(POINTL)) + 1));

			mrPolyDraw.rclBounds = tmp.rclBounds;
            mrPolyDraw.cptl = tmp.cptl;
            mrPolyDraw.emr = tmp.emr;
            mrPolyDraw.aptl = new POINTL[tmp.cptl];
            mrPolyDraw.abTypes = new byte[tmp.cptl];
			
			int n = 28;
            for (int i = 0; i < tmp.cptl; i++)
			{
				IntPtr pPtr = new IntPtr(_lpEMFR.ToInt32() + n + i * Marshal.SizeOf(typeof(POINTL)));
				POINTL pt = (POINTL)Marshal.PtrToStructure(pPtr, typeof(POINTL));
                mrPolyDraw.aptl[i] = pt;
			}
            mrPolyDraw.abTypes = readBytesFromPtr(_lpEMFR, 28 + (int)tmp.cptl * Marshal.SizeOf(typeof(POINTL)), (int)tmp.cptl);
            return mrPolyDraw;
		}

		private object getEMRGRADIENTFILL()
		{
			// Only the fixed part is copied; nothing past the struct's marshaled size is read.
			return Marshal.PtrToStructure(_lpEMFR, typeof(EMRGRADIENTFILL));
		}

		private object getEMRINVERTRGN()
		{
			// Region records have a fixed part followed by cbRgnData bytes starting at the RgnData
			// field's marshaled offset. The same pattern is repeated for the frame, fill and clip
			// region records below.
			EMRINVERTRGN mr = (EMRINVERTRGN)Marshal.PtrToStructure(_lpEMFR, typeof(EMRINVERTRGN));
			// Checked before allocating, so an oversized cbRgnData throws instead of allocating or
			// reading that many bytes.
			checkRecordData((int)Marshal.OffsetOf(mr.GetType(), "RgnData"), mr.cbRgnData);
			mr.RgnData = new byte[mr.cbRgnData];
            mr.RgnData = readBytesFromPtr(_lpEMFR, (int)Marshal.OffsetOf(mr.GetType(), "RgnData"), mr.RgnData.Length);
			return mr;
		}

		private object getEMRFRAMERGN()
		{
			EMRFRAMERGN mr = (EMRFRAMERGN)Marshal.PtrToStructure(_lpEMFR, typeof(EMRFRAMERGN));
			checkRecordData((int)Marshal.OffsetOf(mr.GetType(), "RgnData"), mr.cbRgnData);
			mr.RgnData = new byte[mr.cbRgnData];
            mr.RgnData = readBytesFromPtr(_lpEMFR, (int)Marshal.OffsetOf(mr.GetType(), "RgnData"), mr.RgnData.Length);
			return mr;
		}

		private object getEMRFILLRGN()
		{
			EMRFILLRGN mr = (EMRFILLRGN)Marshal.PtrToStructure(_lpEMFR, typeof(EMRFILLRGN));
			checkRecordData((int)Marshal.OffsetOf(mr.GetType(), "RgnData"), mr.cbRgnData);
			mr.RgnData = new byte[mr.cbRgnData];
            mr.RgnData = readBytesFromPtr(_lpEMFR, (int)Marshal.OffsetOf(mr.GetType(), "RgnData"), mr.RgnData.Length);
			return mr;
		}

		private object getEMRCREATECOLORSPACEW()
		{
			EMRCREATECOLORSPACEW mr = (EMRCREATECOLORSPACEW)Marshal.PtrToStructure(_lpEMFR, typeof(EMRCREATECOLORSPACEW));
			// Same pattern for a trailing Data block of cbData bytes.
			checkRecordData((int)Marshal.OffsetOf(mr.GetType(), "Data"), mr.cbData);
			mr.Data = new byte[mr.cbData];
		   mr.Data = readBytesFromPtr(_lpEMFR, (int)Marshal.OffsetOf(mr.GetType(), "Data"), mr.Data.Length);
			return mr;
		}

		private object getEMRCOLORMATCHTOTARGET()
		{
			EMRCOLORMATCHTOTARGET mr = (EMRCOLORMATCHTOTARGET)Marshal.PtrToStructure(_lpEMFR, typeof(EMRCOLORMATCHTOTARGET));
			checkRecordData((int)Marshal.OffsetOf(mr.GetType(), "Data"), mr.cbData);
			mr.Data = new byte[mr.cbData];
            mr.Data = readBytesFromPtr(_lpEMFR, (int)Marshal.OffsetOf(mr.GetType(), "Data"), mr.Data.Length);
			return mr;
		}

		private EmfMetaRecord getEMREXTSELECTCLIPRGN()
		{
			// The clip region bytes follow the fixed part and are copied before
			// ExtSelectClipRegion is built from the struct.
			EMREXTSELECTCLIPRGN mr = (EMREXTSELECTCLIPRGN)Marshal.PtrToStructure(_lpEMFR, typeof(EMREXTSELECTCLIPRGN));
			checkRecordData((int)Marshal.OffsetOf(mr.GetType(), "RgnData"), mr.cbRgnData);
			mr.RgnData = new byte[mr.cbRgnData];
            mr.RgnData = readBytesFromPtr(_lpEMFR, (int)Marshal.OffsetOf(mr.GetType(), "RgnData"), mr.RgnData.Length);
            return new ExtSelectClipRegion(mr);
		}

        /// <summary>
        /// Recupera il record EMR_POLYLINE
        /// </summary>
        /// <remarks>
        /// Use EMRPOLYLINE16 instead of this record
        /// </remarks>
		private object getEMRPOLYLINE()
		{
			EMRPOLYLINE_TEMP pltmp = (EMRPOLYLINE_TEMP)Marshal.PtrToStructure(_lpEMFR, typeof(EMRPOLYLINE_TEMP));
			EMRPOLYLINE mrPolyline;

			// Uses a fixed 8 bytes per POINTL, both here and as the loop stride, and starts at
			// byte 28.
			checkRecordData(28, (long)pltmp.cptl * 8);

			mrPolyline.rclBounds = pltmp.rclBounds;
            mrPolyline.cptl = pltmp.cptl;
            mrPolyline.emr = pltmp.emr;
            mrPolyline.aptl = new POINTL[pltmp.cptl];

			int n = 28;
            for (int i = 0; i < pltmp.cptl; i++)                 // X non aligned
			{
				IntPtr pPtr = new IntPtr(_lpEMFR.ToInt32() + n + i * 8);
				POINTL pt = (POINTL)Marshal.PtrToStructure(pPtr, typeof(POINTL));
                mrPolyline.aptl[i] = pt;
			}
            return mrPolyline;
        }

        private PolyPolygon getEMRPOLYPOLYLINE16()
        {
            EMRPOLYPOLYLINE16_TEMP emrTemp;

            emrTemp = (EMRPOLYPOLYLINE16_TEMP)Marshal.PtrToStructure(_lpEMFR, typeof(EMRPOLYPOLYLINE16_TEMP));

            EMRPOLYPOLYLINE16 emr;

            // The counts array starts at byte 32 (after nPolys and cpts), followed by the points.
            // The check covers nPolys uints plus cpts POINTS from there.
            checkRecordData(32, (long)emrTemp.nPolys * Marshal.SizeOf(typeof(uint)) + (long)emrTemp.cpts * Marshal.SizeOf(typeof(POINTS)));

            emr.rclBounds = emrTemp.rclBounds;
            emr.cpts = emrTemp.cpts;
            emr.emr = emrTemp.emr;
            emr.nPolys = emrTemp.nPolys;
            emr.aPolyCounts = new uint[emrTemp.nPolys];
            emr.apts = new POINTS[emrTemp.cpts];

			// n is advanced before each read, so count 0 is read at 32 and count i at 32 + 4i.
			int n = 28;
            for (int i = 0; i < emrTemp.nPolys; i++)
			{
				n += Marshal.SizeOf(typeof(uint));
				IntPtr pPtr = new IntPtr(_lpEMFR.ToInt64() + n);
				uint l = (uint)Marshal.PtrToStructure(pPtr, typeof(uint));
				
				emr.aPolyCounts[i] = l;
            }
			
			// After the loop n is the offset of the last count, and adding 4 gives the first
			// point. For example, with nPolys = 2 the counts are read at 32 and 36, then n = 36 +
			// 4 = 40.
			n += 4;
            for (int i = 0; i < emrTemp.cpts; i++)
			{
				IntPtr pPtr = new IntPtr(_lpEMFR.ToInt64() + n + i * Marshal.SizeOf(typeof(POINTS)));
				POINTS pt = (POINTS)Marshal.PtrToStructure(pPtr, typeof(POINTS));
                emr.apts[i] = pt;
			}

            return new PolyPolygon(emr);
        }

        private EMRPOLYLINE16 getEMRPOLYLINE16()
        {
            EMRPOLYLINE16_TEMP pl16tmp = (EMRPOLYLINE16_TEMP)Marshal.PtrToStructure(_lpEMFR, typeof(EMRPOLYLINE16_TEMP));
            EMRPOLYLINE16 mrPolyline16;

            // Points start at byte 28. With cpts = 3 and a 4-byte POINTS, the record must be at
            // least 40 bytes.
            checkRecordData(28, (long)pl16tmp.cpts * Marshal.SizeOf(typeof(POINTS)));

            mrPolyline16.rclBounds = pl16tmp.rclBounds;
            mrPolyline16.cpts = pl16tmp.cpts;
            mrPolyline16.emr = pl16tmp.emr;
            mrPolyline16.apts = new POINTS[pl16tmp.cpts];

			int n = 28;
            for (int i = 0; i < pl16tmp.cpts; i++)                 // X non aligned
			{
				IntPtr pPtr = new IntPtr(_lpEMFR.ToInt64() + n + i * Marshal.SizeOf(typeof(POINTS)));
				POINTS pt = (POINTS)Marshal.PtrToStructure(pPtr, typeof(POINTS));
                mrPolyline16.apts[i] = pt;
			}
            return mrPolyline16;
		}

		private EmfMetaRecord getEMRCREATEPALETTE()
		{
			// Builds the result by hand, because the palette entries are a variable-length array
			// that the fixed _TEMP struct cannot hold.
			EMRCREATEPALETTE mr = new EMRCREATEPALETTE(); 
			mr.lgpl = new LOGPALETTE(); 
			
			EMRCREATEPALETTE_TEMP er = (EMRCREATEPALETTE_TEMP)Marshal.PtrToStructure(_lpEMFR, typeof(EMRCREATEPALETTE_TEMP));
			
			mr.emr = er.emr; mr.ihPal = er.ihPal; 
			mr.lgpl.palNumEntries = er.lgpl.palNumEntries; 
			mr.lgpl.palPalEntry = new PALETTEENTRY[mr.lgpl.palNumEntries];
			
			// The first entry's offset is the lgpl field's offset in the record plus palPalEntry's
			// offset inside LOGPALETTE.
			int nPaletteOffset = (int)Marshal.OffsetOf(er.GetType(), "lgpl");
			nPaletteOffset += (int)Marshal.OffsetOf(mr.lgpl.GetType(), "palPalEntry");
			// Each PALETTEENTRY is taken as 4 bytes, so n entries need 4n bytes from that offset.
			checkRecordData(nPaletteOffset, (long)mr.lgpl.palNumEntries * 4);
			for (int i = 0; i < mr.lgpl.palNumEntries; i++)
			{
				IntPtr palPalEntry = new IntPtr(_lpEMFR.ToInt64() + nPaletteOffset + i * 4);
                mr.lgpl.palPalEntry[i] = (PALETTEENTRY)Marshal.PtrToStructure(palPalEntry, typeof(PALETTEENTRY));
			}
			return new CreatePalette(mr);
		}

		private GdiComment getEMRGDICOMMENT()
		{
			EMRGDICOMMENT mr = (EMRGDICOMMENT)Marshal.PtrToStructure(_lpEMFR, typeof(EMRGDICOMMENT));
			// The comment bytes start at the Data field's offset and run for cbData bytes. A
			// cbData of zero yields an empty array.
			checkRecordData((int)Marshal.OffsetOf(mr.GetType(), "Data"), mr.cbData);
			mr.Data = new byte[mr.cbData];
            mr.Data = readBytesFromPtr(_lpEMFR, (int)Marshal.OffsetOf(mr.GetType(), "Data"), mr.Data.Length);
			return new GdiComment(mr);
		}

		/// <summary>
		/// Throws ArgumentException if the range [offset, offset + count) is negative or ends past
		/// the record size stored at byte 4 of the record. For example, with size 40, offset 28 and
		/// count 12 the check passes, but count 16 throws.
		/// </summary>
		private void checkRecordData(long offset, long count)
		{
			if (offset < 0 || count < 0 || offset + count > Marshal.ReadInt32(_lpEMFR, 4))
				throw new ArgumentException("Record data exceeds the record size.");
		}

		/// <summary>
		/// Returns a new array of count bytes copied one at a time, starting offSet bytes into the
		/// record at _lpEMFR.
		/// </summary>
		private byte[] readBytesFromPtr(IntPtr ptr, int offSet, int count)
		{
			// Checked again here, so every byte read by this method lies inside the record.
			checkRecordData(offSet, count);
			byte[] data = new byte[count];
			for (int i = 0; i < count; i++)
			{
				data[i] = Marshal.ReadByte(_lpEMFR, i + offSet);
			}
			return data;
		}
	}
}
