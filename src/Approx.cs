using System;
using System.Linq;

namespace CalculatorCoreModule
{
    /// <summary>
    /// Класс аппроксимации функции параболой
    /// </summary>
    public class Approx
    {
        /// <summary>
        /// Массивы частных точек
        /// </summary>
        public double[] x, y;
        /// <summary>
        /// Количество частных точек
        /// </summary>
        public int CountPoints;
        /// <summary>
        /// Коэффициенты параболы a*t^2 + b*t + c
        /// </summary>
        public double a, b, c;
        /// <summary>
        /// Среднеквадратичное отклонение
        /// </summary>
        public double er;
        /// <summary>
        /// Коэффициент детерминированности
        /// </summary>
        public double k;

        /// <summary>
        /// Конструктор по количеству частных точек
        /// </summary>
        /// <param name="c">Количество частных точек</param>
        public Approx(int c)
        {
            CountPoints = c;
            x = new double[c];
            y = new double[c];
        }

        /// <summary>
        /// Ищет оптимальную параболу
        /// </summary>
        public void GetParab()
        {
            double s, f, g2, g3, g4, f1, f2;
            double y_av;
            // The fit solves the three least-squares normal equations as a 3x3 linear system whose
            // unknowns are c, b and a.
            LinearSystem ls = new LinearSystem(3);

            //выбор параболы для аппроксимации
            s = f = g2 = g3 = g4 = f1 = f2 = 0;
            // These are the power sums of x up to the fourth and the sums of y times x^0, x^1 and
            // x^2; every normal-equation entry comes from them.
            for (int i = 0; i < CountPoints; i++)
            {
                s += x[i];
                g2 += x[i] * x[i];
                g3 += Math.Pow(x[i], 3);
                g4 += Math.Pow(x[i], 4);
                f1 += y[i];
                f2 += y[i] * x[i];
                f += y[i] * x[i] * x[i];
            }

            // Entry [j, m] is the sum of x^(j+m), so the matrix is symmetric and its constant
            // diagonals repeat s, g2 and g3.
            ls.a[0, 0] = CountPoints;
            ls.a[0, 1] = s;
            ls.a[0, 2] = g2;
            ls.a[1, 0] = s;
            ls.a[1, 1] = g2;
            ls.a[1, 2] = g3;
            ls.a[2, 0] = g2;
            ls.a[2, 1] = g3;
            ls.a[2, 2] = g4;

            ls.b[0] = f1;
            ls.b[1] = f2;
            ls.b[2] = f;

            ls.Gauss();

            // The solution is ordered by ascending power: x[0] is the constant term and x[2] is
            // the square coefficient.
            this.a = ls.x[2];
            this.b = ls.x[1];
            this.c = ls.x[0];

            //среднеквадратичное отклонение (Ошибка)
            s = 0;
            for (int i = 0; i < CountPoints; i++)
            {
                s += Math.Pow((Value(x[i]) - y[i]), 2);
            }
            s /= CountPoints;
            er = Math.Sqrt(s);

            //коэффициент детермированности (насколько хорошо точки выбраны)
            y_av = y.Average();
            double sq1, sq2;
            sq1 = sq2 = 0;
            for (int i = 0; i < CountPoints; i++)
            {
                sq1 += Math.Pow(Value(x[i]) - y_av, 2);
                sq2 += Math.Pow(y[i] - y_av, 2);
            }
            // This is explained variation over total variation. A parabola through every point
            // gives exactly 1. If all y are equal, sq2 is zero and k becomes NaN or infinity.
            k = sq1 / sq2;
        }

        /// <summary>
        /// Значение искомой зависимости в точке t
        /// </summary>
        /// <param name="t">Точка</param>
        /// <returns>Значение</returns>
        public double Value(double t)
        {
            return (c + b * t + a * t * t);
        }

        /// <summary>
        /// Производная в точке t
        /// </summary>
        /// <param name="t">Точка</param>
        /// <returns>Значение производной</returns>
        public double Deriv(double t)
        {
            return (2 * a * t + b);
        }

        /// <summary>
        /// Ищет корни
        /// </summary>
        /// <param name="u">Значение функции, для которого ищутся корни</param>
        /// <param name="r2">Вернет второй корень</param>
        /// <returns>Первый корень</returns>
        public double Root(double u, ref double r2)
        {
            double D = 0;
            // This solves a*t^2 + b*t + (c - u) = 0. A negative D makes both roots NaN, and a zero
            // a gives infinity or NaN.
            D = b * b - 4 * a * (c - u);
            // When a > 0, the root with minus before the square root is the smaller one.
            r2 = (-b - Math.Sqrt(D)) / (2 * a);
            return ((-b + Math.Sqrt(D)) / (2 * a));
        }
    }
}
