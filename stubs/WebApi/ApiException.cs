// Stand-in for the web API's error replies (stubs/WebApi): an error the client parses, see
// ResponseError (evsaNor.ApiCommunication2).
using System;
using evsaNor.Sync.ConstantValues;
using Newtonsoft.Json;

namespace WebApi
{
    /// <summary>
    /// Sent as {"error":"&lt;code name&gt;","error_description":"&lt;text&gt;"} with a 4xx status.
    /// ResponseError splits that body on ',' and ':' and reads the code by position, so the text
    /// must hold neither; Body() replaces them.
    /// </summary>
    public class ApiException : Exception
    {
        public int StatusCode { get; }
        /// <summary>
        /// A LANDAVIKApplicationError name, or another word (the client reads it as WebApiUndefined).
        /// </summary>
        public string Code { get; }

        public ApiException(int statusCode, LANDAVIKApplicationError code, string message)
            : this(statusCode, code.ToString(), message)
        {
        }

        public ApiException(int statusCode, string code, string message)
            : base(message)
        {
            StatusCode = statusCode;
            Code = code;
        }

        public LANDAVIKApplicationError ErrorCode
        {
            get
            {
                return Enum.TryParse(Code, out LANDAVIKApplicationError code) ? code : LANDAVIKApplicationError.WebApiUndefined;
            }
        }

        public string Body()
        {
            return JsonConvert.SerializeObject(new { error = Code, error_description = CleanText(Message) });
        }

        public static string CleanText(string text)
        {
            return (text ?? string.Empty).Replace(",", " ").Replace(":", " -").Replace("{", "(").Replace("}", ")").Replace("\"", "'").Replace("\\", "/");
        }

        public static ApiException BadRequest(string message)
        {
            return new ApiException(400, "invalid_request", message);
        }
    }
}
