/*
 * Holds the calculator's shared static state. That state is the list of user constants that
 * formula evaluation looks up by name, the interpolation and approximation objects, the
 * interpolation order and the user-defined functions, plus helpers for angle units.
 * Constant.CheckName vets a new constant name against that list.
 */
using System;
using System.Collections.Generic;

namespace CalculatorCoreModule
{
    public class Constant
    {
        public string name;
        public string descr;
        public double value;
        public Constant(string n, double v)
        {
            name = n; value = v; descr = "";
        }
        public Constant(string n, double v, string d)
        {
            name = n; value = v; descr = d;
        }
        /// <summary>
        /// Refuses the built-in names e and pi, an empty or single-space name, and any name already
        /// in Calculator.Constants. The comparison is exact and case-sensitive.
        /// </summary>
        public static bool CheckName(string s)
        {
            
            if (s == "e" || s == "pi")
                return false;
            if (s == "" || s==" ")
                return false;
            for (int i = 0; i < Calculator.Constants.Count; i++)
                if (Calculator.Constants[i].name == s)
                    return false;
            return true;
        }
    }

    public class Calculator
    {
        public static List<Constant> Constants = new List<Constant>();  // список определенных констант
        public static bool ArcFunction;
        public static bool HypFunction;
        public static double RadianToDeg(double AngleInRad)        // перевод радиан в градусы
        {
            return AngleInRad / Math.PI * 180;
        }
        public static double DegToRadian(double AngleInDegrees)   // и обратно
        {
            return AngleInDegrees / 180 * Math.PI;
        }
        /// <summary>
        /// Splits x into mantissa and power of ten. For example, 3250 gives floor(log10 3250) =
        /// floor(3.51) = 3, so mant is 3.25 and ord is 3.
        /// </summary>
        public static void ToStandardFormat(double x, out double mant, out double ord)  // перевод в стандартный вид
        {
            int power = (int)Math.Floor(Math.Log10(x));
            mant = x / Math.Pow(10, power);
            ord = power;
        }
        public static Inter it = null;
        public static Approx app = null;
        public static int InterpN = 2;
        public static List<USERFUNC> UserFunctions;
    }

}
