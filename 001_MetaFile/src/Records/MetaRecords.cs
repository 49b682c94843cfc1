/*
 * Typed records that turn their unmarshaled struct into .NET values in the constructor. Mode and
 * extent records override ChangeContext. EmfMetaRecord.FromEMR sets the previous record's context
 * before calling it, so NewContext clones that context (or creates one if it is null) and the new
 * value goes only into the copy. Earlier records therefore keep their own context unchanged.
 */
namespace Sylavel.EmfToXaml
{
    using System;
    using System.Drawing;

    using static Sylavel.EmfToXaml.Interop.GDI32;

    /// <summary>
    /// Rappresenta il commento GDI
    /// </summary>
    public class GdiComment: EmfMetaRecord
    {
        private byte[] _comment;

        internal GdiComment(EMRGDICOMMENT record)
        {
            // Keeps the array that the marshaler produced; Comment returns that same array.
            _comment = record.Data;
        }

        /// <summary>
        /// Restituisce i dati del commento GDI
        /// </summary>
        public byte[] Comment
        {
            get
            {
                return _comment;
            }
        }
    }

    /// <summary>
    /// Rappresenta il record di settaggio della modalità mappa
    /// </summary>
    public class SetMapMode: EmfMetaRecord
    {
        private MapModes _mapMode;
        
        internal SetMapMode(EMRSELECTCLIPPATH record)
        {
            // Enum.ToObject does not validate, so an iMode not defined in MapModes is still stored
            // as is.
            _mapMode = (MapModes)Enum.ToObject(typeof(MapModes), record.iMode);
        }

        public MapModes MapMode
        {
            get
            {
                return _mapMode;
            }
        }

        /// <summary>
        /// NewContext must run before the write. Otherwise the assignment would change the context
        /// object shared with the preceding record.
        /// </summary>
        internal override void ChangeContext()
        {
            base.ChangeContext ();

            // Modifico MapMode nel context corrente

            this.NewContext();
            this.Context._mapMode = this.MapMode;
        }

        public override bool IsConvertible
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Rappresenta il record di settaggio della modalità di disegno
    /// </summary>
    public class SetROP2: EmfMetaRecord
    {
        private DrawModes _drawMode;
        
        internal SetROP2(EMRSELECTCLIPPATH record)
        {
            _drawMode = (DrawModes)Enum.ToObject(typeof(DrawModes), record.iMode);
        }

        public DrawModes DrawMode
        {
            get
            {
                return _drawMode;
            }
        }

        internal override void ChangeContext()
        {
            base.ChangeContext ();

            // Modifico DrawMode nel context corrente

            this.NewContext();
            this.Context._drawMode = this.DrawMode;
        }
    }

    /// <summary>
    /// Rappresenta il record del poligono
    /// </summary>
    public class Polygon: EmfMetaRecord
    {
        private Rectangle _bound;
        private Point[] _points;

        internal Polygon(EMRPOLYLINE16 record)
        {
            // FromLTRB gives Width = right − left, so bounds from 0 to 50 give a width of 50.
            _bound = Rectangle.FromLTRB(record.rclBounds.left, record.rclBounds.top, record.rclBounds.right, record.rclBounds.bottom);
            _points = new Point[record.apts.Length];
            for (int i = 0; i < _points.Length; i++)
                _points[i] = new Point(record.apts[i].x, record.apts[i].y);
        }
        
        public Rectangle Bound
        {
            get
            {
                return _bound;
            }
        }

        public Point[] Points
        {
            get
            {
                return _points;
            }
        }

        public override bool IsConvertible
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Rappresenta il record di polyline particolari chiamati polypolygon
    /// </summary>
    public class PolyPolygon: EmfMetaRecord
    {
        private Rectangle _bound;
        private Point[] _points;
        /// <summary>
        /// Count of points in each polygon, in order, over the flat Points array. For example,
        /// counts {3, 4} mean points 0–2 form the first polygon and points 3–6 the second.
        /// </summary>
        private int[] _pointsNumber;

        internal PolyPolygon(EMRPOLYPOLYLINE16 record)
        {
            _bound = Rectangle.FromLTRB(record.rclBounds.left, record.rclBounds.top, record.rclBounds.right, record.rclBounds.bottom);
            _points = new Point[record.apts.Length];
            for (int i = 0; i < _points.Length; i++)
                _points[i] = new Point(record.apts[i].x, record.apts[i].y);
            _pointsNumber = new int[record.aPolyCounts.Length];
            for (int i = 0; i < _pointsNumber.Length; i++)
                _pointsNumber[i] = (int)record.aPolyCounts[i];
        }
        
        public Rectangle Bound
        {
            get
            {
                return _bound;
            }
        }

        public Point[] Points
        {
            get
            {
                return _points;
            }
        }

        public int[] PointsNumber
        {
            get
            {
                return _pointsNumber;
            }
        }

        public override bool IsConvertible
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Rappresenta il record di settaggio della modalità di riempimento
    /// </summary>
    public class SetPolyFillMode: EmfMetaRecord
    {
        private PolyFillMode _polyFillMode;

        internal SetPolyFillMode(EMRSELECTCLIPPATH record)
        {
            _polyFillMode = (PolyFillMode)Enum.ToObject(typeof(PolyFillMode), record.iMode);
        }

        /// <summary>
        /// Recupera il tipo di riempimento
        /// </summary>
        public PolyFillMode PolyFillMode
        {
            get
            {
                return _polyFillMode;
            }
        }

        /// <summary>
        /// Same clone-then-write step as SetMapMode, storing the fill mode in the new context.
        /// </summary>
        internal override void ChangeContext()
        {
            base.ChangeContext ();

            // Modifico il PolyFillMode nel context corrente

            this.NewContext();
            this.Context._polyFillMode = this.PolyFillMode;
        }
    }

    /// <summary>
    /// Rappresenta il record di settaggio della modalità di background
    /// </summary>
    public class SetBackMode: EmfMetaRecord
    {
        private BackModes _backMode;
        
        internal SetBackMode(EMRSELECTCLIPPATH record)
        {
            _backMode = (BackModes)Enum.ToObject(typeof(BackModes), record.iMode);
        }

        public BackModes BackMode
        {
            get
            {
                return _backMode;
            }
        }

        /// <summary>
        /// Same clone-then-write step as SetMapMode, storing the background mode in the new
        /// context.
        /// </summary>
        internal override void ChangeContext()
        {
            base.ChangeContext ();

            // Modifico BackMode nel context corrente

            this.NewContext();
            this.Context._backMode = this.BackMode;
        }

        public override bool IsConvertible
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Rappresenta il record di settaggio della dimensione viewport
    /// </summary>
    public class SetViewPortExtEx: EmfMetaRecord
    {
        private Size _extent;

        internal SetViewPortExtEx(EMRSETVIEWPORTEXTEX record)
        {
            _extent = new Size(record.szlExtent.cx, record.szlExtent.cy);
        }
        
        public Size Extent
        {
            get
            {
                return _extent;
            }
        }

        internal override void ChangeContext()
        {
            base.ChangeContext ();
            
            // Cambio l'estensione del Viewport
            this.NewContext();
            // Both dimensions are written before ComputeScaleFactors, so the factors are derived
            // from the full new extent.
            this.Context._viewPortExtent.Width = this.Extent.Width;
            this.Context._viewPortExtent.Height = this.Extent.Height;
            this.Context.ComputeScaleFactors();
        }
    }

    /// <summary>
    /// Rappresenta il record di settaggio della dimensione window
    /// </summary>
    public class SetWindowExtEx: EmfMetaRecord
    {
        private Size _extent;

        internal SetWindowExtEx(EMRSETVIEWPORTEXTEX record)
        {
            _extent = new Size(record.szlExtent.cx, record.szlExtent.cy);
        }
        
        public Size Extent
        {
            get
            {
                return _extent;
            }
        }

        /// <summary>
        /// Replaces only the stored Extent. The context already derived from the old extent during
        /// ChangeContext stays as it was.
        /// </summary>
        public void Reset(Size newSize)
        {
            _extent = newSize;
        }

        internal override void ChangeContext()
        {
            base.ChangeContext ();

            // Modifico il dimensioni window
            this.NewContext();
            // Writes the window extent into the cloned context and then recomputes the scale
            // factors, mirroring SetViewPortExtEx.
            this.Context._windowExtent.Width = this.Extent.Width;
            this.Context._windowExtent.Height = this.Extent.Height;
            this.Context.ComputeScaleFactors();
        }
    }
}
