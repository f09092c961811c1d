/*
 * Evaluates an arithmetic expression string to a double, with support for functions, constants,
 * factorials, a previous-answer variable and a variable x. Scan turns the stored expression into
 * one flat list that holds numbers and Token values, and adds the implicit multiplications along
 * the way. Parse then collapses parenthesised groups from the innermost outward with
 * CalcExpression, which first evaluates the functions through CalcFunctions and then reduces one
 * binary operator per pass in a fixed order. The token list, the last answer, the angle mode and
 * XValue are instance state that every evaluation shares. Set the expression first, then call
 * GetResult or GetResultAsString; each call clears the tokens and runs Scan before Parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Text;

namespace Raltefen
{
    public class ExpressionParser
    {
        /// <summary>
        /// Liset der Token, die vom Scanner-Algorithmus bestimmt werden.
        /// </summary>
        private List<object> tokens;

        /// <summary>
        /// Der zu parsende Ausdruck.
        /// </summary>
        private string expression;

        /// <summary>
        /// Gibt an, ob Radiants verwendet werden.
        /// </summary>
        private bool useRadiants;

        /// <summary>
        /// Das Ergebnis der letzten Berehung. (Ans-Variable)
        /// </summary>
        private double ansval;

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="ExpressionParser"/>-Klasse.
        /// </summary>
        public ExpressionParser()
        {
            // The token list holds boxed double values and Token values side by side. The
            // evaluation code tells them apart with "is double" checks and by comparing ToString()
            // names such as "Add" and "Sub".
            tokens = new List<object>();
            // With an empty expression, GetResult throws and GetResultAsString returns the error
            // message. This lasts until Expression is set.
            this.expression = string.Empty;
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="ExpressionParser"/>-Klasse anhand eines Ausdrucks.
        /// </summary>
        /// <param name="Expression">Der Ausdruck, der geparst werden soll.</param>
        public ExpressionParser(string Expression)
        {
            // Only the space character is removed. Tabs and other whitespace reach Scan and are
            // rejected there as unexpected tokens.
            expression = Expression.Replace(" ", "");
            tokens = new List<object>();
        }

        /// <summary>
        /// Ruft den Modus der trigonometrischen Funktionen ab oder legt diesen fest.
        /// </summary>
        public TrigonometricMode Mode
        {
            get
            {
                // The mode is stored as a single bool that starts out false, so a new parser works
                // in degrees.
                if (useRadiants)
                    return TrigonometricMode.Radiants;
                else
                    return TrigonometricMode.Degrees;
            }
            set
            {
                if (value == TrigonometricMode.Radiants)
                    useRadiants = true;
                else
                    useRadiants = false;
            }
        }

        /// <summary>
        /// Gibt das Ergebnis des geparsten Ausdrucks zurück.
        /// </summary>
        /// <returns>Das Ergebnis des geparsten Ausdrucks zurück.</returns>
        public double GetResult()
        {
            // The check for an empty expression runs before anything else, so no scanning happens
            // for an empty string.
            if (expression.Length == 0)
                throw new ParseException("Der Ausdruck darf nicht leer sein.");
            // Scan only appends, so the tokens from the previous evaluation have to be cleared
            // first.
            tokens.Clear();
            Scan();
            // ansval changes only when Parse returns normally. After a failed evaluation, "ans"
            // still gives the last successful result.
            ansval = Parse();
            return ansval;
        }

        /// <summary>
        /// Gibt das Ergebnis des geparsten Ausdrucks als string zurück.
        /// </summary>
        /// <returns>Das Ergebnis des geparsten Ausdrucks als string zurück.</returns>
        public string GetResultAsString()
        {
            // Every exception, including non-parse ones, is caught here, and its message comes
            // back in place of a number. Callers can't tell an error from a result by the return
            // type.
            try
            {
                if (expression.Length == 0)
                    throw new ParseException("Der Ausdruck darf nicht leer sein.");
                tokens.Clear();
                Scan();
                ansval = Parse();
                // The number is formatted with the current culture, the same culture Scan uses to
                // read numbers.
                return ansval.ToString();
            }
            catch (Exception exc)
            {
                return exc.Message;
            }
        }

        /// <summary>
        /// Bestimmt die Token des geparsten Ausdrucks.
        /// </summary>
        private void Scan()
        {
            char c;
            // Only the first character of the current culture's decimal separator counts. With ','
            // as separator, "1,5" is a number, while the '.' in "1.5" reaches the operator switch
            // and is rejected.
            char decimalseparator = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator[0];

            // The inner read-ahead loops move i past the token they consume and then step i back
            // by one, because this loop increments it again.
            for (int i = 0; i != this.expression.Length; i++)
            {
                c = expression[i];
                if (char.IsDigit(c))
                {
                    // A run of digits and separators such as "3.14" becomes one double token.
                    StringBuilder builder = new StringBuilder();
                    // Consecutive digits and separators form one number; a string with two
                    // separators fails TryParse and is rejected.
                    while (char.IsDigit(c) || c == decimalseparator)
                    {
                        builder.Append(c);
                        i++;
                        if (i == expression.Length)
                            break;
                        c = expression[i];
                    }
                    double dbl;
                    // TryParse also uses the current culture, so the number is read with the same
                    // separator the loop collected.
                    if (!double.TryParse(builder.ToString(), out dbl))
                        throw new ParseException("Unerwartetes Token: " + builder);
                    tokens.Add(dbl);
                    // c now holds the character right after the number, so "2(3)" becomes 2, Mul,
                    // LBr, 3, RBr. If the number ends the string, c is still the last digit and
                    // nothing is added.
                    if (c == '(') tokens.Add(Token.Mul);
                    // The character that ended the number is visited again on the next pass.
                    i--;
                    continue;
                }

                if (char.IsLetter(c))
                {
                    StringBuilder builder = new StringBuilder();
                    // Consecutive letters are collected as one word, so "sinpi" becomes the single
                    // word "sinpi" and is rejected.
                    while (char.IsLetter(c))
                    {
                        builder.Append(c);
                        i++;
                        if (i == expression.Length)
                            break;
                        c = expression[i];
                    }
                    string s = builder.ToString();
                    // An uppercase "E" on its own is checked before lowercasing. "1E5" becomes 1,
                    // Mul, 10, Pow, 5, which is 1*10^5, while a lowercase "e" becomes Euler's
                    // number.
                    if (s == "E")
                    {
                        //1E5 bzw. xEy, daher Multiply, 10 und Power Token
                        tokens.Add(Token.Mul);
                        tokens.Add(10.0);
                        tokens.Add(Token.Pow);
                        i--;
                        continue;
                    }
                    // All the other names are matched without regard to case.
                    s = s.ToLower();
                    switch (s)
                    {
                        case "sin":
                            tokens.Add(Token.Sin);
                            break;
                        case "cos":
                            tokens.Add(Token.Cos);
                            break;
                        case "tan":
                            tokens.Add(Token.Tan);
                            break;
                        case "sqrt":
                            tokens.Add(Token.Sqrt);
                            break;
                        case "ln":
                            tokens.Add(Token.Ln);
                            break;
                        case "exp":
                            tokens.Add(Token.Exp);
                            break;
                        case "asin":
                            tokens.Add(Token.Asin);
                            break;
                        case "acos":
                            tokens.Add(Token.Acos);
                            break;
                        case "atan":
                            tokens.Add(Token.Atan);
                            break;
                        case "log":
                            tokens.Add(Token.Log);
                            break;
                        // "mod" is an infix operator like "*", so "7mod3" becomes 7, Mod, 3.
                        case "mod":
                            tokens.Add(Token.Mod);
                            break;
                        case "e":
                            //Wenn vor dem e eine Zahl steht muss noch ein  Multiply dazugefügt werden
                            if (tokens.Count >= 1 && char.IsNumber(tokens[tokens.Count - 1].ToString()[0]))
                                tokens.Add(Token.Mul);
                            tokens.Add(Math.E);
                            break;
                        case "ans":
                            //Wenn vor dem ans eine Zahl steht muss noch ein  Multiply dazugefügt werden
                            if (tokens.Count >= 1 && char.IsNumber(tokens[tokens.Count - 1].ToString()[0]))
                                tokens.Add(Token.Mul);
                            // The value is copied into the tokens at scan time. Before any
                            // successful evaluation it is the default 0.
                            tokens.Add(ansval);
                            break;
                        case "pi":
                        case "π":
                            //Wenn vor dem PI eine Zahl steht muss noch ein  Multiply dazugefügt werden
                            if (tokens.Count >= 1 && char.IsNumber(tokens[tokens.Count - 1].ToString()[0]))
                                tokens.Add(Token.Mul);
                            tokens.Add(Math.PI);
                            break;
                        case "x":
                            if (tokens.Count >= 1 && char.IsNumber(tokens[tokens.Count - 1].ToString()[0]))
                                tokens.Add(Token.Mul);
                            // XValue is read while scanning, so changing it later has no effect on
                            // tokens that are already scanned.
                            tokens.Add(XValue);
                            break;
                        default:
                            throw new ParseException("Unerwartetes Token: " + s);
                    }
                    // Steps back so the character that ended the word is processed on the next
                    // pass.
                    i--;
                    continue;
                }
                switch (c)
                {
                    case '+':
                        tokens.Add(Token.Add);
                        break;
                    case '-':
                        tokens.Add(Token.Sub);
                        break;
                    case '*':
                        tokens.Add(Token.Mul);
                        break;
                    case '/':
                        tokens.Add(Token.Div);
                        break;
                    case '^':
                        tokens.Add(Token.Pow);
                        break;
                    case '(':
                        tokens.Add(Token.LBr);
                        break;
                    case ')':
                        tokens.Add(Token.RBr);
                        //Wenn eine oder mehrere Zahlen nach einer schließenden 
                        // RBr kommen, wird ein Multiply zum Scanner hinzugefügt.
                        if (i + 1 < expression.Length)
                        {
                            if (char.IsDigit(expression[i + 1]))
                                tokens.Add(Token.Mul);
                        }
                        break;
                    // The factorial operator is postfix. CalcExpression applies it to the number
                    // just before it.
                    case '!':
                        tokens.Add(Token.Fac);
                        break;
                    default:
                        throw new ParseException("Unerwartetes Token: " + c);
                }
            }
        }

        /// <summary>
        /// Bestimmt das Ergebnis einer Teilberechnung.
        /// </summary>
        /// <param name="expressionList">Liste mit den Tokens des Teilausdrucks.</param>
        /// <returns>Das Ergebnis des Teilausdrucks.</returns>
        private double CalcExpression(List<object> expressionList)
        {
            // Each pass of the loop below replaces one operator and its operands with the result,
            // until a single value is left.
            int i = 0;
            Token? ope = null;
            while (expressionList.Count > 1)
            {
                double mul = 1;
                // Leading signs are folded into mul, so "--3" gives mul = 1 and "-3" gives mul =
                // -1.
                while (expressionList[0].ToString() == "Add" ||
                    expressionList[0].ToString() == "Sub")
                {
                    if (expressionList[0].ToString() == "Sub")
                        mul *= -1;
                    expressionList.RemoveAt(0);
                }

                // All the functions in the list are replaced by their values before any binary
                // operator is handled.
                expressionList = CalcFunctions(expressionList);

                // The sign is applied after the functions, so "-sin30" negates sin(30).
                if (expressionList[0] is double)
                {
                    expressionList[0] = mul * (double)expressionList[0];
                }

                // A single remaining value is returned right away, so "-5" returns -5 without
                // choosing an operator.
                if (expressionList.Count == 1)
                {
                    return (double)expressionList[0];
                }

                // The precedence is fixed as Pow, Div, Mod, Mul, Sub, Add, and each search takes
                // the leftmost token of that kind. "8-2+1" picks Sub first and gives 6+1 = 7;
                // "2^3^2" gives 8^2 = 64.
                if (expressionList.Contains(Token.Pow))
                {
                    i = expressionList.IndexOf(Token.Pow);
                    ope = Token.Pow;
                }
                else if (expressionList.Contains(Token.Div))
                {
                    i = expressionList.IndexOf(Token.Div);
                    ope = Token.Div;
                }
                else if (expressionList.Contains(Token.Mod))
                {
                    i = expressionList.IndexOf(Token.Mod);
                    ope = Token.Mod;
                }
                else if (expressionList.Contains(Token.Mul))
                {
                    i = expressionList.IndexOf(Token.Mul);
                    ope = Token.Mul;
                }
                else if (expressionList.Contains(Token.Sub))
                {
                    i = expressionList.IndexOf(Token.Sub);
                    ope = Token.Sub;
                }
                else if (expressionList.Contains(Token.Add))
                {
                    i = expressionList.IndexOf(Token.Add);
                    ope = Token.Add;
                }

                // A "!" anywhere in the list takes priority over the operator chosen above. The
                // token right before it must be a number, and both tokens are replaced by the
                // factorial.
                if (expressionList.Contains(Token.Fac))  //Fakulatät
                {
                    i = expressionList.IndexOf(Token.Fac);
                    double val = (double)expressionList[i - 1];
                    val = Fac(val);
                    expressionList.RemoveAt(i - 1);
                    expressionList.RemoveAt(i - 1);
                    expressionList.Insert(i - 1, val);
                    if (expressionList.Count == 1)
                        return val;
                    continue;
                }

                // An operator at index 0 has no left operand, for example "*3".
                if (i - 1 < 0)
                {
                    throw new ParseException("Unerwartetes Token: " + expressionList[i + 1]);
                }

                double op1;
                double op2;
                // If the token before the operator is an Add token, it is dropped and the pass
                // starts over.
                if (expressionList[i - 1] is Token && (Token)expressionList[i - 1] == Token.Add)
                {
                    if (expressionList[i - 1].ToString() == "Add" ||
                        expressionList[i - 1].ToString() == "Sub")
                    {
                        if (expressionList[i - 1].ToString() == "Sub")
                            mul *= -1;
                        expressionList.RemoveAt(i - 1);
                        continue;
                    }
                }
                // The left operand must be a number. Anything else is rejected.
                if (expressionList[i - 1] is double)
                {
                    op1 = (double)expressionList[i - 1];
                }
                else
                {
                    throw new ParseException("Unerwartetes Token: " + expressionList[i]);
                }
                // mul is reused here for the signs that follow the operator.
                mul = 1;
                int counter = 0;
                try
                {
                    // Signs after the operator are skipped, and counter counts them. In "3*-2", i
                    // moves from Mul to Sub, counter becomes 1 and mul becomes -1.
                    while (expressionList[i + 1] is Token)
                    {
                        if ((Token)expressionList[i + 1] == Token.Add ||
                            (Token)expressionList[i + 1] == Token.Sub)
                        {
                            if ((Token)expressionList[i + 1] == Token.Sub)
                                mul *= -1;
                            counter++;
                            i++;
                        }
                        else
                            throw new ParseException("Unerwartetes Token: " + expressionList[i]);
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    // es wurde ein + oder - am Ende des Ausdrucks 
                    // angehängt, ohne eine Nummer darauf folgen zu lassen
                    throw new ParseException("Unerwartetes Ende des Ausdrucks.");
                }

                // The right operand must be the number right after the operator and its signs.
                if (expressionList[i + 1] is double)
                {
                    op2 = mul * (double)expressionList[i + 1];
                }
                else
                {
                    throw new ParseException("Unerwartetes Token: " + expressionList[i + 1]);
                }
                double result;
                switch (ope)
                {
                    case Token.Pow:
                        result = Math.Pow(op1, op2);
                        break;
                    case Token.Div:
                        // Division by zero gives Infinity or NaN rather than an exception. Parse
                        // rejects those at the end.
                        result = op1 / op2;
                        break;
                    case Token.Mod:
                        result = op1 % op2;
                        break;
                    case Token.Mul:
                        result = op1 * op2;
                        break;
                    case Token.Sub:
                        result = op1 - op2;
                        break;
                    case Token.Add:
                        result = op1 + op2;
                        break;
                    default:
                        throw new ParseException("Ungültiger Operator.");
                }
                // counter + 2 removals take out op1, the operator, the signs and op2 from index i
                // - counter. For [3, Mul, Sub, 2], i = 2, counter becomes 2, and four removals at
                // index 0 leave the list empty.
                counter++;
                for (int k = counter; k >= 0; k--)
                {
                    expressionList.RemoveAt(i - counter);
                }
                expressionList.RemoveAt(i - counter);
                // An empty list means the whole sub-expression was this single operation, so its
                // result is returned directly.
                if (expressionList.Count > 0)
                    expressionList.Insert(i - counter, result);
                else
                    return result;
            }

            // This is reached only when the list has one element from the start. It must be a
            // number.
            if (expressionList[0] is double)
                return (double)expressionList[0];
            else
                throw new ParseException("Unerwartetes Token : " + expressionList[0].ToString());
        }

        /// <summary>
        /// Berechnet die Fakultät eines Wertes.
        /// </summary>
        /// <param name="value">Der Wert</param>
        /// <returns>Die Fakultät des Wertes.</returns>
        private double Fac(double value)
        {
            // Non-integers such as 2.5 are rejected before any multiplication.
            if (Math.Round(value) != value)
            {
                throw new ParseException("Ungültige arithmetische Operation: Das Argument der Fakultät muss eine natürliche Zahl sein.");
            }
            if (value == 0)
                return 1;
            if (value >= 1)
            {
                double erg = 1;
                // The product is checked for Infinity each step, so a large argument stops early.
                // 170! still fits in a double, but 171! overflows.
                while (value > 0 && !double.IsInfinity(erg))
                {
                    erg *= value;
                    value--;
                }
                if (double.IsInfinity(erg))
                    throw new ParseException("Ungültige arithmetische Operation: Überlauf beim Berechnen der Fakultät");
                return erg;
            }
            // Negative integers reach this point and are rejected.
            throw new ParseException("Ungültige arithmetische Operation: Das Argument der Fakultät muss eine natürliche Zahl sein.");
        }

        /// <summary>
        /// Berechnet die trigonometrischen Funktionen.
        /// </summary>
        /// <param name="expressionList">Liste mit den Tokens des Teilausdrucks.</param>
        /// <returns>Liste mit den Tokens des  Teilausdrucks</returns>
        private List<object> CalcFunctions(List<object> expressionList)
        {
            // Repeats until no function token is left. Each pass replaces one function and its
            // argument with the value.
            int i = 0;
            Token? ope = null;
            double result = 0;
            while (true)
            {
                ope = null;
                // Functions are found by kind in this fixed order, not by position: in
                // "cos0+sin0", sin is evaluated first.
                if (expressionList.Contains(Token.Sin))
                {
                    i = expressionList.IndexOf(Token.Sin);
                    ope = Token.Sin;
                }
                else if (expressionList.Contains(Token.Cos))
                {
                    i = expressionList.IndexOf(Token.Cos);
                    ope = Token.Cos;
                }
                else if (expressionList.Contains(Token.Tan))
                {
                    i = expressionList.IndexOf(Token.Tan);
                    ope = Token.Tan;
                }
                else if (expressionList.Contains(Token.Asin))
                {
                    i = expressionList.IndexOf(Token.Asin);
                    ope = Token.Asin;
                }
                else if (expressionList.Contains(Token.Acos))
                {
                    i = expressionList.IndexOf(Token.Acos);
                    ope = Token.Acos;
                }
                else if (expressionList.Contains(Token.Atan))
                {
                    i = expressionList.IndexOf(Token.Atan);
                    ope = Token.Atan;
                }
                else if (expressionList.Contains(Token.Sqrt))
                {
                    i = expressionList.IndexOf(Token.Sqrt);
                    ope = Token.Sqrt;
                }
                else if (expressionList.Contains(Token.Ln))
                {
                    i = expressionList.IndexOf(Token.Ln);
                    ope = Token.Ln;
                }
                else if (expressionList.Contains(Token.Log))
                {
                    i = expressionList.IndexOf(Token.Log);
                    ope = Token.Log;
                }
                else if (expressionList.Contains(Token.Exp))
                {
                    i = expressionList.IndexOf(Token.Exp);
                    ope = Token.Exp;
                }
                if (!ope.HasValue)
                    break;
                double mul = 1;
                // Signs after the function name become part of its argument, so "sin-30" evaluates
                // sin(-30).
                while (expressionList[i + 1].ToString() == "Add" ||
                    expressionList[i + 1].ToString() == "Sub")
                {
                    if (expressionList[i + 1].ToString() == "Sub")
                        mul *= -1;
                    expressionList.RemoveAt(i + 1);
                }
                if (expressionList[i + 1] is double)
                    expressionList[i + 1] = mul * (double)expressionList[i + 1];
                // The argument must now be a number right after the function token.
                double value = (double)expressionList[i + 1];
                switch (ope)
                {
                    case Token.Sin:
                        // DegreesToRadians converts only in degree mode. In radian mode the value
                        // is passed through unchanged.
                        result = Math.Sin(DegreesToRadians(value));
                        break;
                    case Token.Cos:
                        result = Math.Cos(DegreesToRadians(value));
                        break;
                    case Token.Tan:
                        if (Mode == TrigonometricMode.Degrees)
                        {
                            // In degree mode, odd multiples of 90 are rejected: 90/90 % 2 = 1,
                            // 270/90 % 2 = 1, and -90/90 % 2 = -1.
                            if (value / 90 % 2 == 1 || value / 90 % 2 == -1)
                            {
                                throw new ParseException("Ungültige arithmetische Operation: Tan(" + value.ToString() + ") nicht definiert");
                            }
                        }
                        result = Math.Tan(DegreesToRadians(value));
                        break;
                    case Token.Asin:
                        // The inverse functions return degrees in degree mode, so asin(1) gives
                        // 90.
                        result = RadiansToDegrees(Math.Asin(value));
                        break;
                    case Token.Acos:
                        result = RadiansToDegrees(Math.Acos(value));
                        break;
                    case Token.Atan:
                        result = RadiansToDegrees(Math.Atan(value));
                        break;
                    case Token.Sqrt:
                        result = Math.Sqrt(value);
                        break;
                    case Token.Ln:
                        result = Math.Log(value);
                        break;
                    case Token.Log:
                        result = Math.Log10(value);
                        break;
                    case Token.Exp:
                        result = Math.Exp(value);
                        break;
                    default:
                        break;
                }
                expressionList.RemoveAt(i);
                expressionList.RemoveAt(i);
                // Rounding to 15 decimal places clears tiny leftovers: sin(180°) computes about
                // 1.22e-16 and becomes 0.
                expressionList.Insert(i, Math.Round(result, 15));
            }
            return expressionList;
        }

        /// <summary>
        /// Konvertiert von Degrees zu Radiants.
        /// </summary>
        /// <param name="Degrees">Degrees, die konvertiert werden sollen.</param>
        /// <returns>Umgerechneter Wert in Radiants.</returns>
        private double DegreesToRadians(double Degrees)
        {
            // In radian mode the input is already in radians. In degree mode, 180 becomes π.
            if (!useRadiants)
                return Degrees * (Math.PI / 180);
            return Degrees;
        }

        /// <summary>
        /// Konvertiert von Radiants zu Degrees.
        /// </summary>
        /// <param name="Radians">Radiants, die konvertiert werden sollen.</param>
        /// <returns>Umgerechneter Wert in Degrees.</returns>
        private double RadiansToDegrees(double Radians)
        {
            if (!useRadiants)
            {
                // In degree mode, π becomes 180. In radian mode the value is returned unchanged.
                return Radians * 180 / Math.PI;
            }
            return Radians;
        }

        /// <summary>
        /// Parst den Einzelausdruck.
        /// </summary>
        /// <returns>Das Ergebnis des Einzelausdrucks.</returns>
        private double Parse()
        {
            // The last "(" always opens an innermost group, so nested parentheses are evaluated
            // from the inside out.
            while (tokens.Contains(Token.LBr))
            {
                int start = tokens.LastIndexOf(Token.LBr);
                // The search for ")" starts at that "(". With no ")" it returns -1, the group
                // comes out empty, and the exception below is thrown; "()" fails the same way.
                int end = tokens.IndexOf(Token.RBr, start);
                List<object> calcExpression = new List<object>();

                for (int i = start + 1; i < end; i++)
                {
                    calcExpression.Add(tokens[i]);
                }

                if (calcExpression.Count == 0)
                {
                    throw new ParseException("Unerwartetes Ende des Ausdrucks.");
                }

                double result = CalcExpression(calcExpression);
                // The result goes in before the "(" and the whole group is then removed. For [2,
                // Mul, LBr, 3, Add, 4, RBr], start = 2 and end = 6; the 7 is inserted at 2, and
                // five tokens from index 3 are removed, leaving [2, Mul, 7].
                tokens.Insert(start, result);
                tokens.RemoveRange(start + 1, end - start + 1);
            }

            // With all the parentheses gone, the remaining flat list is evaluated.
            double ret = CalcExpression(tokens);

            // Results of division by zero, overflow or invalid function arguments, such as sqrt of
            // a negative number, are only caught here on the final value.
            if (double.IsNaN(ret) || double.IsInfinity(ret))
            {
                throw new ParseException("Ungültige arithmetische Operation: Überlauf oder Division durch Null");
            }
            return ret;
        }

        /// <summary>
        /// The value used for the variable x, read when the expression is scanned.
        /// </summary>
        public double XValue { get; set; }

        /// <summary>
        /// Ruft den zu parsenden Ausdruck ab oder legt diesen fest.
        /// </summary>
        public string Expression
        {
            get { return this.expression; }
            // The same space removal as in the constructor is applied to every new expression.
            set { this.expression = value.Replace(" ", ""); }
        }
    }

    /// <summary>
    /// Alle für den Parser verwendeten Token.
    /// </summary>
    enum Token
    {
        /// <summary>
        /// CalcExpression compares the names "Add" and "Sub" as strings, so renaming these members
        /// changes how signs are recognised.
        /// </summary>
        Add,
        Sub,
        Mul,
        Div,
        Pow,
        Mod,
        LBr,
        RBr,
        Sin,
        Cos,
        Tan,
        Asin,
        Acos,
        Atan,
        Sqrt,
        Ln,
        Log,
        Exp,
        Fac
    }

    /// <summary>
    /// Degrees is the default, because the parser's mode flag starts out false.
    /// </summary>
    public enum TrigonometricMode
    {
        Degrees, Radiants
    }
}
