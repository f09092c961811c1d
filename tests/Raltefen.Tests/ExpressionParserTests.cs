/*
 * Tests ExpressionParser only through its public members: the constructor, Expression, Mode,
 * XValue, GetResult and GetResultAsString. They cover operator priority and scanning rules, the
 * trigonometric modes, the variable x, the ans value a single parser carries between evaluations,
 * and exact error messages. The last test runs the Example program's entry point against
 * redirected console streams and checks each line it prints.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace Raltefen.Tests
{
    /// <summary>
    /// Tests der Jobs von <see cref="ExpressionParser"/> über seine öffentlichen Aufrufe.
    /// </summary>
    public class ExpressionParserTests
    {
        /// <summary>
        /// Berechnet einen Ausdruck mit einem neuen Parser.
        /// </summary>
        private static double Eval(string expression, TrigonometricMode mode = TrigonometricMode.Degrees)
        {
            // A new parser for each call keeps ans and x from earlier cases out of the result.
            ExpressionParser parser = new ExpressionParser(expression);
            parser.Mode = mode;
            return parser.GetResult();
        }

        [Fact]
        public void Arithmetic_GetResultReturnsTheDouble()
        {
            Assert.Equal(7, new ExpressionParser("1+2*3").GetResult());
        }

        /// <summary>
        /// The cases pin priority and associativity: "2^3-10mod3" is 8-(10 mod 3)=7, so mod binds
        /// tighter than minus, and "2^3^2" is (2^3)^2=64, not 2^9=512, so ^ groups left like
        /// "8/2/2"=(8/2)/2=2.
        /// </summary>
        [Theory]
        [InlineData("2^3-10mod3", 7)]
        [InlineData("-3*-2", 6)]
        [InlineData("1+2+-3", 0)]
        [InlineData("((1+2)*(3-1))", 6)]
        [InlineData("2(3+4)", 14)]
        [InlineData("(2)3", 6)]
        [InlineData("8/2/2", 2)]
        [InlineData("2^3^2", 64)]
        [InlineData("1E-3", 0.001)]
        [InlineData("2e", 2 * Math.E)]
        [InlineData("2pi", 2 * Math.PI)]
        [InlineData("Π", Math.PI)]
        [InlineData("0!+3!", 7)]
        public void Arithmetic_FollowsPriorityAndScanRules(string expression, double expected)
        {
            // Twelve decimal places absorb floating-point rounding in cases such as 2pi and 1E-3.
            Assert.Equal(expected, Eval(expression), 12);
        }

        [Fact]
        public void GetResultAsString_GivesResultOrMessage()
        {
            ExpressionParser parser = new ExpressionParser();
            parser.Expression = "3 * 4";
            Assert.Equal("12", parser.GetResultAsString());
            parser.Expression = "foo";
            // An unknown word gives the message text instead of an exception.
            Assert.Equal("Unerwartetes Token: foo", parser.GetResultAsString());
        }

        [Fact]
        public void Functions_UseDegreesByDefault()
        {
            ExpressionParser parser = new ExpressionParser("sin(30)");
            Assert.Equal(0.5, parser.GetResult(), 12);
            parser.Mode = TrigonometricMode.Radiants;
            // The same expression is evaluated again under the new mode, and in radians sin(30) is
            // about -0.988.
            Assert.Equal(Math.Sin(30), parser.GetResult(), 12);
        }

        /// <summary>
        /// Worked sums: in degrees 90+90+45=225, and in radians pi/2+pi/2+pi/4=1.25pi; 4+1+2+1=8
        /// shows log is base 10; "sin-30" shows a function takes a signed operand without
        /// parentheses.
        /// </summary>
        [Theory]
        [InlineData(TrigonometricMode.Degrees, "cos(60)+tan(45)", 1.5)]
        [InlineData(TrigonometricMode.Degrees, "asin(1)+acos(0)+atan(1)", 225)]
        [InlineData(TrigonometricMode.Degrees, "sin-30", -0.5)]
        [InlineData(TrigonometricMode.Degrees, "-sin(30)", -0.5)]
        [InlineData(TrigonometricMode.Radiants, "asin(1)+acos(0)+atan(1)", 1.25 * Math.PI)]
        [InlineData(TrigonometricMode.Radiants, "sqrt(16)+ln(e)+log(100)+exp(0)", 8)]
        public void Functions_FollowTheMode(TrigonometricMode mode, string expression, double expected)
        {
            Assert.Equal(expected, Eval(expression, mode), 12);
        }

        [Fact]
        public void Variable_TakesXValue()
        {
            ExpressionParser parser = new ExpressionParser("2x^2");
            parser.XValue = 3;
            // 2*3^2=18, so ^ binds tighter than the implicit product.
            Assert.Equal(18, parser.GetResult());
        }

        [Fact]
        public void Variable_NegativeValueKeepsItsSign()
        {
            ExpressionParser parser = new ExpressionParser("2x^2");
            parser.XValue = -3;
            // x is raised as a whole: (-3)^2=9, so 2x^2=18 and 1-x^2=1-9=-8.
            Assert.Equal(18, parser.GetResult());
            parser.Expression = "1-x^2";
            Assert.Equal(-8, parser.GetResult());
        }

        [Fact]
        public void Ans_IsTheLastResultAndSurvivesAFailure()
        {
            ExpressionParser parser = new ExpressionParser("3*4");
            // The first result, 12, becomes ans, so the next expression yields 13.
            parser.GetResult();
            parser.Expression = "ans+1";
            Assert.Equal(13, parser.GetResult());
            parser.Expression = "1/0";
            Assert.Equal("Ungültige arithmetische Operation: Überlauf oder Division durch Null", parser.GetResultAsString());
            // The failed 1/0 leaves ans at 13.
            parser.Expression = "ans";
            Assert.Equal("13", parser.GetResultAsString());
        }

        [Fact]
        public void Ans_NegativeValueKeepsItsSign()
        {
            // "0-3" is used to give ans the value -3, and 2*(-3)^2=18.
            ExpressionParser parser = new ExpressionParser("0-3");
            Assert.Equal(-3, parser.GetResult());
            parser.Expression = "2ans^2";
            Assert.Equal(18, parser.GetResult());
        }

        /// <summary>
        /// "sinx" is read as one unknown token, "-1!" shows the sign is applied before the
        /// factorial, and 171! exceeds the largest finite double.
        /// </summary>
        [Theory]
        [InlineData("", "Der Ausdruck darf nicht leer sein.")]
        [InlineData("3#", "Unerwartetes Token: #")]
        [InlineData("sinx", "Unerwartetes Token: sinx")]
        [InlineData("3+", "Unerwartetes Ende des Ausdrucks.")]
        [InlineData("2*()", "Unerwartetes Ende des Ausdrucks.")]
        [InlineData("1/0", "Ungültige arithmetische Operation: Überlauf oder Division durch Null")]
        [InlineData("tan(90)", "Ungültige arithmetische Operation: Tan(90) nicht definiert")]
        [InlineData("tan(-270)", "Ungültige arithmetische Operation: Tan(-270) nicht definiert")]
        [InlineData("(1/2)!", "Ungültige arithmetische Operation: Das Argument der Fakultät muss eine natürliche Zahl sein.")]
        [InlineData("-1!", "Ungültige arithmetische Operation: Das Argument der Fakultät muss eine natürliche Zahl sein.")]
        [InlineData("171!", "Ungültige arithmetische Operation: Überlauf beim Berechnen der Fakultät")]
        public void Errors_RaiseParseException(string expression, string message)
        {
            Exception exc = Assert.ThrowsAny<Exception>(() => new ExpressionParser(expression).GetResult());
            // The type is checked by name only.
            Assert.Equal("ParseException", exc.GetType().Name);
            Assert.Equal(message, exc.Message);
        }

        [Fact]
        public void Example_AnswersEachLine()
        {
            // The original streams are saved so the finally block restores them even if the entry
            // point throws.
            TextReader stdin = Console.In;
            TextWriter stdout = Console.Out;
            StringWriter output = new StringWriter();
            try
            {
                // The blank fifth line gives the empty-expression message, and the end of the
                // reader ends the loop.
                Console.SetIn(new StringReader("sin(pi/2)\n2x^2\n3*4\nans+1\n\n"));
                Console.SetOut(output);
                // "rad" makes sin(pi/2)=1 and "x=3" makes 2x^2=18.
                Assembly.Load("Example").EntryPoint.Invoke(null, new object[] { new[] { "rad", "x=3" } });
            }
            finally
            {
                Console.SetIn(stdin);
                Console.SetOut(stdout);
            }
            // WriteLine ends every line with a newline, so the split leaves one empty last entry.
            Assert.Equal(new[] { "1", "18", "12", "13", "Der Ausdruck darf nicht leer sein.", "" },
                output.ToString().Split(Environment.NewLine));
        }
    }
}
