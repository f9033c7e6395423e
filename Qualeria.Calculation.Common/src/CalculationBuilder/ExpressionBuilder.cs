/*
 * A recursive-descent parser that walks the formula with a single cursor and has one method for
 * each precedence level. ParseSum calls ParseProduct, which calls ParseUnary, which calls
 * ParsePrimary, and parentheses recurse back into ParseSum. The three fields are per-call state
 * reset by Create, so one instance must not parse two formulas at the same time. Parameters are
 * collected in the order references are met, and callers must pass doubles in that order when
 * invoking the compiled lambda.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;

namespace Qualeria.Calculation.Common.CalculationBuilder
{
    /// <summary>
    /// Turns a quantity formula such as "2 * ([1.2].Quantity + 0,5)" into a lambda expression.
    /// Numbers take '.' or ',' as decimal mark; + - * / ^ and parentheses work as usual. Each item
    /// reference "[number].Property" (also "[guid.id].Property" and "[parent].Property") becomes a
    /// double parameter named by its text, once per distinct reference, in order of appearance.
    /// </summary>
    public class ExpressionBuilder
    {
        private string _formula;
        private int _position;
        private List<ParameterExpression> _parameters;

        public LambdaExpression Create(string formula)
        {
            // A null formula is treated as empty, and ParsePrimary then reports that it ends too
            // early.
            _formula = formula ?? string.Empty;
            _position = 0;
            _parameters = new List<ParameterExpression>();

            Expression body = ParseSum();
            SkipWhiteSpace();
            // Anything other than whitespace left after the top-level sum is rejected; in "1+2)"
            // the stray ')' stops ParseSum and is reported here.
            if (_position < _formula.Length)
            {
                throw new FormatException($"Unexpected '{_formula[_position]}' at position {_position} in formula '{_formula}'.");
            }

            return Expression.Lambda(body, _parameters);
        }

        private Expression ParseSum()
        {
            Expression left = ParseProduct();
            while (true)
            {
                SkipWhiteSpace();
                char c = Peek();
                if (c == '+' || c == '-')
                {
                    _position++;
                    Expression right = ParseProduct();
                    // Folding into left inside the loop makes + and - left-associative: "5-2-1" is
                    // (5-2)-1 = 2.
                    left = c == '+' ? Expression.Add(left, right) : Expression.Subtract(left, right);
                }
                else
                {
                    return left;
                }
            }
        }

        private Expression ParseProduct()
        {
            Expression left = ParseUnary();
            while (true)
            {
                SkipWhiteSpace();
                char c = Peek();
                if (c == '*' || c == '/')
                {
                    _position++;
                    Expression right = ParseUnary();
                    // Also left-associative: "8/4/2" is (8/4)/2 = 1.
                    left = c == '*' ? Expression.Multiply(left, right) : Expression.Divide(left, right);
                }
                else
                {
                    return left;
                }
            }
        }

        private Expression ParseUnary()
        {
            SkipWhiteSpace();
            char c = Peek();
            if (c == '-')
            {
                _position++;
                // Unary minus recurses, so "--3" is 3. The operand's own ParseUnary takes any
                // power, so "-2^2" is -(2^2) = -4.
                return Expression.Negate(ParseUnary());
            }
            if (c == '+')
            {
                _position++;
                return ParseUnary();
            }

            Expression value = ParsePrimary();
            SkipWhiteSpace();
            // Power is handled here, below * and /, so it binds tighter: "2*3^2" is 18.
            if (Peek() == '^')
            {
                _position++;
                // The exponent is parsed by ParseUnary, so ^ is right-associative and takes a
                // sign: "2^3^2" is 2^9 = 512, and "2^-1" is 0.5.
                return Expression.Power(value, ParseUnary());
            }
            return value;
        }

        private Expression ParsePrimary()
        {
            SkipWhiteSpace();
            char c = Peek();
            if (c == '(')
            {
                _position++;
                Expression inner = ParseSum();
                SkipWhiteSpace();
                if (Peek() != ')')
                {
                    throw new FormatException($"Missing ')' in formula '{_formula}'.");
                }
                _position++;
                return inner;
            }
            if (c == '[')
            {
                return ParseReference();
            }
            // A number may start with a decimal mark, so ".5" and ",5" both read 0.5.
            if (char.IsDigit(c) || c == '.' || c == ',')
            {
                return ParseNumber();
            }

            throw new FormatException(c == '\0'
                ? $"Formula '{_formula}' ends too early."
                : $"Unexpected '{c}' at position {_position} in formula '{_formula}'.");
        }

        private Expression ParseNumber()
        {
            int start = _position;
            // Digits and both marks are taken greedily. "1.2.3" is read whole and then fails
            // TryParse, and "1,000" becomes 1.000, which is 1, never a thousand.
            while (_position < _formula.Length && (char.IsDigit(_formula[_position]) || _formula[_position] == '.' || _formula[_position] == ','))
            {
                _position++;
            }

            string text = _formula.Substring(start, _position - start).Replace(',', '.');
            // AllowDecimalPoint with the invariant culture allows no sign, exponent or group
            // separator; signs come from ParseUnary.
            if (!double.TryParse(text, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double value))
            {
                throw new FormatException($"'{text}' is not a number in formula '{_formula}'.");
            }
            // Constants are double, like the parameters, because Expression.Add and the other
            // operators need operands of the same type.
            return Expression.Constant(value);
        }

        /// <summary>
        /// "[item].Property": the item part runs to the closing bracket, the property is a word.
        /// </summary>
        private Expression ParseReference()
        {
            int start = _position;
            // The first ']' after '[' ends the item part, so the item text cannot contain ']'; a
            // '.' must follow it directly.
            int close = _formula.IndexOf(']', start);
            if (close < 0 || close + 1 >= _formula.Length || _formula[close + 1] != '.')
            {
                throw new FormatException($"Item reference at position {start} in formula '{_formula}' must read [item].Property.");
            }

            // Skips "]." and then consumes a property name made of letters, digits and
            // underscores.
            _position = close + 2;
            while (_position < _formula.Length && (char.IsLetterOrDigit(_formula[_position]) || _formula[_position] == '_'))
            {
                _position++;
            }
            if (_position == close + 2)
            {
                throw new FormatException($"Item reference at position {start} in formula '{_formula}' has no property.");
            }

            // The parameter name is the whole reference text with brackets, for example
            // "[1.2].Quantity".
            string name = _formula.Substring(start, _position - start);
            // Matching is by exact text, so "[1].Quantity" and "[ 1].Quantity" become two separate
            // parameters.
            ParameterExpression parameter = _parameters.Find(p => p.Name == name);
            if (parameter == null)
            {
                parameter = Expression.Parameter(typeof(double), name);
                _parameters.Add(parameter);
            }
            return parameter;
        }

        private void SkipWhiteSpace()
        {
            while (_position < _formula.Length && char.IsWhiteSpace(_formula[_position]))
            {
                _position++;
            }
        }

        /// <summary>
        /// Returns '\0' past the end, which no branch accepts as an operator or operand, so parsing
        /// stops there.
        /// </summary>
        private char Peek() => _position < _formula.Length ? _formula[_position] : '\0';
    }
}
