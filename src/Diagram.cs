/*
 * Plots a point series inside a Graphics rectangle, as a connected line or as dots. AddPoint
 * stores PointF values in an ArrayList. Each Draw scales them from the public MinX..MaxX and
 * MinY..MaxY range to the rectangle's width and height, starting from the surface origin rather
 * than rc's position, and resets the transform afterwards. The constructor sets MaxX, MaxY and
 * MinX = 0, and MinY keeps its default of 0 unless set.
 */
using System.Collections;
using System.Drawing;

namespace CalculatorCoreModule
{
    public class Diagram     //График
    {
        protected ArrayList points;   // для хранения точек
        private Pen pen;
        // Вывод графика
        public void Draw(Graphics g, Rectangle rc)
        {
            int Width = rc.Width; int Height = rc.Height;
            float kx, ky;
            PointF focus = new PointF(0, 0);
            int i = 0;
            // Moving the origin to the bottom edge and flipping Y makes screen y grow upward, so
            // the mapping below needs no inversion.
            g.TranslateTransform(0, Height);
            g.ScaleTransform(1, -1);
            bool firstPoint = true;
            // The axes are drawn where data y = 0 and data x = 0 fall in the rectangle. With MinX
            // at 0, the vertical axis is the left edge.
            g.DrawLine(Pens.Black, 0, (-MinY * Height) / (MaxY - MinY), Width, (-MinY * Height) / (MaxY - MinY));
            g.DrawLine(Pens.Black, -MinX * Width / (MaxX - MinX), 0, -MinX * Width / (MaxX - MinX), Height);
            for (i = 0; i < points.Count; i++)
            {
                PointF pf = (PointF)points[i];

                // This is a linear map from the data range to pixels: with MinX 0, MaxX 10 and
                // width 200, x = 2.5 gives kx = 50.
                ky = (pf.Y - MinY) / (MaxY - MinY) * Height;                // координаты экранные
                kx = (pf.X - MinX) / (MaxX - MinX) * Width;
                if (firstPoint)
                {
                    // focus starts at the first point, so POLYGON's first segment has zero length
                    // and each later one joins the previous point.
                    focus = new PointF(kx, ky);
                    firstPoint = false;
                }
                switch (style)
                {
                    case DiagramStyle.POLYGON:
                        g.DrawLine(pen, focus, new PointF(kx, ky));
                        break;
                    case DiagramStyle.POINTS:
                        g.FillEllipse(Brushes.Black, kx, ky, 4, 4);
                        break;
                }
                focus.X = kx;
                focus.Y = ky;
            }
            g.ResetTransform();

        }
        public float MaxY;
        public float MaxX;
        public float MinX;
        public float MinY;
        public float maxY
        {
            get
            {
                return MaxY;
            }
            set
            {
                MaxY = value;
            }
        }
        public DiagramStyle style;
        public System.Drawing.Pen CurrentPen
        {
            get
            {
                return pen;
            }
            set
            {
                pen = value;
            }
        }

        public Diagram(float _MaxX, float _MaxY, DiagramStyle s)
        {
            MaxY = _MaxY; MaxX = _MaxX; MinX = 0; style = s;
            points = new ArrayList();
            pen = new Pen(Color.Red);
        }
        public void Clear()
        {
            points.Clear();
        }
        public void AddPoint(float x, float y)
        {
            points.Add(new PointF(x, y));
        }

        ~Diagram()
        {
            Clear();
        }

    }
}
