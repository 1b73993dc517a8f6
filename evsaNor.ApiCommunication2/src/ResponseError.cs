/*
 * Turns a failed HTTP exchange into an error record that carries the status code, the raw message
 * and, when one can be derived, an application exception with an internal error code. Three
 * factories cover a response body, a thrown exception and a fixed client-side code. The body
 * parser understands two shapes: an object whose first field is an error code and whose second
 * field is the message, or fields named InternalErrorCode and Message. GetErrorCode and
 * GetErrorMessage then read back the code and a display text, falling back to resource strings
 * when nothing specific was parsed.
 */
using System;
using System.Linq;
using System.Net;

using evsaNor.Sync;
using evsaNor.Sync.ConstantValues;
using evsaNor.Sync.Exceptions;

namespace evsaNor.ApiCommunication2
{
    public class ResponseError
    {
        #region Public Properties

        public string ErrorMessage { get; set; }
        public HttpStatusCode ERROR_CODE { get; set; }
        public LANDAVIKApplicationException LANDAVIKException { get; set; }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Removes every brace and double quote so the body can be split on commas and colons as
        /// plain text; a value that contains a comma or colon is therefore cut at it.
        /// </summary>
        private static string NormalizeMessage(string errorMessage)
        {
            return errorMessage
                        .Replace("{", string.Empty)
                        .Replace("}", string.Empty)
                        .Replace("\"", string.Empty);
        }

        /// <summary>
        /// Example: {"error":"LoginDataIsNotValid","error_description":"x"} normalizes to
        /// error:LoginDataIsNotValid,error_description:x, and the first field's text after its
        /// colon parses to LoginDataIsNotValid. A body with only one field, or with an unknown
        /// name, yields WebApiUndefined.
        /// </summary>
        private static LANDAVIKApplicationError FindErrorCode(string errorMessage)
        {
            LANDAVIKApplicationError resultCode = LANDAVIKApplicationError.WebApiUndefined;
            string[] parameters = NormalizeMessage(errorMessage)
                                .Split(',');
            // A first field without a colon leaves WebApiUndefined.
            if (parameters.Length > 1 && Enum.TryParse(parameters[0].Split(':').ElementAtOrDefault(1), out LANDAVIKApplicationError result))
            {
                resultCode = result;
            }

            return resultCode;
        }

        /// <summary>
        /// Takes the text after the first colon of the second field, so the example above gives x.
        /// With fewer than two fields, or no colon in the second field, the result is an empty
        /// string.
        /// </summary>
        private static string FindErrorMessage(string errorMessage)
        {
            string res = string.Empty;
            string[] parameters = NormalizeMessage(errorMessage)
                                    .Split(',');
            if (parameters.Length > 1)
            {
                res = parameters[1].Split(':').ElementAtOrDefault(1) ?? res;
            }

            return res;
        }

        private static LANDAVIKApplicationException Deserialize(string errorMessage)
        {
            LANDAVIKApplicationException res = null;
            // Case-sensitive substring test over the whole body, so any occurrence of error,
            // whether in a key or a value, selects the first format.
            if (errorMessage.Contains("error"))
            {
                LANDAVIKApplicationError code = FindErrorCode(errorMessage);
                res = new LANDAVIKApplicationException(FindErrorMessage(errorMessage), code);
            }
            else
            {
                // This branch works on the body without normalizing it, so the value after each
                // colon is parsed as it stands, with no quotes or braces stripped.
                string[] fields = errorMessage.Split(',');
                // SingleOrDefault throws InvalidOperationException when more than one field
                // contains the text; when none does, the method returns null.
                string pErrorCode = fields.SingleOrDefault(p => p.Contains("InternalErrorCode"));
                if (pErrorCode != null)
                {
                    LANDAVIKApplicationError resultCode = LANDAVIKApplicationError.WebApiUndefined;
                    string[] parameters = pErrorCode.Split(':');
                    if (parameters.Count() > 1 && Enum.TryParse(parameters[1], out LANDAVIKApplicationError result))
                    {
                        resultCode = result;
                    }

                    string resMessage = string.Empty;
                    // Matches any field containing Message, and keeps only the text between its
                    // first and second colon.
                    string pMessage = fields.SingleOrDefault(p => p.Contains("Message"));
                    if (pMessage != null)
                    {
                        resMessage = pMessage.Split(':')[1];
                    }

                    res = new LANDAVIKApplicationException(resMessage, resultCode);
                }
            }

            return res;
        }

        #endregion Private Methods

        #region Public Methods

        public static ResponseError SetError(string errorMessage, HttpStatusCode errorCode)
        {
            // Strips backslashes and double quotes from both ends, as found when the body is
            // itself a JSON-encoded string; characters inside are left alone.
            errorMessage = errorMessage.Trim('\\', '"');
            LANDAVIKApplicationException ex = Deserialize(errorMessage);
            // A 401 whose body gave no exception still gets LoginDataIsNotValid. Any other
            // unparsed status keeps a null exception, which GetErrorMessage reports as unknown.
            if (ex == null
                && errorCode == HttpStatusCode.Unauthorized)
            {
                ex = new LANDAVIKApplicationException("Dane logowanie są nieaktualne.", LANDAVIKApplicationError.LoginDataIsNotValid);
            }

            return new ResponseError()
            {
                ERROR_CODE = errorCode,
                ErrorMessage = errorMessage,
                LANDAVIKException = ex
            };
        }

        /// <summary>
        /// Uses the inner exception's message when present; only 401 and 503 get an application
        /// error, others leave LANDAVIKException null.
        /// </summary>
        public static ResponseError SetError(Exception ex, HttpStatusCode errorCode)
        {
            ResponseError error = new ResponseError()
            {
                ERROR_CODE = errorCode,
                ErrorMessage = ex.InnerException == null ? ex.Message : ex.InnerException.Message,
                LANDAVIKException = null
            };

            if (errorCode == HttpStatusCode.Unauthorized)
            {
                error.LANDAVIKException = new LANDAVIKApplicationException(ex, LANDAVIKApplicationError.LoginDataIsNotValid);
            }
            else if (errorCode == HttpStatusCode.ServiceUnavailable)
            {
                error.LANDAVIKException = new LANDAVIKApplicationException(ex, LANDAVIKApplicationError.ServerCouldNotBeReached);
            }

            return error;
        }

        /// <summary>
        /// Used for failures detected on the client side. The status is always BadRequest whatever
        /// the code, and codes not listed get the generic unknown-error text.
        /// </summary>
        public static ResponseError SetError(LANDAVIKApplicationError errCode)
        {
            string message;
            switch (errCode)
            {
                case LANDAVIKApplicationError.NoInternetConnection:
                    message = "Brak połączenia z siecią.";
                    break;
                case LANDAVIKApplicationError.ConnectionTimeout:
                    message = "Upłynął limit czasu na połączenie.";
                    break;
                default:
                    message = "Nieznany błąd.";
                    break;
            }

            return new ResponseError()
            {
                ERROR_CODE = HttpStatusCode.BadRequest,
                ErrorMessage = message,
                LANDAVIKException = new LANDAVIKApplicationException(message, errCode)
            };
        }

        /// <summary>
        /// WebApiUndefined both when there is no exception and when parsing found no known code.
        /// </summary>
        public LANDAVIKApplicationError GetErrorCode()
        {
            var res = LANDAVIKApplicationError.WebApiUndefined;
            if (LANDAVIKException != null)
            {
                res = LANDAVIKException.InternalErrorCode;
            }

            return res;
        }

        /// <summary>
        /// There are three outcomes. With no exception you get the unknown-communication resource,
        /// and with an undefined code you get the general communication resource. Otherwise the
        /// inner exception's message is used if present, else the exception's own message with
        /// surrounding quotes trimmed.
        /// </summary>
        public string GetErrorMessage()
        {
            string res = GlobalResource.ApiErrorCommunicationUnknown;
            if (LANDAVIKException != null)
            {
                if (LANDAVIKException.InternalErrorCode == LANDAVIKApplicationError.WebApiUndefined)
                {
                    res = GlobalResource.ApiErrorCommunication;
                }
                else
                {
                    res = LANDAVIKException.InnerException?.Message ?? LANDAVIKException.Message.Trim('"');
                }
            }

            return res;
        }

        #endregion Public Methods
    }
}
