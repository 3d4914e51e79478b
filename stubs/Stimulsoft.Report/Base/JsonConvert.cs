// Stand-in for Stimulsoft.Base.Json.JsonConvert (the JSON serializer that Stimulsoft bundles): hands on to
// Newtonsoft.Json, which NuGet serves.
namespace Stimulsoft.Base.Json
{
    public static class JsonConvert
    {
        public static T DeserializeObject<T>(string value)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(value);
        }

        public static string SerializeObject(object value)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(value);
        }
    }
}
