/*
 * Evaluates content MathML with MathMLParser. An apply element holds an operator followed by
 * operands, cn holds a number, and ci names a variable looked up in the given dictionary. The
 * tests check nested evaluation, the list of variable names, minus and divide applied from the
 * left, and the exceptions for a missing variable or a one-operand apply.
 */
using System;
using System.Collections.Generic;
using Qualeria.Utilities.Parsers.MathML;
using Xunit;

namespace Qualeria.Tests.Utilities
{
    public class MathMLParserTests
    {
        /// <summary>
        /// Reads as a + 2.5 * b * a, with a used twice.
        /// </summary>
        private const string Formula = "<apply><plus/><ci>a</ci><apply><times/><cn>2.5</cn><ci>b</ci><ci>a</ci></apply></apply>";

        [Fact]
        public void Parse_EvaluatesNestedApplyWithVariables_AndListsEachVariableOnce()
        {
            var parser = new MathMLParser( Formula, new Dictionary<string, double> { { "a", 2 }, { "b", 4 } } );

            // 2 + 2.5 * 4 * 2 = 22, so times multiplies all three of its operands.
            Assert.Equal( 22, parser.Parse() );
            // a appears twice but is listed once, in order of first appearance.
            Assert.Equal( new[] { "a", "b" }, parser.GetVariableNames() );
        }

        [Theory]
        [InlineData( "<apply><minus/><cn>10</cn><cn>3</cn><cn>2</cn></apply>", 5 )]
        [InlineData( "<apply><divide/><cn>12</cn><cn>2</cn><cn>3</cn></apply>", 2 )]
        public void Parse_AppliesMinusAndDivideFromTheLeft( string text, double expected )
        {
            // 10 - 3 - 2 = 5 and 12 / 2 / 3 = 2; read from the right, they would give 9 and 18.
            Assert.Equal( expected, new MathMLParser( text, null ).Parse() );
        }

        [Fact]
        public void Parse_RefusesAnUnknownVariable_AndAnApplyWithOneOperand()
        {
            // b is missing from the dictionary, so the lookup throws. The null dictionary in the
            // next line works because that formula has no variables.
            Assert.Throws<KeyNotFoundException>( () => new MathMLParser( Formula, new Dictionary<string, double> { { "a", 1 } } ).Parse() );
            Assert.Throws<ArgumentException>( () => new MathMLParser( "<apply><plus/><cn>1</cn></apply>", null ).Parse() );
        }
    }
}
