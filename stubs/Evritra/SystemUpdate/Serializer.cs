// Stand-in for the vendor's JSON serializer helper (Newtonsoft.Json underneath).
using Newtonsoft.Json;

namespace Evritra.Modern.CoreTypes.Utilities
{
    public static class Serializer
    {
        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
