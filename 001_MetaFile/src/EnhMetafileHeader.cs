/*
 * Copies a native ENHMETAHEADER into .NET values once, at construction. nSize goes through
 * Convert.ToInt32, which throws OverflowException if the value does not fit in an int. The bounds
 * and frame rectangles are built from their edges, so with left 10 and right 110 the Width is 100.
 */
namespace Sylavel.EmfToXaml
{
    using System;
    using System.Drawing;

    using static Sylavel.EmfToXaml.Interop.GDI32;

    /// <summary>
    /// Summary description for EnhMetafileHeader.
    /// </summary>
    public class EnhMetafileHeader
    {
        private ENHMETAHEADER header;
        private Rectangle _bounds;
        private Rectangle _frame;
        private int _size;

        internal EnhMetafileHeader(ENHMETAHEADER header)
        {
            this.header = header;
            _size = Convert.ToInt32(header.nSize);
            _bounds = Rectangle.FromLTRB(header.rclBounds.left, header.rclBounds.top, header.rclBounds.right, header.rclBounds.bottom);
            _frame = Rectangle.FromLTRB(header.rclFrame.left, header.rclFrame.top, header.rclFrame.right, header.rclFrame.bottom);
        }

        public int Size
        {
            get
            {
                return _size;
            }
        }

        public Rectangle Bounds
        {
            get
            {
                return _bounds;
            }
        }

        public Rectangle Frame
        {
            get
            {
                return _frame;
            }
        }
    }
}
