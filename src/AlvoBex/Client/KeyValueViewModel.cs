/*
 * A string key and value pair, used as one entry of a LocalizableStringViewModel.
 */
namespace AlvoBex.Client
{
    public class KeyValueViewModel
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
