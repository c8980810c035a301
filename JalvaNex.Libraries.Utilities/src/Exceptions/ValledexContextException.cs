/*
 * Wraps another exception with an optional user-facing message, a retry flag and a list of context
 * strings that callers add as it propagates. The static FormatContext helpers build context
 * strings of the form "name - key=value;" for AddContext. ToLongString renders the message, the
 * contexts and the whole inner-exception chain for logging.
 */
using JalvaNex.Libraries.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

namespace JalvaNex.Libraries.Utilities.Exceptions
{
    public class ValledexContextException : Exception
    {
        /// <summary>
        /// Static, so one lock is shared by every instance; it guards _contexts during AddContext.
        /// </summary>
        private static readonly object ContextsLock = new object();
        private readonly List<string> _contexts;

        public string UserFriendlyMessage { get; set; }

        public bool CanRetry { get; set; }

        /// <summary>
        /// Each access returns a new read-only wrapper over the live list, so entries can only be
        /// added through AddContext.
        /// </summary>
        public IReadOnlyList<string> Contexts => new ReadOnlyCollection<string>(_contexts);

        public override string Message
        {
            get
            {
                // The base is built with an empty message, so this order decides what callers see:
                // the user-facing text, else the inner exception's message, else an empty string.
                if (!this.UserFriendlyMessage.IsNullOrEmpty())
                    return this.UserFriendlyMessage;
                else if (this.InnerException != null)
                    return this.InnerException.Message;
                else
                    return "";
            }
        }

        public ValledexContextException(Exception innerException, string userFriendlyMessage = "") : base("", innerException)
        {
            this.UserFriendlyMessage = userFriendlyMessage;
            this._contexts = new List<string>();
        }

        public ValledexContextException(Exception innerException, string methodName, string context, string userFriendlyMessage = "") : this(innerException, userFriendlyMessage)
        {
            // Records one context entry built from the "{0}.{1}" template over methodName and
            // context.
            AddContext("{0}.{1}".SafeFormatTemplate(new object[] { methodName, context }));
        }

        public static string FormatContext(string context, string parameter, object value)
        {
            // The " - " separator is added only when absent, so a string already returned by
            // FormatContext can be passed back in to add more parameters without repeating it.
            if (!context.Contains(" - ")) context += " - ";
            return "{0}{1}={2};".SafeFormatTemplate(new object[] { context, parameter, value });
        }

        public static string FormatContext(string context, params Tuple<string, object>[] parameters)
        {
            if (!context.Contains(" - ")) context += " - ";
            var ctx = new StringBuilder(context);
            foreach (var param in parameters)
            {
                // Unlike the single-parameter overload, each pair here ends with "; ", including a
                // trailing space.
                ctx.Append("{0}={1}; ".SafeFormatTemplate(new object[] { param.Item1, param.Item2 }));
            }
            return ctx.ToString();
        }

        public void AddContext(string context)
        {
            lock (ContextsLock)
            {
                _contexts.Add(context);
            }
        }

        public string ToLongString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(this.GetType().ToString());

            if (!this.UserFriendlyMessage.IsNullOrEmpty())
                sb.AppendLine(this.UserFriendlyMessage);

            if (this.Contexts.SafeCount() > 0)
            {
                sb.AppendLine("Context:");
                foreach (var ctx in this.Contexts)
                {
                    sb.AppendLine(" " + ctx);
                }
            }

            if (this.InnerException != null)
            {
                sb.AppendLine("- Inner Exception -");
                // The outer exception's own stack trace is not written; only the inner exceptions
                // get their type, message and stack trace.
                this.WriteExceptionRecursively(this.InnerException, sb);
            }

            return sb.ToString();
        }

        protected void WriteExceptionRecursively(Exception e, StringBuilder sb)
        {
            sb.AppendLine(e.GetType().ToString());
            sb.AppendLine(e.Message);
            sb.AppendLine(e.StackTrace);

            if (e.InnerException != null)
            {
                sb.AppendLine("- Inner Exception -");
                this.WriteExceptionRecursively(e.InnerException, sb);
            }
        }
    }
}
