/*
 * Holds filter/value selections and converts them to and from a text form with one "filter:value"
 * line per selection, so they can be kept in settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// The list of JCS filters selections. 
    /// </summary>
    public class JCCustomFilterSelections : List<JCFilterSelection>
    {
        public void Add(string filter, string value)
        {
            Add(new JCFilterSelection(filter, value));
        }

        /// <summary>
        /// List of selections in string format for settings storage.
        /// </summary> 
        public string StringSettings
        {
            get { return string.Join(Environment.NewLine,this.Select(x=>x.Filter + ":" + x.Value).ToArray()); }
            set {
                // Assigning the text replaces every current selection.
                Clear();
                var sels = value.Replace(Environment.NewLine, "\n").Split(new char[] { '\n' });
                foreach (var s in sels)
                {
                    var ind = s.IndexOf(':');
                    // A line is split at its first colon and kept only if that colon is not at
                    // index 0. For example, "a:b:c" gives ("a","b:c"), while ":x" or a line
                    // without a colon is skipped.
                    if (ind > 0 && s.Length > ind)
                        Add(s.Substring(0,ind),s.Substring(ind+1));
                }
            }
        }
    }


}
