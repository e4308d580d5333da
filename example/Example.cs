/*
 * Parses the formula given on the command line, prints its value and, when two bounds follow, also
 * prints the integral of the same parsed tree over [A;B]. Any exception from parsing, evaluation
 * or number reading is printed and ends the program with exit code 1.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using CalculatorCoreModule;

namespace Example
{
    /// <summary>
    /// Пример: значение формулы и, если заданы A и B, интеграл по x на [A;B]
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            // Exactly one argument (the formula) or three (formula, A, B) are accepted; any other
            // count prints the usage line.
            if (args.Length != 1 && args.Length != 3)
            {
                Console.WriteLine("Использование: Example.exe \"ФОРМУЛА\" [A B]");
                return 1;
            }
            // Set before double.Parse, so A and B are read with a comma as the decimal mark, e.g.
            // "2,5".
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            Calculator.UserFunctions = new List<USERFUNC>();
            try
            {
                TreeElement tree = Formula.ParseString(args[0]);
                Console.WriteLine("Значение: " + Formula.CountFormula(tree));
                if (args.Length == 3)
                {
                    // The tree parsed above is reused as the integrand.
                    Integral integral = new Integral(tree);
                    if (integral.SetInterval(double.Parse(args[1]), double.Parse(args[2])))
                        Console.WriteLine("Интеграл: " + integral.GetIntegral());
                    else
                        Console.WriteLine("Неверный интервал: A больше B");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return 1;
            }
            return 0;
        }
    }
}
