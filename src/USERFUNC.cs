/*
 * Wraps a named user-defined function. The expression text is parsed into a tree once at
 * construction, and GetValue evaluates that tree with the given x and y.
 */
namespace CalculatorCoreModule
{
    public class USERFUNC
    {
        public string expr;
        public TreeElement f;
        public string name;
        public USERFUNC(string _name, string _expr)
        {
            name = _name;
            expr = _expr;
            f = Formula.ParseString(expr);
        }
        public double GetValue(double x, double y)
        {
            return Formula.CountFunction(f, x, y);
        }
    }
}
