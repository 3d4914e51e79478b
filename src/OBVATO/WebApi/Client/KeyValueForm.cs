/*
 * Plain data holder for one string key and its string value.
 */
namespace OBVATO.WebApi.Client
{
    public class KeyValueForm
    {   
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
