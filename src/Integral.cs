using System;

namespace CalculatorCoreModule
{
    /// <summary>
    /// Класс вычисления численных интегралов (метод Симпсона, шаг не больше h = 0.001)
    /// </summary>
    public class Integral
    {
        /// <summary>
        /// Шаг
        /// </summary>
        public const double h = 0.001;
        /// <summary>
        /// Массив абсцисс
        /// </summary>
        public double[] x;
        /// <summary>
        /// Массив ординат
        /// </summary>
        public double[] y;
        /// <summary>
        /// Отрезки разбиения
        /// </summary>
        public int n;
        /// <summary>
        /// Левый конец интервала
        /// </summary>
        public double x1;
        /// <summary>
        /// Правый конец интервала
        /// </summary>
        public double x2;
        /// <summary>
        /// Дерево, соответсвующее заданной функции
        /// </summary>
        public TreeElement f;

        /// <summary>
        /// Вычисление функции в точке (интерфейс для метода Симпсона)
        /// </summary>
        /// <param name="t">Точка вычисления</param>
        /// <returns>Значение</returns>
        public double function(double t) { return Formula.CountFunction(f, t, 0); }

        /// <summary>
        /// Конструктор класса по заданному дереву функции
        /// </summary>
        /// <param name="fc">Корень дерева, соответсвующего функции</param>
        public Integral(TreeElement fc) { f = fc; }

        /// <summary>
        /// Функция заполнения интервала
        /// </summary>
        /// <param name="a">Левый конец</param>
        /// <param name="b">Правый конец</param>
        /// <returns>True - успешно, False - ошибка ввода</returns>
        public bool SetInterval(double a, double b)
        {
            // Equal ends are accepted and later give a zero integral.
            if (a > b) return false;
            x1 = a;
            x2 = b;
            return true;
        }

        /// <summary>
        /// Вычисляет интеграл (метод Симпсона)
        /// </summary>
        public double GetIntegral()
        {
            int i;
            double S = 0;
            // The step count is rounded up to an even number, since Simpson's rule takes steps in
            // pairs, and the step is shortened so that n steps fill [x1; x2] exactly. For
            // example, 0..1 gives 1000 steps of h.
            n = (int)Math.Ceiling((x2 - x1) / h);
            n += n % 2;
            double step = (x2 - x1) / n;
            x = new double[n + 1];
            y = new double[n + 1];
            x[0] = x1;
            y[0] = function(x1);
            for (i = 1; i <= n; ++i)
            {
                x[i] = x[i - 1] + step;
                y[i] = function(x[i]);
            }
            // This overwrites the accumulated node so that rounding drift from repeated addition
            // cannot shift the right end.
            x[n] = x2;
            y[n] = function(x2);
            for (i = 0; i <= n / 2- 1; ++i)
            {
                S += (step / 3) * (y[2 * i] + 4 * y[2 * i + 1] + y[2 + 2 * i]);
            }
            return S;
        }
    }
}
