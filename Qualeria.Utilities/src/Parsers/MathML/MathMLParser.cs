/*
 * Evaluates a MathML content expression to a double, where the root is an apply element whose
 * first child is plus, minus, times or divide and whose other children are ci variables, cn
 * constants or nested apply elements. Parse starts at Element, and ParseApply evaluates each
 * operand through ParseExpression, which recurses back into ParseApply for nested nodes. The
 * operand values are then folded with the matching arithmetic helper. Element must be set before
 * Parse or GetVariableNames is called, and Variables must hold every name GetVariableNames
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Qualeria.Utilities.Parsers.MathML
{
    public class MathMLParser
    {
        public MathMLParser(Dictionary<string, double> variables = null)
        {
            Variables = variables;
        }
        public MathMLParser(XElement element, Dictionary<string, double> variables) : this(variables)
        {
            Element = element;
        }
        public MathMLParser(string text, Dictionary<string, double> variables) : this(variables)
        {
            Element = XElement.Parse(text);
        }

        #region Properties

        public XElement Element { get; set; }
        public Dictionary<string, double> Variables { get; set; }

        #endregion Properties

        #region Public methods

        /// <summary>
        /// The XPath "//ci" matches ci elements at any depth, and Distinct leaves one entry per
        /// name.
        /// </summary>
        public IEnumerable<string> GetVariableNames()
        {
            return (from e in Element.XPathSelectElements("//" + Markups.Variable)
                    select e.Value).Distinct();
        }

        public double Parse()
        {
            return ParseApply(Element);
        }

        #endregion Public methods

        #region Private methods

        private double ParseExpression(XElement expression)
        {
            switch (Markups.GetExpressionType(expression))
            {
                case Markups.ExpressionTypes.Variable:
                    // A name missing from Variables throws KeyNotFoundException, and a null
                    // dictionary throws as well.
                    return Variables[expression.Value];
                case Markups.ExpressionTypes.Constant:
                    // Invariant culture makes "2.5" parse the same under every locale.
                    return double.Parse(expression.Value, CultureInfo.InvariantCulture);
                case Markups.ExpressionTypes.Expression:
                    // Any element that is neither ci nor cn is treated as a nested apply, and
                    // ParseApply throws ArgumentException if its name is not apply, so the default
                    // branch is not reached.
                    return ParseApply(expression);
                default:
                    throw new ArgumentOutOfRangeException(nameof(expression), expression, "Unknown expression.");
            }
        }

        private double ParseApply(XElement apply)
        {
            if (apply.Name != Markups.Apply)
            {
                throw new ArgumentException(nameof(apply));
            }
            // First throws InvalidOperationException if the apply element has no children.
            var nodes = apply.Elements().ToArray();
            var operationNode = nodes.First();
            if (!Markups.IsOperation(operationNode))
            {
                throw new ArgumentException("The first node has to be operation.", nameof(apply));
            }
            // Operands are evaluated depth-first, so an error in a nested apply surfaces before
            // this node's operand count is checked.
            var values = nodes.Skip(1).Select(ParseExpression).ToArray();
            // At least two operands are required, so a single-operand minus such as negation is
            // rejected.
            if (values.Length < 2)
            {
                throw new ArgumentException("Apply node has not enough child's.", nameof(apply));
            }
            switch (Markups.GetOperationType(operationNode))
            {
                case Markups.OperationTypes.Addition:
                    return Add(values);
                case Markups.OperationTypes.Subtraction:
                    return Subtract(values);
                case Markups.OperationTypes.Multiplication:
                    return Multiply(values);
                case Markups.OperationTypes.Division:
                    return Divide(values);
                default:
                    throw new ArgumentOutOfRangeException("operation", operationNode, "Unknown operation.");
            }
        }

        private static double Add(params double[] values)
        {
            return values.Sum();
        }

        private static double Subtract(params double[] values)
        {
            // This is a left fold, so minus 10 3 2 gives (10 - 3) - 2 = 5.
            return values.Skip(1).Aggregate(values.First(), (current, value) => current - value);
        }

        private static double Multiply(params double[] values)
        {
            // The seed of 1 makes the product of an empty array 1, which Divide relies on.
            return values.Aggregate(1d, (current, value) => current * value);
        }

        private static double Divide(params double[] values)
        {
            // The first value is divided by the product of the rest, so divide 12 2 3 gives 12 /
            // (2 * 3) = 2, and a zero divisor yields infinity or NaN rather than an exception.
            return values.First() / Multiply(values.Skip(1).ToArray());
        }

        #endregion Private methods

        private static class Markups
        {
            //Top
            public const string Apply = "apply";

            //Nodes
            public const string Variable = "ci";

            const string Constant = "cn";

            //Operations
            const string Addition = "plus";
            const string Subtraction = "minus";
            const string Multiplication = "times";
            const string Division = "divide";

            public enum ExpressionTypes
            {
                Variable,
                Constant,
                Expression
            }

            public enum OperationTypes
            {
                Addition,
                Subtraction,
                Multiplication,
                Division
            }

            public static ExpressionTypes GetExpressionType(XElement expression)
            {
                if (expression.Name == Variable)
                {
                    return ExpressionTypes.Variable;
                }
                if (expression.Name == Constant)
                {
                    return ExpressionTypes.Constant;
                }
                return ExpressionTypes.Expression;
            }

            public static OperationTypes GetOperationType(XElement operation)
            {
                if (operation.Name == Addition)
                {
                    return OperationTypes.Addition;
                }
                if (operation.Name == Subtraction)
                {
                    return OperationTypes.Subtraction;
                }
                if (operation.Name == Multiplication)
                {
                    return OperationTypes.Multiplication;
                }
                // Division is the fallback, and it is only reached after IsOperation has accepted
                // the name, which leaves divide.
                return OperationTypes.Division;
            }

            public static bool IsOperation(XElement operation)
            {
                // Strings cast to XName carry no namespace, so only names without a namespace
                // match.
                return (new[] { Addition, Subtraction, Multiplication, Division })
                    .Any(a => (XName)a == operation.Name);
            }
        }
    }
}
