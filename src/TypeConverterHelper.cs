using System;
using System.ComponentModel;
using System.Globalization;

namespace WOP
{
    /// <summary>
    /// TypeConverterHelper
    /// </summary>
    internal static class TypeConverterHelper
    {

        #region Methods

        #region Public Methods
        /// <summary>
        /// Tries to convert a value by using the given converter.
        /// </summary>
        /// <returns>The converted value or the original value</returns>
        /// <param name="converter">TypeConverter desecribing the conversion to be applied</param>
        /// <param name="value">Value to be converted</param>
        internal static object DoConversionFrom(TypeConverter converter, object value)
        {
            // Starts as the input so that a missing converter, a null value or an unsupported
            // source type hands the value back unchanged.
            object o = value;
            try
            {
                if (converter != null &&
                    value != null &&
                    converter.CanConvertFrom(value.GetType()))
                {
                    // Invariant culture keeps the parse independent of the user's locale, so "1.5"
                    // reads the same on every machine.
                    o = converter.ConvertFrom(null, CultureInfo.InvariantCulture, value);
                }
            }
            catch (Exception ex)
            {
                // Only format failures are swallowed, and then the original value is returned; any
                // other exception escapes to the caller.
                if (ShouldEatException(ex))
                {
                    // We only want to eat certain exceptions that are thrown by
                    // object converters.
                    // We don't want to eat something like an OutOfMemoryException.
                }
                else
                {
                    // all other exceptions get rethrown here.
                    throw;
                }
            }
            return o;
        }

        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// Returns whether or not the exception should be caught for value conversion.
        /// Exceptions are only caught for FormatException
        /// or any exceptions wrapping it as inner exception.
        /// </summary>
        private static bool ShouldEatException(Exception e)
        {
            bool shouldEat = false;
            // Walks the whole inner-exception chain, so a FormatException wrapped at any depth
            // still counts.
            if (e.InnerException != null) // for TargetInvocationExceptions and the like
            {
                shouldEat |= ShouldEatException(e.InnerException);
            }
            shouldEat |= e is FormatException;
            return shouldEat;
        }
        #endregion Private Methods
        #region Internal methods
        internal static TypeConverter GetTypeConverter(Type type)
        {
            // Returns whatever converter TypeDescriptor registers for the type; callers still
            // check CanConvertFrom before use.
            return TypeDescriptor.GetConverter(type);
        }
        #endregion Internal methods
        #endregion Methods
    }
}
