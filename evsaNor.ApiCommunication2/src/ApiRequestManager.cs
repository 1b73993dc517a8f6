/*
 * Holds process-wide connection settings and the login token as static properties, and wraps
 * serialization: JSON through Newtonsoft.Json for text bodies and a BinaryConverter for byte
 * bodies. The Build methods turn an object into HttpContent ready to attach to a request.
 * WebApiHttpClient reads the addresses and TOKEN from here on every call, so setting them affects
 * every client at once.
 */
using System.Net.Http;
using Newtonsoft.Json;
using BinaryFormatter;
using System.Net.Http.Headers;

namespace evsaNor.ApiCommunication2
{
    public class ApiRequestManager
    {
        /// <summary>
        /// Shared by every client instance. When non-null it is added as the Authorization header
        /// of each request, and Logout sets it back to null.
        /// </summary>
        public static LoginTokenContract TOKEN { get; set; }
        public static string LoginPage { get; set; }
        /// <summary>
        /// Set only when a client is created with a non-empty prefix; when non-blank it is used
        /// before BaseAddress when building request addresses.
        /// </summary>
        public static string ApiAddress { get; private set; }
        public static string BaseAddress { get; private set; }

        private ApiRequestManager()
        {
        }

        public static void SetBaseAddress(string address)
        {
            BaseAddress = address;
        }

        public static void SetApiAddress(string apiAddress)
        {
            ApiAddress = apiAddress;
        }

        public static T Deserialize<T>(string jsonV)
        {
            return JsonConvert.DeserializeObject<T>(jsonV);
        }

        public static string Serialize<T>(T objToSerialize)
        {
            return JsonConvert.SerializeObject(objToSerialize);
        }

        public static byte[] SerializeBigData<T>(T objToSerialize)
        {
            return new BinaryConverter().Serialize(objToSerialize);
        }

        public static T DeserializeBigData<T>(byte[] arrayToDeserialize)
        {
            return new BinaryConverter().Deserialize<T>(arrayToDeserialize);
        }

        public static StringContent BuildMessageContent(object objectToSerialize)
        {
            var httpContent = new StringContent(Serialize(objectToSerialize));
            // StringContent defaults to text/plain with UTF-8, and only the media type is replaced
            // here, so the header becomes application/json with the UTF-8 charset kept.
            httpContent.Headers.ContentType.MediaType = "application/json";
            return httpContent;
        }

        public static StringContent BuildMessageContent<T>(T objectToSerialize)
        {
            var httpContent = new StringContent(Serialize(objectToSerialize));
            httpContent.Headers.ContentType.MediaType = "application/json";
            return httpContent;
        }

        public static ByteArrayContent BuildMessageContentByteArray<T>(T objectToSerialize)
        {
            var httpContent = new ByteArrayContent(SerializeBigData(objectToSerialize));
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/x-binary");
            return httpContent;
        }
    }
}
