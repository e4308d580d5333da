/*
 * Tests for the numeric tools: integrating a parsed tree, solving one or two equations, Gaussian
 * elimination, least-squares parabola fitting, table interpolation through the interp and deriv
 * formula functions, and drawing diagrams checked by pixel sampling. The approx and interp
 * functions read Calculator.app and Calculator.it, so the tests assign these statics and rely on
 * CalcTest to clear them.
 */
using System;
using System.Drawing;
using CalculatorCoreModule;
using Xunit;

namespace Tests
{
    public class NumToolsTests : CalcTest
    {
        [Fact]
        public void IntegratesOverInterval()
        {
            Integral integral = new Integral(Formula.ParseString("x^2"));
            // A greater than B is refused, and the same object still accepts a valid interval
            // afterwards.
            Assert.False(integral.SetInterval(3, 0));
            Assert.True(integral.SetInterval(0, 3));
            // The integral of x^2 on [0;3] is 27/3 = 9; six digits are checked.
            Assert.Equal(9, integral.GetIntegral(), 6);
            Assert.True(integral.SetInterval(2, 2.001));
            // Even a very short interval must hold ten digits: (2.001^3 - 8)/3 ≈ 0.004002.
            Assert.Equal((Math.Pow(2.001, 3) - 8) / 3, integral.GetIntegral(), 10);
        }

        [Fact]
        public void SolvesSystemOfTwo()
        {
            EqSystem eq = new EqSystem(Formula.ParseString("x^2+y^2-25"), Formula.ParseString("x-y-1"), 1E-8);
            // The circle x^2+y^2=25 and the line x-y=1 meet at (4;3) and (-3;-4); starting from
            // (3;2) the expected result is (4;3).
            Vector v = eq.Solve(new Vector(3, 2));
            Assert.Equal(4, v.x, 6);
            Assert.Equal(3, v.y, 6);
            Assert.True(eq.counter > 0);
            eq = new EqSystem(Formula.ParseString("sqrt(x)+y-3"), Formula.ParseString("x-y-1"), 1E-8);
            // Starting at negative x, where sqrt is undefined, the result is NaN instead of an
            // exception.
            Assert.True(double.IsNaN(eq.Solve(new Vector(-5, 0)).x));
        }

        [Fact]
        public void SolvesOneEquation()
        {
            EqSystem eq = new EqSystem(Formula.ParseString("x^2-2"), null, 1E-8);
            eq.OneEquation = true;
            Assert.Equal(Math.Sqrt(2), eq.Solve(new Vector(1, 0)).x, 6);
            eq = new EqSystem(Formula.ParseString("arctan(x)"), null, 1E-8);
            eq.OneEquation = true;
            // From x=2 the test expects an infinite x instead of the root 0.
            Assert.True(double.IsInfinity(eq.Solve(new Vector(2, 0)).x));
        }

        [Fact]
        public void SolvesLinearSystem()
        {
            LinearSystem ls = new LinearSystem(3);
            // The first row has a zero in column 0. The solution (1;2;3) checks: 4+3=7, 1+2+3=6,
            // 2+2+9=13.
            double[,] a = { { 0, 2, 1 }, { 1, 1, 1 }, { 2, 1, 3 } };
            ls.a = a;
            ls.b = new double[] { 7, 6, 13 };
            Assert.True(ls.Gauss());
            Assert.Equal(new double[] { 1, 2, 3 }, ls.x);
        }

        [Fact]
        public void RefusesSingularLinearSystem()
        {
            LinearSystem ls = new LinearSystem(2);
            ls.x = new double[] { 5, 5 };
            // The second row is twice the first, so the matrix is singular; Gauss returns false
            // and x goes from the preset 5s to zeros.
            ls.a[0, 0] = 1; ls.a[0, 1] = 2; ls.a[1, 0] = 2; ls.a[1, 1] = 4;
            ls.b[0] = 1; ls.b[1] = 1;
            Assert.False(ls.Gauss());
            Assert.Equal(new double[] { 0, 0 }, ls.x);
        }

        [Fact]
        public void ApproximatesByParabola()
        {
            Approx app = new Approx(5);
            for (int i = 0; i < 5; i++)
            {
                app.x[i] = i;
                // The points lie exactly on 2x^2-3x+1, so the fit returns these coefficients with
                // zero error er.
                app.y[i] = 2 * i * i - 3 * i + 1;
            }
            app.GetParab();
            Assert.Equal(2, app.a, 8);
            Assert.Equal(-3, app.b, 8);
            Assert.Equal(1, app.c, 8);
            Assert.Equal(0, app.er, 8);
            Assert.Equal(1, app.k, 8);
            Assert.Equal(5, app.Deriv(2), 8);
            double r2 = 0;
            // Root solves 2x^2-3x+1 = 1, whose roots are 1.5 and 0.
            Assert.Equal(1.5, app.Root(1, ref r2), 8);
            Assert.Equal(0, r2, 8);
            // approx throws until Calculator.app holds a fit; after that approx(2) = 8-6+1 = 3.
            Assert.Equal("Не задан многочлен аппроксимации", Assert.Throws<Exception>(() => Eval("approx(2)")).Message);
            Calculator.app = app;
            Assert.Equal(3, Eval("approx(2)"), 8);
        }

        [Fact]
        public void CountsRootMeanSquareDeviation()
        {
            Approx app = new Approx(4);
            app.x = new double[] { 0, 1, 2, 3 };
            app.y = new double[] { 1, 0, 2, 1 };
            app.GetParab();
            Assert.Equal(0, app.a, 8);
            Assert.Equal(0.2, app.b, 8);
            Assert.Equal(0.7, app.c, 8);
            Assert.Equal(Math.Sqrt(0.45), app.er, 8);
        }

        [Fact]
        public void InterpolatesTable()
        {
            Assert.Equal("Не задана таблица интерполяции", Assert.Throws<Exception>(() => Eval("interp(1)")).Message);
            Inter it = new Inter(5);
            for (int i = 0; i < 5; i++)
            {
                it.x[i] = i;
                it.y[i] = i * i * i;
            }
            Calculator.it = it;
            // With InterpN = 2 the quadratic through three nodes does not reproduce the cube
            // exactly: 3.5^3 = 42.875, not 43.25.
            Calculator.InterpN = 2;
            // многочлен по узлам 2, 3, 4: 8 + 19(t-2) + 9(t-2)(t-3)
            Assert.Equal(43.25, Eval("interp(3,5)"), 8);
            // Derivative of that quadratic: 19 + 9((t-3)+(t-2)) at t=3.5 is 19 + 18 = 37.
            Assert.Equal(37, Eval("deriv(3,5)"), 8);
        }

        [Fact]
        public void DrawsDiagram()
        {
            Diagram d = new Diagram(10, 10, DiagramStyle.POLYGON);
            d.MinX = -10;
            d.MinY = -10;
            d.CurrentPen = new Pen(Color.Blue);
            d.AddPoint(-10, -10);
            d.AddPoint(10, 10);
            Bitmap bmp = Draw(d);
            // The line from (-10;-10) to (10;10) is expected to pass near (25;75), with y growing
            // downward on screen; black is expected at column 50 and row 50.
            Assert.True(Near(bmp, 25, 75, Color.Blue));
            Assert.True(Near(bmp, 50, 10, Color.Black));
            Assert.True(Near(bmp, 10, 50, Color.Black));

            d.Clear();
            d.style = DiagramStyle.POINTS;
            d.AddPoint(5, 5);
            bmp = Draw(d);
            // After Clear the line is gone, and only the single point is expected to show, near
            // (77;23).
            Assert.False(Near(bmp, 25, 75, Color.Blue));
            Assert.True(Near(bmp, 77, 23, Color.Black));
        }

        private static Bitmap Draw(Diagram d)
        {
            Bitmap bmp = new Bitmap(100, 100);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                // A new Bitmap starts transparent, so it is cleared to white first; otherwise the
                // colour checks would compare against transparent pixels.
                g.Clear(Color.White);
                d.Draw(g, new Rectangle(0, 0, 100, 100));
            }
            return bmp;
        }

        /// <summary>
        /// Есть ли цвет c в квадрате 3x3 вокруг точки (x; y): сглаживание и округление сдвигают линии на пиксель
        /// </summary>
        private static bool Near(Bitmap bmp, int x, int y, Color c)
        {
            // x and y must be at least 1 away from the edge, since GetPixel throws outside the
            // bitmap.
            for (int i = x - 1; i <= x + 1; i++)
                for (int j = y - 1; j <= y + 1; j++)
                    if (bmp.GetPixel(i, j).ToArgb() == c.ToArgb())
                        return true;
            return false;
        }
    }
}
