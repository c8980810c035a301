using System;

namespace JalvaNex.Libraries.Utilities.Results
{
    /// <summary>
    /// Outcome of a function that can fail without throwing: Successful tells whether Result holds
    /// the answer; a failed result may carry the error text or exception that caused it.
    /// </summary>
    public class FunctionResult<T>
    {
        #region Properties

        public bool Successful { get; private set; }

        public T Result { get; private set; }

        public string ErrorMessage { get; private set; }

        public Exception Exception { get; private set; }

        #endregion

        #region Factory

        /// <summary>A failed result with no details.</summary>
        public static FunctionResult<T> Error => new FunctionResult<T> { Successful = false };

        public static FunctionResult<T> Success(T result)
        {
            return new FunctionResult<T> { Successful = true, Result = result };
        }

        public static FunctionResult<T> ErrorWithDetails(string errorMessage)
        {
            return new FunctionResult<T> { Successful = false, ErrorMessage = errorMessage };
        }

        public static FunctionResult<T> ErrorWithDetails(Exception exception)
        {
            return new FunctionResult<T> { Successful = false, ErrorMessage = exception?.Message, Exception = exception };
        }

        #endregion
    }
}
