/*
 * Tests for the formula parser and evaluator: operator priority, unary minus, number literals, the
 * constant e, user constants and functions, degree mode and error messages. Tests that switch
 * degrees on or add to the shared lists rely on the reset in CalcTest.
 */
using System;
using CalculatorCoreModule;
using Xunit;

namespace Tests
{
    public class FormulaTests : CalcTest
    {
        [Fact]
        public void EvaluatesFormula()
        {
            // Traced: 2*7=14, minus sin(pi/2)=1 gives 13, plus log(8;2)=3 gives 16, plus 1E-5. The
            // semicolon separates arguments and the comma is the decimal mark.
            Assert.Equal(16.00001, Eval("2*(3+4)-sin(pi/2)+log(8;2)+1E-5"), 10);
            Assert.Equal(-1.5, Eval("-(2,5-1)"), 10);
            Assert.Equal(1.2, Eval("1+2e-1"), 10);
        }

        [Fact]
        public void RefusesBadFormula()
        {
            Assert.Equal("Неверное выражение", Assert.Throws<Exception>(() => Eval("")).Message);
            Assert.Equal("Неверное выражение", Assert.Throws<Exception>(() => Eval("()")).Message);
            Assert.Equal("Ошибка в формуле:Не найдена закрывающая скобка", Assert.Throws<Exception>(() => Eval("(1+2")).Message);
        }

        [Fact]
        public void ReadsE()
        {
            Assert.Equal(Math.E, Eval("e"), 10);
            Assert.Equal(2 * Math.E, Eval("2*e"), 10);
            Assert.Equal(1, Eval("ln(e)"), 10);
        }

        [Fact]
        public void KeepsPriorityInOneArgument()
        {
            Assert.Equal(Math.Sin(7), Eval("sin(1+2*3)"), 10);
            // Subtraction must group left to right: (1-2)-3 = -4, whereas 1-(2-3) would give 2.
            Assert.Equal(Math.Sin(-4), Eval("sin(1-2-3)"), 10);
        }

        [Fact]
        public void KeepsLeadingMinusOfProduct()
        {
            Assert.Equal(-6, Eval("-2*3"), 10);
            Assert.Equal(-6, Eval("-(1+2)*2"), 10);
            Assert.Equal(-0.5, Eval("-2/4"), 10);
            Assert.Equal(-2 * Math.Sin(1), Eval("-sin(1)*2"), 10);
        }

        [Fact]
        public void KeepsPriorityInLastTerm()
        {
            // Power binds before product and product before sum: 3^2=9, 2*9=18, 1+18=19.
            Assert.Equal(19, Eval("1+2*3^2"), 10);
            // Division runs left to right: 2*3=6, 6/2=3, 3/8=0.375, plus 1.
            Assert.Equal(1.375, Eval("1+2*3/2/8"), 10);
            // CountFunction binds x=2 and y=3: 3^2=9, 2*9=18, 1-18=-17.
            Assert.Equal(-17, Formula.CountFunction(Formula.ParseString("1-x*y^2"), 2, 3), 10);
        }

        [Fact]
        public void ReadsNumberLiteral()
        {
            double v;
            Assert.True(Formula.ParseNumericString("2,5", out v));
            Assert.Equal(2.5, v);
            Assert.True(Formula.ParseNumericString("12°30′15″", out v));
            // Outside degree mode a degree-minute-second literal is returned in radians; 12°30′15″
            // is about 12.5042 degrees.
            Assert.Equal(Calculator.DegToRadian(12 + 30 / 60.0 + 15 / 3600.0), v, 10);
            Formula.UseDegrees = true;
            Assert.True(Formula.ParseNumericString("12°30′15″", out v));
            Assert.Equal(12 + 30 / 60.0 + 15 / 3600.0, v, 10);
            Assert.True(Formula.ParseNumericString("-12°30′15″", out v));
            Assert.Equal(-(12 + 30 / 60.0 + 15 / 3600.0), v, 10);
        }

        [Fact]
        public void UsesDegrees()
        {
            Formula.UseDegrees = true;
            // Degree mode changes trigonometric functions and their inverses but not hyperbolic
            // ones, also inside a user function.
            Assert.Equal(0.5, Eval("sin(30)"), 10);
            Assert.Equal(30, Eval("arcsin(0,5)"), 10);
            Assert.Equal(Math.Sinh(1), Eval("sinh(1)"), 10);
            Assert.Equal(Math.Cosh(1), new USERFUNC("ch", "cosh(x)").GetValue(1, 0), 10);
        }

        [Fact]
        public void ReadsUserConstant()
        {
            Calculator.Constants.Add(new Constant("g", 9.81, "ускорение свободного падения"));
            Assert.Equal(19.62, Eval("2*g"), 10);
            Assert.False(Constant.CheckName("pi"));
            Assert.False(Constant.CheckName("g"));
            Assert.True(Constant.CheckName("h"));
        }

        [Fact]
        public void CallsUserFunction()
        {
            USERFUNC f = new USERFUNC("f", "x*y+1");
            Assert.Equal(7, f.GetValue(2, 3));
            Calculator.UserFunctions.Add(f);
            Assert.Equal(7, Eval("f(2;3)"));
            // f(2) gives 1 = 2*y+1 only with y = 0, so a missing second argument counts as zero.
            Assert.Equal(1, Eval("f(2)"));
            Assert.Equal("Unknown function!", Assert.Throws<Exception>(() => Eval("q(1)")).Message);
        }

        [Fact]
        public void SplitsArgumentsAtTopLevel()
        {
            Calculator.UserFunctions.Add(new USERFUNC("hyp", "sqrt(x^2+y^2)"));
            Calculator.UserFunctions.Add(new USERFUNC("sq", "x*x"));
            Assert.Equal(25, Eval("sq(hyp(3;4))"), 10);
            // The semicolon inside the nested call must not split the outer list: hyp(3;4)=5, so
            // sq gives 25 and log of 5 to base 5 gives 1.
            Assert.Equal(1, Eval("log(hyp(3;4);5)"), 10);
        }

        [Fact]
        public void CountsFunctionOfXAndY()
        {
            Assert.Equal(10, Formula.CountFunction(Formula.ParseString("x^2+y"), 3, 1), 10);
        }

        [Fact]
        public void Converts()
        {
            double mant, ord;
            Assert.Equal(180, Calculator.RadianToDeg(Math.PI), 10);
            Assert.Equal(Math.PI, Calculator.DegToRadian(180), 10);
            // 4500 = 4.5 × 10^3, so the mantissa is 4.5 and the order is 3.
            Calculator.ToStandardFormat(4500, out mant, out ord);
            Assert.Equal(4.5, mant, 10);
            Assert.Equal(3, ord);
        }
    }
}
