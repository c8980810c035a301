using System;

namespace PelviDor.Mobile.Resources.Remote.Portable
{
		/// <summary>
		/// Empty Upload Response exception.
		/// </summary>
		public class EmptyUploadResponseException : Exception
		{
				#region Constructors

				/// <summary>
				/// Initializes a new instance of the
				/// <see cref="T:PelviDor.Mobile.Resources.Remote.Portable.EmptyUploadResponseException"/> class.
				/// </summary>
				public EmptyUploadResponseException ()
				{
				}

				/// <summary>
				/// Initializes a new instance of the
				/// <see cref="T:PelviDor.Mobile.Resources.Remote.Portable.EmptyUploadResponseException"/> class.
				/// </summary>
				/// <param name="message">Message.</param>
				public EmptyUploadResponseException (string message) : base (message)
				{
				}

				/// <summary>
				/// Initializes a new instance of the
				/// <see cref="T:PelviDor.Mobile.Resources.Remote.Portable.EmptyUploadResponseException"/> class.
				/// </summary>
				/// <param name="message">Message.</param>
				/// <param name="innerException">Inner exception.</param>
				public EmptyUploadResponseException (string message, Exception innerException) : base (message, innerException)
				{
				}

				#endregion
		}
}
