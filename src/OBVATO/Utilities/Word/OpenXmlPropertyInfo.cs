namespace OBVATO.Utilities.Word
{
    /// <summary>
    /// A custom document property to write: its name and its text value.
    /// </summary>
    public class OpenXmlPropertyInfo
    {
        public OpenXmlPropertyInfo(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }
}
