/*
 * Normalizes failures from the courier API and from local exceptions into one error shape: a code,
 * message, detail, category and HTTP status text. For HTTP responses, 400 and 401 bodies are
 * parsed as the API's own error JSON. Other statuses get a generic unknown_api_error built from
 * the reason phrase. Exceptions map to exception_error or communication_error, with their stack
 * trace as detail.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace PelviDor.Mobile.Plugins.Courier.Common
{
    public class ErrorInfo
    {
        public string Code { get; set; }
        public string Message { get; set; }
        public object Detail { get; set; }
        public ErrorTypeEnum ErrorType { get; set; }
        /// <summary>
        /// Decimal status text such as "404" for HTTP errors; it stays empty for exception-based
        /// errors. Callers compare it as a string.
        /// </summary>
        public string HttpStatus { get; set; } = "";

        private ErrorInfo()
        {
            
        }

        internal static async Task<ErrorInfo> GetErrorInfoAsync(HttpResponseMessage responseMessage)
        {
            if (responseMessage.StatusCode 
                is HttpStatusCode.BadRequest 
                or HttpStatusCode.Unauthorized)
            {
                // A body that is not JSON, or an empty body, gets the generic "unknown_api_error"
                // with this status.
                ErrorInfo result;
                try
                {
                    // Newtonsoft matches property names case-insensitively, so a body field named
                    // code fills Code; a JSON null body deserializes to null and reaches the
                    // fallback below.
                    result = JsonConvert.DeserializeObject<ErrorInfo>(await
                                                                          responseMessage.Content
                                                                                         .ReadAsStringAsync());
                }
                catch (JsonReaderException)
                {
                    result = null;
                }
                result ??= GetErrorInfo("unknown_api_error",
                                        responseMessage.ReasonPhrase ?? string.Empty,
                                        string.Empty,
                                        ErrorTypeEnum.ApiError);
                // Guarantees a non-null Detail when the parsed body left it out.
                if (result.Detail == null)
                {
                    result.Detail = string.Empty;
                }
                // Status text and category are always overwritten here, so body values for these
                // fields are ignored; a 401 yields HttpStatus "401".
                result.HttpStatus = ((int)responseMessage.StatusCode).ToString();
                result.ErrorType = ErrorTypeEnum.ApiError;
                return result;
            }

            var errorInfo = GetErrorInfo("unknown_api_error",
                                     responseMessage.ReasonPhrase,
                                     string.Empty,
                                     ErrorTypeEnum.ApiError);
            errorInfo.HttpStatus = ((int)responseMessage.StatusCode).ToString();
            return errorInfo;
        }

        internal static ErrorInfo GetErrorInfo(Exception ex)
        {
            // Any exception routed here is tagged exception_error, with its stack trace as Detail.
            return GetErrorInfo("exception_error", ex.Message, ex.StackTrace, ErrorTypeEnum.Exception);
        }

        internal static ErrorInfo GetErrorInfo(HttpRequestException requestException)
        {
            return GetErrorInfo("communication_error", 
                                requestException.Message, 
                                requestException.StackTrace,
                                ErrorTypeEnum.CommunicationError);
        }

        /// <summary>
        /// Builds every error that is not parsed from a response body; a null code, message or
        /// detail throws ArgumentNullException instead of producing a partial error.
        /// </summary>
        internal static ErrorInfo GetErrorInfo(string code, string message, string detail, ErrorTypeEnum errorType)
        {
            return new ErrorInfo
                   {
                       Code      = code    ?? throw new ArgumentNullException(nameof(code)),
                       Message   = message ?? throw new ArgumentNullException(nameof(message)),
                       Detail    = detail  ?? throw new ArgumentNullException(nameof(detail)),
                       ErrorType = errorType
                   };
        }
    }
}
