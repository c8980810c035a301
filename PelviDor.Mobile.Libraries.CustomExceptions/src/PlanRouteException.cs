/*
 * Declares an exception type with no state of its own; each constructor passes its arguments
 * straight to the matching Exception constructor.
 */
using System;
using System.Runtime.Serialization;

namespace PelviDor.Mobile.Libraries.CustomExceptions
{
    public class PlanRouteException : Exception
    {
        public PlanRouteException()
        {
        }

        public PlanRouteException(string message) : base(message)
        {
        }

        public PlanRouteException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor, used to rebuild the exception from SerializationInfo; derived
        /// types can chain to it.
        /// </summary>
        protected PlanRouteException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
