/*
 * Flattens an exception and its inner-exception chain into one string, outermost first, either as
 * messages joined by " + " or with type names and stack traces.
 */
using System;
using System.Text;

namespace JalvaNex.Libraries.Utilities.Extensions
{
    public static class ExceptionExtensions
    {
        public static string GetFullDescription(this Exception ex)
        {
            var exMsg = new StringBuilder(ex.Message);
            if (ex.InnerException != null)
            {
                exMsg.Append(" + ");
                exMsg.Append(GetFullDescription(ex.InnerException));
            }
            return exMsg.ToString();
        }
        
        public static string GetFullDescriptionWithStackTrace(this Exception exception)
        {
            // Each level is rendered as "TypeName: message", then a newline, a tab and its stack
            // trace, with "\nInnerException was " before the next level; a null Message shows as
            // "-".
            if (exception == null) return "null exception";

            if (exception.InnerException != null)
            {
                var innerException = exception.InnerException.GetFullDescriptionWithStackTrace();
                return exception.GetType().Name + ": " + (exception.Message ?? "-") + "\n\t" + exception.StackTrace + "\nInnerException was " + innerException;
            }
            return exception.GetType().Name + ": " + (exception.Message ?? "-") + "\n\t" + exception.StackTrace;
        }
    }
}
