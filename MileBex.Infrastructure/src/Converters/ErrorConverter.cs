/*
 * Turns a control's list of validation errors into one display string, taken from the first error
 * only. An empty or missing list gives an empty string.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Controls;
using System.Reflection;

namespace MileBex.Infrastructure.Converters
{
    public class ErrorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, 
            object parameter, System.Globalization.CultureInfo culture)
        {
            IList<ValidationError> errors = value as IList<ValidationError>;
            if (errors == null || errors.Count == 0)
            {
                return string.Empty;
            }

            Exception ex = errors[0].Exception;

            if (ex != null)
            {
                // Exceptions thrown inside a property setter that is invoked through reflection
                // arrive wrapped in TargetInvocationException. One layer is removed so that the
                // setter's own message shows.
                if (ex is TargetInvocationException)
                {
                    ex = ex.InnerException;
                }

                return ex.Message;
            }

            // An error that carries no exception, such as one produced by a ValidationRule,
            // returns its ErrorContent object as it is.
            return errors[0].ErrorContent;
        }

        /// <summary>
        /// One-way: the value is not written back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
