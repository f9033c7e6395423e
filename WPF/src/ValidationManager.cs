/*
 * Validates a whole form by walking its logical tree and running each binding's validation rules
 * against the bound properties' current values, collecting the elements that are left with errors.
 * Validate clears the list, runs the walk, then focuses the first invalid element; InvalidElements
 * and GetFirstInvalidElement reflect the last Validate call. MarkFieldAsInvalid uses the same walk
 * to attach a given message as an error to every bound property in a subtree, without touching the
 * list. Dependency properties are found by reflection over public static fields and properties, so
 * only those declared on the element's class hierarchy are checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace WPF
{
    public class ValidationManager
    {
        #region Properties

        /// <summary>
        /// Filled in logical-tree pre-order, so index 0 is the first invalid element met from the
        /// root down.
        /// </summary>
        private List<FrameworkElement> _invalidElements;
        public List<FrameworkElement> InvalidElements
        {
            get { return _invalidElements; }
            private set { _invalidElements = value; }
        }

        #endregion

        #region Constructors

        public ValidationManager()
        {
            _invalidElements = new List<FrameworkElement>();
        }

        #endregion

        /// <summary>
        /// Method used to valid all the element of a given element
        /// </summary>
        /// <param name="dep">Element to valid</param>
        /// <returns>Valid or not</returns>
        public bool Validate(DependencyObject dep)
        {
            bool valid = true;

            // Clearing first means an element fixed since the last call drops out of the list.
            _invalidElements.Clear();
            ExecuteValidationRules(dep);

            if (GetFirstInvalidElement() != null)
            {
                GetFirstInvalidElement().Focus();
                valid = false;
            }
            return valid;
        }

        /// <summary>
        /// Get the first invalid element
        /// </summary>
        /// <returns>First invalid element</returns>
        public FrameworkElement GetFirstInvalidElement()
        {
            if (_invalidElements.Count > 0)
            {
                return _invalidElements[0];
            }
            return null;
        }

        /// <summary>
        /// Method to execute validation rules on all the element in the elements tree
        /// </summary>
        private void ExecuteValidationRules(DependencyObject element)
        {
            // Only public static members are listed, the form in which dependency properties are
            // registered; GetDependencyProperty keeps those typed as DependencyProperty.
            MemberInfo[] properties = element.GetType().GetMembers(
                BindingFlags.FlattenHierarchy |
                BindingFlags.Public | BindingFlags.Static);
            foreach (MemberInfo mi in properties)
            {
                DependencyProperty dp = null;
                dp = GetDependencyProperty(mi, element);

                if (dp != null)
                {
                    // Validate the rule of the property
                    System.Windows.Data.Binding binding = BindingOperations.GetBinding(element, dp);
                    if (binding != null)
                    {

                        // ExceptionValidationRule is skipped by exact type match because it only
                        // reports exceptions raised during source updates; a subclass of it would
                        // still run.
                        foreach (ValidationRule rule in binding.ValidationRules)
                        {
                            // Validate the property using its validation rule
                            if (rule.GetType() != typeof(ExceptionValidationRule))
                            {
                                // The rule receives the target's current value, not the source
                                // value, along with the thread's culture. A failure is attached to
                                // the binding expression through MarkInvalid, so it shows up in
                                // Validation.GetErrors below.
                                if (!rule.Validate(element.GetValue(dp), Thread.CurrentThread.CurrentCulture).IsValid)
                                {
                                    BindingExpression expression = BindingOperations.GetBindingExpression(element, dp);
                                    ValidationError validationError = new ValidationError(rule, expression);

                                    Validation.MarkInvalid(expression, validationError);
                                }
                            }
                        }

                        if (element is FrameworkElement)
                        {
                            FrameworkElement elem = (FrameworkElement)element;
                            // The check reads all current errors on the element, so errors left
                            // over from earlier conversions or from MarkFieldAsInvalid also count;
                            // the Contains test keeps an element with several failing properties
                            // in the list once.
                            if (Validation.GetErrors(element).Count > 0 && !_invalidElements.Contains(elem))
                            {
                                _invalidElements.Add(elem);
                            }
                        }

                    }
                }
            }

            // The walk follows the logical tree, not the visual tree, so elements created by
            // templates are not visited; other DependencyObjects are checked, but their children
            // are not walked.
            if (element is FrameworkElement || element is FrameworkContentElement)
            {
                // Validate all the children
                foreach (object childAsObject in LogicalTreeHelper.GetChildren(element))
                {
                    if (childAsObject is DependencyObject)
                    {
                        ExecuteValidationRules((DependencyObject)childAsObject);
                    }
                }
            }
        }

        /// <summary>
        /// Every bound dependency property on the element and its logical descendants receives an
        /// error carrying errorMessage, with a new ExceptionValidationRule as the rule; properties
        /// without a binding are skipped.
        /// </summary>
        public void MarkFieldAsInvalid(DependencyObject element, string errorMessage)
        {
            MemberInfo[] properties = element.GetType().GetMembers(
                BindingFlags.FlattenHierarchy |
                BindingFlags.Public | BindingFlags.Static);
            foreach (MemberInfo mi in properties)
            {
                DependencyProperty dp = null;
                dp = GetDependencyProperty(mi, element);

                if (dp != null)
                {
                    // Validate the rule of the property
                    System.Windows.Data.Binding binding = BindingOperations.GetBinding(element, dp);
                    if (binding != null)
                    {
                        ExceptionValidationRule rule = new ExceptionValidationRule();
                        BindingExpression expression = BindingOperations.GetBindingExpression(element, dp);
                        ValidationError validationError = new ValidationError(rule, expression, errorMessage, null);

                        Validation.MarkInvalid(expression, validationError);
                    }
                }
            }

            if (element is FrameworkElement || element is FrameworkContentElement)
            {
                // Validate all the children
                foreach (object childAsObject in LogicalTreeHelper.GetChildren(element))
                {
                    if (childAsObject is DependencyObject)
                    {
                        MarkFieldAsInvalid((DependencyObject)childAsObject, errorMessage);
                    }
                }
            }
        }

        /// <summary>
        /// Method to get the dependency property of an element
        /// </summary>
        private DependencyProperty GetDependencyProperty(MemberInfo member, DependencyObject element)
        {
            // Fields and properties are both accepted, judged by IsAssignableFrom on the declared
            // type, and for a static member the element passed to GetValue is ignored. Any other
            // member kind or type gives null, which tells callers to skip the member.
            DependencyProperty dp = null;

            if (member.MemberType == MemberTypes.Field)
            {
                FieldInfo property = (FieldInfo)member;
                if (typeof(DependencyProperty).IsAssignableFrom(property.FieldType))
                {
                    dp = (DependencyProperty)property.GetValue(element);
                }
            }
            else if (member.MemberType == MemberTypes.Property)
            {
                PropertyInfo property = (PropertyInfo)member;
                if (typeof(DependencyProperty).IsAssignableFrom(property.PropertyType))
                {
                    dp = (DependencyProperty)property.GetValue(element, null);
                }
            }

            return dp;
        }
    }
}
