/*
 * Drives the evaluator that turns condition text into a bool: case-insensitive TRUE and FALSE,
 * relations, the operators and, or, xor, eqv, imp, not and mod, arithmetic with abs and sqr, their
 * precedence, and the two exception types it raises.
 */
using System;
using DRAVEVIO.Robotics.Processes.Arc;
using Xunit;

namespace TpsViewArc.Tests
{
    public class Eval2BoolTests
    {
        private static bool Eval(string expression)
        {
            // Each call builds a new Eval2Bool, so no instance is shared between cases.
            return new Eval2Bool().EvalString2Bool(expression);
        }

        /// <summary>
        /// Worked truth tables: TRUE xor TRUE is false, TRUE eqv FALSE is false, FALSE imp FALSE is
        /// true, and 7 mod 4 gives 3.
        /// </summary>
        [Theory]
        [InlineData("True=TRUE", true)]
        [InlineData("tRuE", true)]
        [InlineData("FALSE", false)]
        [InlineData("True and False", false)]
        [InlineData("not 1=2", true)]
        [InlineData("not TRUE or TRUE", true)]
        [InlineData("1<>0", true)]
        [InlineData("0.5<1", true)]
        [InlineData("2<=2 and 3>=4", false)]
        [InlineData("(0=1) or (2=2)", true)]
        [InlineData("TRUE xor TRUE", false)]
        [InlineData("TRUE eqv FALSE", false)]
        [InlineData("FALSE imp FALSE", true)]
        [InlineData("7 mod 4=3", true)]
        public void EvaluatesLogicAndRelations(string expression, bool expected)
        {
            Assert.Equal(expected, Eval(expression));
        }

        [Theory]
        // Relations bind tighter than and: (1=1) and (2=2).
        [InlineData("1=1 and 2=2", true)]
        // and binds tighter than or, on either side of it.
        [InlineData("1=1 or 1=2 and 1=2", true)]
        [InlineData("1=2 and 1=1 or 1=1", true)]
        public void AppliesRapidPrecedence(string expression, bool expected)
        {
            Assert.Equal(expected, Eval(expression));
        }

        /// <summary>
        /// Subtraction groups left to right, so 1-2-3 is -4. Unary minus applies after the power,
        /// so -2^2 is -4. Function names match in any case.
        /// </summary>
        [Theory]
        [InlineData("1+1=2", true)]
        [InlineData("2*3-1=5", true)]
        [InlineData("1-2-3=-4", true)]
        [InlineData("-2^2=-4", true)]
        [InlineData("10/4>2.4", true)]
        [InlineData("abs(-3)=3 and SQR(16)=4", true)]
        public void EvaluatesArithmeticInsideRelations(string expression, bool expected)
        {
            Assert.Equal(expected, Eval(expression));
        }

        [Fact]
        public void ThrowsInvalidIdentifierOnAWordThatIsNotAFunctionCall()
        {
            // An unsubstituted field name is an identifier without "(".
            Assert.Throws<InvalidIdentifierException>(() => Eval("uses_voltage=1"));
        }

        /// <summary>
        /// An unknown function, a missing right operand and a trailing extra token all raise the
        /// same exception type.
        /// </summary>
        [Theory]
        // Only abs and sqr are known.
        [InlineData("foo(1)=0")]
        [InlineData("1=")]
        [InlineData("1=1 2")]
        public void ThrowsInvalidIdentifierOnAMalformedExpression(string expression)
        {
            Assert.Throws<InvalidIdentifierException>(() => Eval(expression));
        }

        [Fact]
        public void ThrowsApplicationExceptionWhenTheResultIsNotBoolean()
        {
            // Only -1 (true) and 0 (false) are boolean results; Throws checks the exact type.
            Assert.Throws<ApplicationException>(() => Eval("1"));
        }
    }
}
