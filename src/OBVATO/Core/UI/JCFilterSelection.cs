/*
 * Pairs a filter name with one selected value as two settable strings, both given through the
 * constructor.
 */
namespace OBVATO.Core.UI
{
    public class JCFilterSelection
    {
        public JCFilterSelection(string filter, string value)
        {
            Filter = filter;
            Value = value;
        }
        #region Accessors
        public string Filter { get; set; }
        public string Value { get; set; }
        #endregion
    }
}
