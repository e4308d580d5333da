/*
 * Turns formula text into a binary tree of TreeElement nodes and evaluates that tree. ParseString
 * splits on top-level '+' and '-', ParseString2 splits each term on top-level '*' and '/', and
 * ProcessString reads the remaining factor operand by operand, handling parentheses, numbers,
 * names, calls and '^'. Bracketed parts and call arguments go back up through ParseString.
 * Subtraction and division become '+' and '*' nodes over 'minus' and 'rev' function nodes.
 * CountFormula and CountFunction walk the tree, reading the shared UseDegrees flag and the
 * constants, tables and user functions held in Calculator; CountFunction also binds x and y.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;


namespace CalculatorCoreModule
{
    public class Formula
    {
        /// <summary>
        /// These are the degree, minute and second marks that ParseNumericString accepts in angle
        /// literals such as 12°30′15″, and that ProcessString keeps inside a number token.
        /// </summary>
        public const char chDegree = '°';               // оpределения для градусов
        public const char chMinute = '′';
        public const char chSecond = '″';

        /// <summary>
        /// When false, angle literals are converted to radians at parse time and sin, cos and tan
        /// take radians. When true, literals stay in degrees, sin, cos and tan convert their
        /// argument, and the arc functions return degrees. A tree parsed before the flag changes
        /// keeps the literal values of the old mode.
        /// </summary>
        public static bool UseDegrees;            // использовать градусы?
        /// <summary>
        /// Ranks binary operators: '^' gets 3, '*' and '/' get 2, '+' and '-' get 1, and any other
        /// character gets 0.
        /// </summary>
        public static int GetPriority(char c)
        {
            switch (c)
            {
                case '/': case '*':
                    return 2;     
                case '+': case '-':
                    return 1;    
                case '^':
                    return 3;   
                default:
                    return 0;     
            }
        }

        /// <summary>
        /// Returns true with the value when the whole string is a number. It tries double.TryParse
        /// under the current culture first, then a manual scan that accepts a leading '-', digits,
        /// 'E', 'e', ',' and spaces, with degree, minute and second marks in that order. Any other
        /// character, a mark out of order, or a piece that does not parse gives false with val 0.
        /// </summary>
        public static bool ParseNumericString(String str, out double val)       // парсинг числовой константы
        {
            double _val = 0, min = 0, sec = 0;
            bool d;
            int i, dos = 0;
            char c;
            bool atStart = true;
            String s = "";
            // A plain number accepted here returns at once, so it never gets the radian conversion
            // applied at the end.
            d = double.TryParse(str, out _val);         // попытка преобразовать число
            if (d)
            {
                val = _val;
                return true;
            }
            for (i = 0; i < str.Length; i++)        // поиск констант
            {
                c = str[i];
                // A '-' counts as a sign only before any digit. A later '-' falls through to the
                // final branch and fails the parse.
                if ((c == '-') && (atStart != false))
                {
                    atStart = false; s = s + c;
                }
                else

                    if (Char.IsDigit(c) || c == 'E' || c == 'e' || c==',')   // собираем число из цифр
                {
                    atStart = false; s = s + c;
                }
                else
            if ((c == chDegree) && (dos == 0))
                {

                    // The digits gathered so far become the whole-degree part, and s is emptied so
                    // it can collect the minutes.
                    d = double.TryParse(s, out _val);
                    if (!d)
                    {
                        val = 0; return false;
                    }
                    dos++;
                    s = "";
                }
                else
                  if ((c == chMinute) && (dos == 1))
                {
                    // Minutes are accepted only right after the degree mark (dos 1) and seconds
                    // only after minutes (dos 2). A mark seen out of order ends in the last branch
                    // and fails.
                    d = double.TryParse(s, out min);
                    if (!d)
                    {
                        val = 0; return false;
                    }
                    dos++;
                    s = "";
                }
                else
                  if ((c == chSecond) && (dos == 2))
                {
                    d = double.TryParse(s, out sec);
                    if (!d)
                    {
                        val = 0; return false;
                    }
                    dos++;
                    s = "";
                }
                else
                      if (c!=' ')
                {
                    // Any character other than a space ends the scan with failure. Spaces are
                    // skipped anywhere, so "12 ° 30 ′" parses like "12°30′", giving 12.5.
                    val = 0;
                    return false;
                }


            }
            if (s != "")
            {


                // Trailing digits count only when no marker was seen, so "12°30" keeps 12 and
                // drops the 30. Text that is no number, such as "e", is refused.
                if (dos == 0)
                    if (!double.TryParse(s, out _val))
                    {
                        val = 0; return false;
                    }
                s = "";
            }
            // Example: 12°30′15″ gives 12 + 30/60 + 15/3600 = 12.504166…, and a leading '-'
            // negates the minutes and seconds as well.
            if (str.Trim().IndexOf('-') == 0)
                _val = _val - min / 60.0 - sec / 3600.0;
            else
                _val = _val + min / 60.0 + sec / 3600.0;
            // Whatever reaches this point is converted when UseDegrees is false: 30° becomes 30 /
            // 180 * π ≈ 0.5236. An empty or all-space string also ends here and yields true with
            // 0.
            if (!UseDegrees)
                _val = Calculator.DegToRadian(_val);


            val = _val;
            return true;
        }


        /// <summary>
        /// Splits a term on '*' and '/' outside parentheses and folds the factors left into '*'
        /// nodes, wrapping each factor that follows a '/' in a 'rev' node. For example, "8/2/2"
        /// gives ((8 * rev 2) * rev 2) = 2. A whole-string number returns a constant at once, and a
        /// single factor goes to ProcessString.
        /// </summary>
        public static TreeElement ParseString2(String str)//разбираем выражение на подстроки разделенные умножением, делением
        {
            int i;
            char ch;
            String tmp = "";
            int cpos = 0;
            bool sign = false;
            List<TreeElement> _Elements = new List<TreeElement>();
            List<TreeElement> Elements = new List<TreeElement>();
            // Rev marks that the factor now being read followed a '/'.
            bool Rev = false;
            // K is the bracket depth inside the current factor; a separator counts only at depth
            // 0.
            int K = 0;
            TreeElement t = new TreeElement();
            Expression Mode = Expression.NONE;
            double val;
            TreeElement res = new TreeElement();
            res.l = null; res.r = null;
            if (ParseNumericString(str, out val))
            {
                res.type = ElementType.CONSTANT;
                res.Value = val;
                return res;
            }
            res.sign = '0';
            res.type = ElementType.OPERATOR;
            for (i = 0; i < str.Length; i++)
            {
                ch = str[i];
                // A factor starts only at a letter, digit or '(' and only while no operator is
                // pending; a '-' opens a factor only at index 0, and that factor's ParseString
                // applies it.
                if ((Char.IsLetter(ch) || Char.IsDigit(ch) || ch == '(' || (ch == '-' && i == 0)) && (Mode == Expression.NONE) && (!sign))
                {
                    Mode = Expression.OTHER;
                    tmp = "";
                    tmp = tmp + ch;
                    K = 0;
                    if (ch == '(')
                        K++;
                }
                else
                {
                    if (Mode == Expression.OTHER)
                    {
                        if (ch == '(')
                            K++;
                        if ((ch == '/') || (ch == '*'))
                            if (K == 0)
                            {

                                Mode = Expression.NONE;
                                if (!Rev)
                                {
                                    // Factors split off before the last go back through
                                    // ParseString, so a factor such as "(1+2)" or "2^3" is read
                                    // from the top again.
                                    t = ParseString(tmp);
                                }
                                else
                                {
                                    t = TreeElement.NewFunction("rev", ParseString(tmp), null);
                                    Rev = false;
                                }
                                _Elements.Add(t);
                                cpos++;
                                sign = true;
                            }
                        // tmp is reset when the next factor starts, so a separator appended here
                        // does not reach that factor.
                        tmp = tmp + ch;
                        if (ch == ')')
                            K--;
                    }
                }
                if (sign)
                {
                    if ((ch == '/') || (ch == '*'))
                    {
                        sign = false;
                        if (ch == '/')
                        {
                            Rev = true;
                        }
                    }
                }
            }
            if (Mode == Expression.OTHER)
            {

                if (!Rev)
                {
                    // The last factor goes straight to ProcessString, which handles '^', brackets,
                    // numbers, names and calls.
                    t = ProcessString(tmp);
                }
                else
                {
                    t = TreeElement.NewFunction("rev", ProcessString(tmp), null);
                    Rev = false;
                }

                _Elements.Add(t);
                cpos++;
            }
            // One factor means there is no top-level '*' or '/'. The whole string, with any
            // leading '-', is then read by ProcessString.
            if (cpos == 1)
                return ProcessString(str);

            // собираем получившийся результат в единое дерево
            res = _Elements[0];
            Elements.Add(res);
            // Each step makes a '*' node whose left child is the tree so far, so factors a, b and
            // c become ((a * b) * c). The last node built is the root.
            for (i = 1; i < _Elements.Count; i++)
            {
                res = new TreeElement();
                res.type = ElementType.OPERATOR;
                res.sign = '*';
                res.l = Elements[i - 1];
                res.r = _Elements[i];
                Elements.Add(res);
            }
            return (Elements[Elements.Count - 1]);
        }

        /// <summary>
        /// Entry point for a whole expression. Splits it on '+' and '-' outside parentheses, except
        /// a '-' inside an exponent, and folds the terms left into '+' nodes. A term after a binary
        /// '-' is wrapped in 'minus'. For example, "5-3-1" gives ((5 + minus 3) + minus 1) = 1.
        /// Throws on an empty string; a whole-string number returns one constant node.
        /// </summary>
        public static TreeElement ParseString(String str)//разбираем выражение на подстроки разделенные сложением, вычитанием
        {



            int i;
            char ch;
            String tmp = "";
            int cpos = 0;
            bool sign = false;
            List<TreeElement> _Elements = new List<TreeElement>();
            List<TreeElement> Elements = new List<TreeElement>();
            // Minus marks that the term now being read followed a binary '-'. SimpleMinus marks a
            // '-' seen before a term's first character.
            bool Minus = false;
            bool SimpleMinus = false;
            int K = 0;
            TreeElement t = new TreeElement();
            Expression Mode = Expression.NONE;
            double val;
            TreeElement res = new TreeElement();
            res.l = null; res.r = null;
            if (str == "")
                throw new Exception("Неверное выражение");
            if (ParseNumericString(str, out val))
            {
                res.type = ElementType.CONSTANT;
                res.Value = val; return res;
            }
            res.sign = '0';
            res.type = ElementType.OPERATOR;
            for (i = 0; i < str.Length; i++)
            {
                ch = str[i];
                // A '-' where a term should begin only sets a flag; the term starts at the next
                // letter, digit or '('. Both flags can apply to one term: "5--3" gives 5 +
                // minus(minus 3) = 8.
                if ((ch == '-') && (Mode == Expression.NONE) && (!sign))
                {
                    SimpleMinus = true;
                }
                if ((Char.IsLetter(ch) || Char.IsDigit(ch) || ch == '(') && (Mode == Expression.NONE) && (!sign))
                {
                    Mode = Expression.OTHER;
                    tmp = "";
                    tmp = tmp + ch;
                    K = 0;
                    if (ch == '(')
                        K++;
                }
                else
                {
                    if (Mode == Expression.OTHER)
                    {
                        if (ch == '(')
                            K++;


                        // A '-' right after 'E', or after 'e' that follows a digit, belongs to an
                        // exponent such as 1E-5 or 1e-5 and must not split terms. No term can
                        // start at index 0 with a '-', so str[i - 1] is always in range here.
                        if ((ch == '-') && (str[i - 1] == 'E' || (str[i - 1] == 'e' && i > 1 && Char.IsDigit(str[i - 2]))))
                        {
                            tmp = tmp + ch;
                            continue;
                        }
                        if ((ch == '+') || (ch == '-'))
                            if (K == 0)
                            {
                                Mode = Expression.NONE;
                                if (!Minus)
                                {
                                    // Each completed term recurses through ParseString. With no
                                    // top-level '+' or '-' inside, that call ends in ParseString2.
                                    t = ParseString(tmp);
                                }
                                else
                                {
                                    t = TreeElement.NewFunction("minus", ParseString(tmp), null);
                                    Minus = false;
                                }
                                if (SimpleMinus)
                                {
                                    _Elements.Add(TreeElement.NewFunction("minus", t, null));
                                    SimpleMinus = false;
                                }
                                else
                                {
                                    _Elements.Add(t);
                                }
                                cpos++;
                                sign = true;
                            }
                        tmp = tmp + ch;
                        if (ch == ')')
                            K--;
                    }
                }
                if (sign)
                {
                    if ((ch == '+') || (ch == '-'))
                    {

                        sign = false;
                        if (ch == '-')
                        {
                            // Minus stays set until the next term is finished, so only that term
                            // is negated.
                            Minus = true;
                        }
                    }
                }
            }
            if (Mode == Expression.OTHER)
            {
                // The last term keeps priority through ParseString when terms were split off
                // before it; a lone term would recurse without end there.
                if (!Minus)
                {
                    if (cpos > 0)
                        t = ParseString(tmp);
                    else
                        t = ProcessString(tmp);
                }
                else
                {
                    t = TreeElement.NewFunction("minus", ParseString(tmp), null);
                    Minus = false;
                }
                if (SimpleMinus)
                {
                    _Elements.Add(TreeElement.NewFunction("minus", t, null));
                    SimpleMinus = false;
                }
                else
                {
                    _Elements.Add(t);
                }
                cpos++;
            }
            // One term means there is no top-level '+' or '-'. The whole string, with any leading
            // '-', is re-read by ParseString2 instead of using _Elements.
            if (cpos == 1)
                return ParseString2(str);


            // собираем получившийся результат в единое дерево
            res = _Elements[0];
            Elements.Add(res);
            // This is the same left fold as in ParseString2 but with '+' nodes: terms a, minus b
            // and c give ((a + minus b) + c).
            for (i = 1; i < _Elements.Count; i++)
            {
                res = new TreeElement();
                res.type = ElementType.OPERATOR;
                res.sign = '+';
                res.l = Elements[i - 1];
                res.r = _Elements[i];
                Elements.Add(res);
            }
            return (Elements[Elements.Count - 1]);
        }



        /// <summary>
        /// Reads one factor left to right as a state machine. Mode tracks the operand position:
        /// LEFT for the first operand, MIDDLE awaiting an operator, RIGHT for the second operand,
        /// NEXT awaiting a second operator, and END after it. ExprMode tracks the token: BLOCK in
        /// brackets, NUMBER, ID for a name, and ARGS inside a call. The first two operands and
        /// their operator form node t. If a second operator follows, the text after it is parsed
        /// recursively as the right child, so "2^3^2" gives (2^3)^2 = 64.
        /// </summary>
        public static TreeElement ProcessString(string str)
        {
            char[] InString;
            int i;
            char ch;
            char o1 = '0', o2 = '0';
            int Curpos = 0;
            string tmp = "";
            Hand Mode = Hand.LEFT;
            int parentc = 0;
            double val;
            string Func = "";
            TreeElement res = new TreeElement();


            // argmode is 0 for a call's first argument and 1 after the ';'. StartArgs and NumArgs
            // give the start index and length of the current argument's text in InString.
            byte argmode = 0;
            int StartArgs = 0;
            int NumArgs = 0;
            Expression ExprMode = Expression.NONE;

            TreeElement lt = new TreeElement();
            TreeElement rt = new TreeElement();
            TreeElement t = new TreeElement();
            TreeElement arg1 = new TreeElement();
            TreeElement arg2 = new TreeElement();
            // UseMinus holds a '-' seen before an operand; the next finished operand is wrapped in
            // a 'minus' node.
            bool UseMinus = false;
            t.l = null; t.r = null;
            // As in the other parsers, text that ParseNumericString accepts becomes a single
            // constant node. That includes an empty or all-space string, which gives 0.
            if (ParseNumericString(str, out val))
            {
                t.type = ElementType.CONSTANT;
                t.Value = val; return t;
            }
            t.sign = '0';
            t.type = ElementType.OPERATOR;

            InString = str.ToCharArray();
            for (i = 0; i < str.Length; i++)
            {
                ch = InString[i];
                // Throws when a digit or letter arrives after an operand was closed in an earlier
                // step, as in "(1)2".
                if ((Mode == Hand.MIDDLE) || (Mode == Hand.NEXT))
                    if ((Char.IsDigit(ch))||(Char.IsLetter(ch)))
                        throw new System.Exception("Ошибка в формуле:Отсутсвует знак опреации");

                // An opening bracket outside any token starts a block, and its content is gathered
                // in tmp without the outer brackets.
                if (ch == '(' && ExprMode == Expression.NONE)
                {
                    ExprMode = Expression.BLOCK;
                    tmp = "";
                    continue;
                }
                if (ExprMode == Expression.BLOCK)
                {
                    // parentc counts nested brackets so that only the ')' matching the opening one
                    // closes the block. The block text is then parsed from the top by ParseString.
                    if (ch == '(')
                        parentc++;
                    if (ch == ')' && parentc == 0)
                    {
                        ExprMode = Expression.NONE;
                        switch (Mode)
                        {

                            case Hand.LEFT:
                                if (UseMinus)
                                {
                                    lt = TreeElement.NewFunction("minus", ParseString(tmp), null);
                                    UseMinus = false;
                                }
                                else
                                    lt = ParseString(tmp);
                                Mode = Hand.MIDDLE;
                                continue;
                            case Hand.RIGHT:
                                if (UseMinus)
                                {
                                    rt = TreeElement.NewFunction("minus", ParseString(tmp), null);
                                    UseMinus = false;
                                }
                                else
                                    rt = ParseString(tmp);
                                Mode = Hand.NEXT;
                                continue;
                        }
                    }
                    tmp = tmp + ch;
                    if (ch == ')' && parentc > 0)
                        parentc--;
                    continue;
                }

                if (Mode == Hand.LEFT || Mode == Hand.RIGHT)
                {
                    // A '-' before an operand that does not start with a digit, as in "-x" or
                    // "-(1+2)", becomes a pending 'minus'. A '-' before a digit instead becomes
                    // part of the number text below.
                    if (ExprMode == Expression.NONE && ch == '-'&&(!Char.IsDigit(InString[i + 1])))
                    {
                        UseMinus = true;
                        continue;
                    }
                }
                if (Mode == Hand.LEFT || Mode == Hand.RIGHT)
                {

                    if (ExprMode == Expression.NONE)
                        if (Char.IsDigit(ch) || ch == '-' || ch == ',')             // если текущий символ цифра или унарный минус, то это начало константы
                        {
                            ExprMode = Expression.NUMBER;
                            tmp = "";
                            tmp = tmp + ch;
                            continue;
                        }
                }
                if (ExprMode == Expression.NUMBER)
                {
                    // A number token continues over digits, ',', 'E', a '-' right after 'E', and
                    // the angle marks, so "1E-5" and "12°30′" each stay one token for NewConstant.
                    // Any other character ends the token without being consumed. It falls through
                    // to the checks below, so an operator right after a number is still taken as
                    // o1 or o2.
                    if (!Char.IsDigit(ch) && ch != ',' && ch != 'E' && !(ch == '-' && InString[i - 1] == 'E')
                        && (ch != chDegree) && (ch != chMinute) && (ch != chSecond))
                        {
                            ExprMode = Expression.NONE;
                            switch (Mode)
                            {

                                case Hand.LEFT:
                                    if (UseMinus)
                                    {
                                        lt = TreeElement.NewFunction("minus", TreeElement.NewConstant(tmp), null);
                                        UseMinus = false;
                                    }
                                    else
                                        lt = TreeElement.NewConstant(tmp);
                                    Mode = Hand.MIDDLE;
                                    break;
                                case Hand.RIGHT:


                                    if (UseMinus)
                                    {
                                        rt = TreeElement.NewFunction("minus", TreeElement.NewConstant(tmp), null);
                                        UseMinus = false;
                                    }
                                    else
                                        rt = TreeElement.NewConstant(tmp);
                                    Mode = Hand.NEXT;
                                    break;
                            }

                        }
                        else
                        {
                            tmp = tmp + ch;
                            continue;
                        }
                }
                if (Mode == Hand.LEFT || Mode == Hand.RIGHT)
                {

                    if (ExprMode == Expression.NONE)
                        if (Char.IsLetter(ch))
                        {
                            ExprMode = Expression.ID; tmp = ""; tmp = tmp + ch; continue;
                        }
                }

                if (ExprMode == Expression.ID)
                {
                    // A name runs over letters and digits. A '(' right after it turns the name
                    // into a call; any other character makes it a variable and falls through, as
                    // in the number case.
                    if (Char.IsLetter(ch) || Char.IsDigit(ch))
                    {
                        tmp = tmp + ch;
                        continue;
                    }
                    else
                    {

                        if (ch == '(')
                        {
                            // The argument text starts after the '('. parentc is reset because it
                            // also tracks the call's bracket depth.
                            ExprMode = Expression.ARGS;
                            Func = tmp;
                            tmp = "";
                            argmode = 0;
                            StartArgs = i + 1;
                            NumArgs = 0;
                            parentc = 0;
                            continue;


                        }

                        Func = tmp;
                        ExprMode = Expression.NONE;
                        switch (Mode)
                        {
                            case Hand.LEFT:
                                if (UseMinus)
                                {
                                    lt = TreeElement.NewFunction("minus", TreeElement.NewVariable(Func), null);
                                    UseMinus = false;
                                }
                                else
                                    lt = TreeElement.NewVariable(Func);
                                Mode = Hand.MIDDLE;
                                break;
                            case Hand.RIGHT:
                                if (UseMinus)
                                {
                                    rt = TreeElement.NewFunction("minus", TreeElement.NewVariable(Func), null);
                                    UseMinus = false;
                                }
                                else
                                    rt = TreeElement.NewVariable(Func);
                                Mode = Hand.NEXT;
                                break;
                        }
                    }
                }


                if (ExprMode == Expression.ARGS)
                {
                    // Only the first top-level ';' separates arguments, so a call has at most two
                    // arguments, stored in arg1 and arg2.
                    if ((ch == ';') && (argmode == 0) && (parentc == 0))
                    {
                        // Arguments go through ParseString, so each may be a full expression. An
                        // empty argument, as in "f(;2)", throws there.
                        arg1 = ParseString(new string(InString, StartArgs, NumArgs));
                        argmode = 1;
                        StartArgs = i + 1;
                        NumArgs = 0;
                        continue;

                    }
                    if (ch == '(')
                    {
                        parentc++;
                        NumArgs++;
                        continue;
                    }
                    if (ch == ')' && parentc == 0)
                    {
                        // With only one argument, arg2 stays the TreeElement created at the start
                        // of the method. For example, "log(8;2)" gives a 'log' node with arg1 8
                        // and arg2 2, which CountFormula evaluates to 3.
                        if (argmode == 0)
                            arg1 = ParseString(new string(InString, StartArgs, NumArgs));
                        else
                            arg2 = ParseString(new string(InString, StartArgs, NumArgs));
                        ExprMode = Expression.NONE;
                        switch (Mode)
                        {
                            case Hand.LEFT:
                                if (UseMinus)
                                {
                                    lt = TreeElement.NewFunction("minus", TreeElement.NewFunction(Func, arg1, arg2), null);
                                    UseMinus = false;
                                }
                                else
                                    lt = TreeElement.NewFunction(Func, arg1, arg2);
                                Mode = Hand.MIDDLE;
                                continue;
                            case Hand.RIGHT:
                                if (UseMinus)
                                {
                                    rt = TreeElement.NewFunction("minus", TreeElement.NewFunction(Func, arg1, arg2), null);
                                    UseMinus = false;
                                }
                                else
                                    rt = TreeElement.NewFunction(Func, arg1, arg2);
                                Mode = Hand.NEXT;
                                continue;
                        }
                    }
                    if (ch == ')' && parentc > 0)
                    {
                        parentc--;
                        NumArgs++;
                        continue;
                    }
                    // Every other character, including spaces and a ';' at depth above 0, only
                    // lengthens the current argument.
                    NumArgs++;
                    continue;

                }



                if ((ExprMode == Expression.NONE) && (Mode == Hand.MIDDLE))
                    if ((ch == '+') || (ch == '-') || (ch == '*') || (ch == '/') || (ch == '^'))
                    {
                        o1 = ch;
                        t.sign = ch;
                        Mode = Hand.RIGHT;
                        continue;
                    }
                if ((ExprMode == Expression.NONE) && (Mode == Hand.NEXT))
                    if ((ch == '+') || (ch == '-') || (ch == '*') || (ch == '/') || (ch == '^'))
                    {
                        // The second operator ends operand reading, and Curpos keeps its index for
                        // the recursive call below. In END mode the rest of the loop only tracks
                        // brackets, so an unclosed '(' later in the text still raises the error
                        // after the loop.
                        o2 = ch;
                        Curpos = i;
                        Mode = Hand.END;
                        continue;
                    }
            }
            if (ExprMode == Expression.BLOCK)
            {
                throw new System.Exception("Ошибка в формуле:Не найдена закрывающая скобка");
            }

            if (ExprMode == Expression.NUMBER)            // если после константы нет ничего больше, то это ее окончание
            {
                switch (Mode)
                {
                    case Hand.LEFT:                       // если мы ждем первый операнд..
                        lt = TreeElement.NewConstant(tmp);
                        Mode = Hand.MIDDLE;
                        break;
                    case Hand.RIGHT:                      // второй операнд..
                        rt = TreeElement.NewConstant(tmp);
                        Mode = Hand.END;
                        break;
                }
            }
            if (ExprMode == Expression.ID)           // если после идентификатора нет ничего больше, то это его окончание 
            {
                switch (Mode)
                {
                    case Hand.LEFT:
                        if (UseMinus)
                        {
                            lt = TreeElement.NewFunction("minus", TreeElement.NewVariable(tmp), null);
                            UseMinus = false;
                        }
                        else
                            lt = TreeElement.NewVariable(tmp);
                        Mode = Hand.MIDDLE;
                        break;
                    case Hand.RIGHT:
                        if (UseMinus)
                        {
                            rt = TreeElement.NewFunction("minus", TreeElement.NewVariable(tmp), null);
                            UseMinus = false;
                        }
                        else
                            rt = TreeElement.NewVariable(tmp);
                        Mode = Hand.END;
                        break;
                }
            }

            if (o2 == '0')    // если второй операции нет
            {
                // A lone operand with no operator is returned as is. Otherwise t is returned, and
                // rt may still be its default node if the formula ended right after the operator.
                if (o1=='0')
                    if (Mode == Hand.MIDDLE)
                {
                    return lt;
                }
                
                t.l = lt;
                t.r = rt;
                return t;
               
            }


            {
                // With a second operator the result is (lt o1 rt) o2 rest, where the rest after
                // Curpos is a new ProcessString call. So a^b^c^d becomes (a^b)^(c^d).
                t.l = lt; t.r = rt;

                res.type = ElementType.OPERATOR;
                res.l = t;
                res.r = ProcessString(new string(InString, Curpos + 1, str.Length - Curpos - 1));
                res.sign = o2;
                return res;
            }
        }
        /// <summary>
        /// Debug view of a tree: shows one message box per node in pre-order, an operator before
        /// its left and right subtrees, plus a warning box when an operator lacks a child.
        /// </summary>
        public static void DisplayFormula(TreeElement start)
        {
            switch (start.type)
            {
                case ElementType.OPERATOR: MessageBox.Show("OP " + start.sign); if (start.l == null || start.r == null) MessageBox.Show("WARNUING!"); DisplayFormula(start.l); DisplayFormula(start.r); break;
                case ElementType.CONSTANT: MessageBox.Show("CONST " + start.Value); break;
                case ElementType.VARIABLE: MessageBox.Show("VAR " + start.name); break;
                case ElementType.FUNCTION: MessageBox.Show("FUNC " + start.name); break;
            }
        }
        
        /// <summary>
        /// Evaluates a tree recursively, computing both children of an operator before combining
        /// them. Division and subtraction usually arrive as 'rev' and 'minus' nodes, but
        /// ProcessString's '-' and '/' operator nodes are handled too. An operator with any other
        /// sign, or a variable with an unknown name, yields 0; an unknown function name throws.
        /// </summary>
        public static double CountFormula(TreeElement f)//Подсчет значения выражения
        { 
            switch (f.type)
            {
                case ElementType.CONSTANT: // если это константа, вернуть величину
                    return f.Value;
                case ElementType.OPERATOR: // если оператор, вернуть в зависимости от типа операции
                    switch (f.sign)
                    {
                        case '+':
                            return CountFormula(f.l) + CountFormula(f.r);
                        case '-':
                            return CountFormula(f.l) - CountFormula(f.r);
                        case '*':
                            return CountFormula(f.l) * CountFormula(f.r);
                        case '/':
                            return CountFormula(f.l) / CountFormula(f.r);
                        case '^':
                            return Math.Pow(CountFormula(f.l), CountFormula(f.r));
                        case ',':
                            break;                        

                    }
                    break;
                case ElementType.FUNCTION:
                    if (f.name == "minus")
                        return -CountFormula(f.l);
                    // rev is the reciprocal that ParseString2 puts around each divisor. Under
                    // double arithmetic a zero divisor gives an infinity rather than an exception.
                    if (f.name == "rev")
                        return 1 / CountFormula(f.l);
                    if (f.name == "sin")                // функции
                    {
                        
                        // In degree mode the argument is converted to radians before Math.Sin. The
                        // hyperbolic functions below take no angle and are not converted.
                        if (UseDegrees)
                            return Math.Sin(Calculator.DegToRadian(CountFormula(f.l)));
                        else
                            return Math.Sin(CountFormula(f.l));
                    }
                    if (f.name == "cos")
                    {
                        if (UseDegrees)
                            return Math.Cos(Calculator.DegToRadian(CountFormula(f.l)));
                        else
                            return Math.Cos(CountFormula(f.l));
                    }
                    if (f.name == "tan")
                    {
                        if (UseDegrees)
                            return Math.Tan(Calculator.DegToRadian(CountFormula(f.l)));
                        else
                            return Math.Tan(CountFormula(f.l));
                    }
                    if (f.name == "sinh")
                    {
                        return Math.Sinh(CountFormula(f.l));
                    }
                    if (f.name == "cosh")
                    {
                        return Math.Cosh(CountFormula(f.l));
                    }
                    if (f.name == "tanh")
                    {
                        return Math.Tanh(CountFormula(f.l));
                    }
                    // Math returns radians, which are turned into degrees in degree mode:
                    // arcsin(0.5) gives about 0.5236, or 30 with UseDegrees.
                    if (f.name == "arcsin")
                    {
                        double rez;
                        rez = Math.Asin(CountFormula(f.l));
                        if (UseDegrees)
                            rez = Calculator.RadianToDeg(rez);
                        return rez;
                    }
                    if (f.name == "arccos")
                    {
                        double rez;
                        rez = Math.Acos(CountFormula(f.l));
                        if (UseDegrees)
                            rez = Calculator.RadianToDeg(rez);
                        return rez;
                    }
                    if (f.name == "arctan")
                    {
                        double rez;
                        rez = Math.Atan(CountFormula(f.l));
                        if (UseDegrees)
                            rez = Calculator.RadianToDeg(rez);
                        return rez;
                    }
                    if (f.name == "abs")
                    {
                        return Math.Abs(CountFormula(f.l));
                    }
                    if (f.name == "ln")
                    {
                        return Math.Log(CountFormula(f.l));
                    }
                    // The first argument is the value and the second is the base, as Math.Log(a,
                    // newBase) expects.
                    if (f.name == "log")
                    {
                        return Math.Log(CountFormula(f.l), CountFormula(f.r));
                    }
                    if (f.name == "sqrt")
                    {
                        return Math.Sqrt(CountFormula(f.l));
                    }
                    if (f.name == "exp")
                    {
                        return Math.Exp(CountFormula(f.l));
                    }
                    // interp and deriv read the table in Calculator.it and pass Calculator.InterpN
                    // as the second argument; approx uses Calculator.app. Each throws when its
                    // object has not been set.
                    if (f.name == "interp")
                    {
                        if (Calculator.it == null)
                            throw(new System.Exception("Не задана таблица интерполяции"));
                        return Calculator.it.Interpol(CountFormula(f.l), Calculator.InterpN);
                    }
                    if (f.name == "deriv")
                    {
                        if (Calculator.it == null)
                            throw (new System.Exception("Не задана таблица интерполяции"));
                        return Calculator.it.Proizv(CountFormula(f.l), Calculator.InterpN);
                    }
                    if (f.name == "approx")
                    {
                        if (Calculator.app == null)
                            throw (new System.Exception("Не задан многочлен аппроксимации"));
                        return Calculator.app.Value(CountFormula(f.l));
                    }
                    // Names not built in are looked up in Calculator.UserFunctions, and the first
                    // match gets the call's two arguments as x and y. The right child is evaluated
                    // even for a one-argument call.
                    for (int j = 0; j < Calculator.UserFunctions.Count; j++)    // если не найдено, проверить, может пользовательская
                        if (Calculator.UserFunctions[j].name == f.name)
                            return Calculator.UserFunctions[j].GetValue(CountFormula(f.l), CountFormula(f.r));
                        throw (new System.Exception("Unknown function!"));

                case ElementType.VARIABLE:  // если тип переменная
                    // An empty name gives 0. pi and e are fixed and checked before the user
                    // constants, which CheckName keeps from taking those names. A name found
                    // nowhere falls to the final return 0.
                    if (f.name == "")
                    {
                        return 0;
                    }
                    if (f.name == "pi")
                    {
                        return (Math.PI);
                    }
                    if (f.name == "e")
                    {
                        return (Math.E);
                    }

                    for (int i = 0; i < Calculator.Constants.Count; i++)
                        if (f.name == Calculator.Constants[i].name)
                            return Calculator.Constants[i].value;

                    break;
            }
            return 0;
        }
        /// <summary>
        /// x and y resolve to the arguments before Calculator.Constants is searched, so a constant
        /// named x or y is never read here. A nested user function call evaluates its own arguments
        /// with the current x and y.
        /// </summary>
        public static double CountFunction(TreeElement f, double x, double y)//считаем выражение для функции
            //Такой же принцип что и для countformula
        {
            switch (f.type)
            {
                case ElementType.CONSTANT:
                    return f.Value;
                case ElementType.OPERATOR:
                    switch (f.sign)
                    {
                        case '+':
                            return CountFunction(f.l, x, y) + CountFunction(f.r, x, y);
                        case '-':
                            return CountFunction(f.l, x, y) - CountFunction(f.r, x, y);
                        case '*':
                            return CountFunction(f.l, x, y) * CountFunction(f.r, x, y);
                        case '/':
                            return CountFunction(f.l, x, y) / CountFunction(f.r, x, y);
                        case '^':
                            return Math.Pow(CountFunction(f.l, x, y), CountFunction(f.r, x, y));
                        case ',':
                            break;

                    }
                    break;
                case ElementType.FUNCTION:
                    if (f.name == "minus")
                        return -CountFunction(f.l, x, y);
                    if (f.name == "rev")
                        return 1 / CountFunction(f.l, x, y);
                    if (f.name == "sin")
                    {
                        if (UseDegrees)
                            return Math.Sin(Calculator.DegToRadian(CountFunction(f.l, x, y)));
                        else
                            return Math.Sin(CountFunction(f.l, x, y));
                    }
                    if (f.name == "cos")
                    {
                        if (UseDegrees)
                            return Math.Cos(Calculator.DegToRadian(CountFunction(f.l, x, y)));
                        else
                            return Math.Cos(CountFunction(f.l, x, y));
                    }
                    if (f.name == "tan")
                    {
                        if (UseDegrees)
                            return Math.Tan(Calculator.DegToRadian(CountFunction(f.l, x, y)));
                        else
                            return Math.Tan(CountFunction(f.l, x, y));
                    }
                    if (f.name == "sinh")
                    {
                        return Math.Sinh(CountFunction(f.l, x, y));
                    }
                    if (f.name == "cosh")
                    {
                        return Math.Cosh(CountFunction(f.l, x, y));
                    }
                    if (f.name == "tanh")
                    {
                        return Math.Tanh(CountFunction(f.l, x, y));
                    }
                    if (f.name == "arcsin")
                    {
                        double rez;
                        rez = Math.Asin(CountFunction(f.l, x, y));
                        if (UseDegrees)
                            rez = Calculator.RadianToDeg(rez);
                        return rez;
                    }
                    if (f.name == "arccos")
                    {
                        double rez;
                        rez = Math.Acos(CountFunction(f.l, x, y));
                        if (UseDegrees)
                            rez = Calculator.RadianToDeg(rez);
                        return rez;
                    }
                    if (f.name == "arctan")
                    {
                        double rez;
                        rez = Math.Atan(CountFunction(f.l, x, y));
                        if (UseDegrees)
                            rez = Calculator.RadianToDeg(rez);
                        return rez;
                    }
                    if (f.name == "abs")
                    {
                        return Math.Abs(CountFunction(f.l, x, y));
                    }
                    if (f.name == "ln")
                    {
                        return Math.Log(CountFunction(f.l, x, y));
                    }
                    if (f.name == "log")
                    {
                        return Math.Log(CountFunction(f.l, x, y), CountFunction(f.r, x, y));
                    }
                    if (f.name == "sqrt")
                    {
                        return Math.Sqrt(CountFunction(f.l, x, y));
                    }
                    if (f.name == "exp")
                    {
                        return Math.Exp(CountFunction(f.l, x, y));
                    }
                    // The table and approximation are read when the tree is evaluated, so a user
                    // function using interp follows whatever Calculator.it holds at that moment,
                    // not when the function was defined.
                    if (f.name == "interp")
                    {
                        if (Calculator.it == null)
                            throw (new System.Exception("Не задана таблица интерполяции"));
                        return Calculator.it.Interpol(CountFunction(f.l, x, y), Calculator.InterpN);
                    }
                    if (f.name == "deriv")
                    {
                        if (Calculator.it == null)
                            throw (new System.Exception("Не задана таблица интерполяции"));
                        return Calculator.it.Proizv(CountFunction(f.l, x, y), Calculator.InterpN);
                    }
                    if (f.name == "approx")
                    {
                        if (Calculator.app == null)
                            throw (new System.Exception("Не задан многочлен аппроксимации"));
                        return Calculator.app.Value(CountFunction(f.l, x, y));
                    }
                    for (int j = 0; j < Calculator.UserFunctions.Count; j++)
                        if (Calculator.UserFunctions[j].name == f.name)
                            return Calculator.UserFunctions[j].GetValue(CountFunction(f.l, x, y), CountFunction(f.r, x, y));
                    throw (new System.Exception("Unknown function!"));

                case ElementType.VARIABLE:
                    if (f.name == "")
                    {
                        return 0;
                    }
                    if (f.name == "pi")
                    {
                        return (Math.PI);
                    }
                    if (f.name == "e")
                    {
                        return (Math.E);
                    }
                    if (f.name == "x")
                    {
                        return x;
                    }
                    if (f.name == "y")
                    {
                        return y;
                    }

                    for (int i = 0; i < Calculator.Constants.Count; i++)
                        if (f.name == Calculator.Constants[i].name)
                            return Calculator.Constants[i].value;

                    break;
            }
            return 0;
        }





    }
}
