// Stand-in for the unserved package BinaryFormatter (namespace BinaryFormatter): only
// BinaryConverter.Serialize/Deserialize<T>, which ApiRequestManager uses for large payloads.
// The bytes are the UTF-8 JSON of the object (Newtonsoft.Json), so Deserialize<T> reads back
// what Serialize wrote; they are not the original package's binary format.
using System.Text;
using Newtonsoft.Json;

namespace BinaryFormatter
{
    public class BinaryConverter
    {
        public byte[] Serialize(object obj)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj));
        }

        public T Deserialize<T>(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return default(T);
            }

            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data));
        }
    }
}
