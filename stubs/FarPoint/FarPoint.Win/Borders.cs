// Stand-in for the FarPoint Spread grid component: cell borders (one line style for each side).
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace FarPoint.Win
{
    /// <summary>
    /// Cell borders: a color, width and dash style for each side, combined in a ComplexBorder that
    /// a Cell's Border holds.
    /// </summary>
    public interface IBorder
    {
    }

    public class ComplexBorderSide
    {
        public ComplexBorderSide(Color color, int width, DashStyle style)
        {
            Color = color;
            Width = width;
            Style = style;
        }

        public Color Color { get; private set; }
        public int Width { get; private set; }
        public DashStyle Style { get; private set; }
    }

    public class ComplexBorder : IBorder
    {
        public ComplexBorder(ComplexBorderSide left, ComplexBorderSide top, ComplexBorderSide right, ComplexBorderSide bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public ComplexBorderSide Left { get; private set; }
        public ComplexBorderSide Top { get; private set; }
        public ComplexBorderSide Right { get; private set; }
        public ComplexBorderSide Bottom { get; private set; }
    }
}
