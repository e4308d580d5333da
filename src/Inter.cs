using System;

namespace CalculatorCoreModule
{
    /// <summary>
    /// Класс интерполяции функции, заданной таблицей (многочлен Лагранжа)
    /// </summary>
    public class Inter
    {
        /// <summary>
        /// Массивы узлов интерполяции (x по возрастанию)
        /// </summary>
        public double[] x, y;
        /// <summary>
        /// Количество узлов
        /// </summary>
        public int CountPoints;

        /// <summary>
        /// Конструктор по количеству узлов
        /// </summary>
        /// <param name="c">Количество узлов</param>
        public Inter(int c)
        {
            CountPoints = c;
            x = new double[c];
            y = new double[c];
        }

        /// <summary>
        /// Номер первого из m узлов подряд, ближайших к точке t
        /// </summary>
        private int First(double t, int m)
        {
            int k = 0;
            while (k + m < CountPoints && t - x[k] > x[k + m] - t)
                k++;
            return k;
        }

        /// <summary>
        /// Значение в точке t многочлена степени n по n+1 ближайшим узлам
        /// </summary>
        /// <param name="t">Точка</param>
        /// <param name="n">Степень многочлена</param>
        /// <returns>Значение</returns>
        public double Interpol(double t, int n)
        {
            int m = Math.Min(n + 1, CountPoints), k = First(t, m);
            double s = 0;
            for (int i = k; i < k + m; i++)
            {
                double p = y[i];
                for (int j = k; j < k + m; j++)
                    if (j != i)
                        p *= (t - x[j]) / (x[i] - x[j]);
                s += p;
            }
            return s;
        }

        /// <summary>
        /// Производная в точке t многочлена степени n по n+1 ближайшим узлам
        /// </summary>
        /// <param name="t">Точка</param>
        /// <param name="n">Степень многочлена</param>
        /// <returns>Значение производной</returns>
        public double Proizv(double t, int n)
        {
            int m = Math.Min(n + 1, CountPoints), k = First(t, m);
            double s = 0;
            for (int i = k; i < k + m; i++)
                for (int l = k; l < k + m; l++)
                    if (l != i)
                    {
                        // производная множителя (t - x[l]) / (x[i] - x[l]), остальные множители без изменений
                        double p = y[i] / (x[i] - x[l]);
                        for (int j = k; j < k + m; j++)
                            if (j != i && j != l)
                                p *= (t - x[j]) / (x[i] - x[j]);
                        s += p;
                    }
            return s;
        }
    }
}
