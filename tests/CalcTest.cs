/*
 * Resets the calculator's shared static state before each test: culture, angle mode, constants,
 * user functions and the interpolation and approximation slots. Eval parses and then evaluates a
 * formula in one call.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using CalculatorCoreModule;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Общее состояние калькулятора перед каждым тестом: культура ru-RU, радианы, пустые списки
    /// </summary>
    public abstract class CalcTest
    {
        /// <summary>
        /// The state is static, which is why the assembly attribute turns off parallel test runs.
        /// </summary>
        protected CalcTest()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            Formula.UseDegrees = false;
            Calculator.Constants.Clear();
            Calculator.UserFunctions = new List<USERFUNC>();
            Calculator.it = null;
            Calculator.app = null;
        }

        protected static double Eval(string text)
        {
            return Formula.CountFormula(Formula.ParseString(text));
        }
    }
}
