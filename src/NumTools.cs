using System;
using System.Windows.Forms;

namespace CalculatorCoreModule
{
    /// <summary>
    /// Структура, хранящая двумерный вектор
    /// </summary>
    public struct Vector
    {
        /// <summary>
        /// Координата x
        /// </summary>
        public double x;
        /// <summary>
        /// Координата y
        /// </summary>
        public double y;

        /// <summary>
        /// Конструктор для инициализации
        /// </summary>
        /// <param name="_x">Координата x</param>
        /// <param name="_y">Координата y</param>
        public Vector(double _x, double _y)
        {
            x = _x;
            y = _y;
        }
    }

    /// <summary>
    /// Класс - решатель системы нелинейных уравнений методом Ньютона
    /// </summary>
    public class EqSystem
    {
        /// <summary>
        /// Шаг, аргумент для вычисления производной
        /// </summary>
        public const double h = 0.05;
        /// <summary>
        /// Желаемая точность
        /// </summary>
        public double prec;
        /// <summary>
        /// Вернет количество итераций для расчета
        /// </summary>
        public int counter;
        /// <summary>
        /// True - одно уравнение, False - система
        /// </summary>
        public bool OneEquation;
        /// <summary>
        /// Дерево первого уравнения
        /// </summary>
        public TreeElement func_f;
        /// <summary>
        /// Дерево второго уравнения
        /// </summary>
        public TreeElement func_g;

        /// <summary>
        /// Конструктор для класса с двумя уравнениями
        /// </summary>
        /// <param name="f">Дерево первого уравнения</param>
        /// <param name="g">Дерево второго уравнения</param>
        /// <param name="_p">Желаемая точность</param>
        public EqSystem(TreeElement f, TreeElement g, double _p)
        { func_f = f; func_g = g; prec = _p; OneEquation = false; }

        /// <summary>
        /// Вычисляет значение Первой функции системы, соответсвтующей вектору
        /// </summary>
        /// <param name="v">Вектор аргументов</param>
        /// <returns>Значение</returns>
        public double f(Vector v)
        {
            double x = v.x, y = v.y;
            return Formula.CountFunction(func_f, x, y);
        }

        /// <summary>
        /// Вычисляет значение Второй функции системы, соответсвтующей вектору
        /// </summary>
        /// <param name="v">Вектор аргументов</param>
        /// <returns>Значение</returns>
        public double g(Vector v)
        {
            double x = v.x, y = v.y;
            return Formula.CountFunction(func_g, x, y);
        }

        //частные производные

        public double fx(Vector v)
        {
            double x = v.x, y = v.y;
            // This is a forward difference with step h = 0.05, so the derivative error is of order
            // h.
            return (Formula.CountFunction(func_f, x + h, y) - Formula.CountFunction(func_f, x, y)) / h;
        }

        public double fy(Vector v)
        {
            double x = v.x, y = v.y;
            return (Formula.CountFunction(func_f, x, y + h) - Formula.CountFunction(func_f, x, y)) / h;
        }

        public double gx(Vector v)
        {
            double x = v.x, y = v.y;
            return (Formula.CountFunction(func_g, x + h, y) - Formula.CountFunction(func_g, x, y)) / h;
        }

        public double gy(Vector v)
        {
            double x = v.x, y = v.y;
            return (Formula.CountFunction(func_g, x, y + h) - Formula.CountFunction(func_g, x, y)) / h;
        }

        /// <summary>
        /// Решает систему методом Ньютона
        /// </summary>
        /// <param name="xs">Вектор с начальными приближениями</param>
        /// <returns>Вектор найденного решения</returns>
        public Vector Solve(Vector xs)
        {
            LinearSystem s = new LinearSystem(2);
            Vector X = xs;
            double dx = 0, dy = 0;
            // Only the system branch increments counter; the single-equation branch leaves it at
            // zero.
            counter = 0;
            if (OneEquation)
            {
                do
                {
                    // This is a Newton step on x alone, and y keeps its starting value. If fx is
                    // zero, the step becomes infinity or NaN.
                    dx = -f(X) / fx(X);
                    // The loop stops when the step is smaller than prec, so the returned x does
                    // not include that last small step. It also stops when x is no longer finite
                    // (zero derivative or divergence), and that NaN or infinity is returned.
                    if (Math.Abs(dx) < prec) break;
                    X.x = X.x + dx;
                }
                while (!double.IsNaN(X.x) && !double.IsInfinity(X.x));
                return X;
            }
            do
            {
                // These rows form the Jacobian built from forward-difference partial derivatives.
                s.a[0, 0] = fx(X); s.a[0, 1] = fy(X);
                s.a[1, 0] = gx(X); s.a[1, 1] = gy(X);

                // The right side holds negated residuals, so the solution is the correction that
                // is added to X.
                s.b[0] = -f(X);
                s.b[1] = -g(X);

                bool solved = s.Gauss();
                // After the message s.x holds zeros, so the check below stops the loop at X.
                if (!solved) MessageBox.Show("Не возможно найти решение");

                dx = s.x[0];
                dy = s.x[1];
                // The loop stops when both components of the correction are below prec, or when
                // X is no longer finite, and that NaN or infinity is returned.
                if (Math.Abs(dx) < prec && Math.Abs(dy) < prec) break;
                X.x = X.x + dx;
                X.y = X.y + dy;
                counter++;
            }
            while (!double.IsNaN(X.x + X.y) && !double.IsInfinity(X.x + X.y));
            return X;
        }
    }

    /// <summary>
    /// Класс - решатель системы линейных уравнений a*x = b методом Гаусса
    /// </summary>
    public class LinearSystem
    {
        /// <summary>
        /// Матрица коэффициентов
        /// </summary>
        public double[,] a;
        /// <summary>
        /// Столбец свободных членов
        /// </summary>
        public double[] b;
        /// <summary>
        /// Вернет решение
        /// </summary>
        public double[] x;

        /// <summary>
        /// Конструктор по порядку системы
        /// </summary>
        /// <param name="n">Количество неизвестных</param>
        public LinearSystem(int n)
        {
            a = new double[n, n];
            b = new double[n];
            x = new double[n];
        }

        /// <summary>
        /// Решает систему методом Гаусса с выбором главного элемента (a и b при этом меняются)
        /// </summary>
        /// <returns>True - решение найдено, False - матрица вырождена (x остается нулевым)</returns>
        public bool Gauss()
        {
            int n = b.Length;
            x = new double[n];
            for (int k = 0; k < n; k++)
            {
                // главный элемент столбца
                int m = k;
                for (int i = k + 1; i < n; i++)
                    if (Math.Abs(a[i, k]) > Math.Abs(a[m, k]))
                        m = i;
                if (a[m, k] == 0)
                    return false;
                for (int j = 0; j < n; j++)
                {
                    double t = a[k, j]; a[k, j] = a[m, j]; a[m, j] = t;
                }
                double tb = b[k]; b[k] = b[m]; b[m] = tb;
                // исключение неизвестной из нижних строк
                for (int i = k + 1; i < n; i++)
                {
                    double q = a[i, k] / a[k, k];
                    for (int j = k; j < n; j++)
                        a[i, j] -= q * a[k, j];
                    b[i] -= q * b[k];
                }
            }
            // обратный ход
            for (int i = n - 1; i >= 0; i--)
            {
                double s = b[i];
                for (int j = i + 1; j < n; j++)
                    s -= a[i, j] * x[j];
                x[i] = s / a[i, i];
            }
            return true;
        }
    }
}
