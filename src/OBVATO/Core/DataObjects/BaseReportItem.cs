using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// One read-only row of a report: the values read by the report's data access collector,
    /// looked up by attribute on each access.
    /// </summary>
    public class BaseReportItem : INotifyPropertyChanged
    {
        private static readonly Regex s_TrailingStringId = new Regex(@"\((\d+)\)\s*$");

        public BaseReportItem(JCAttributeCollection attributes, Context context)
        {
            Attributes = attributes ?? new JCAttributeCollection();
            Context = context;
        }

        /// <summary>
        /// The id of the reported object (the collector's "prefix_id" column).
        /// </summary>
        public int Id
        {
            get { return System.Convert.ToInt32(Attributes[StandardAttributes.Id]); }
        }

        /// <summary>
        /// The property ids of the reported object (BaseReportAttributes.Properties), empty when
        /// the report reads none.
        /// </summary>
        public IEnumerable<int> Properties
        {
            get { return Attributes[BaseReportAttributes.Properties] as int[] ?? new int[0]; }
        }

        public JCAttributeCollection Attributes { get; private set; }

        public Context Context { get; private set; }

        /// <summary>
        /// The lines of a column read as "text (string id)", each id replaced by its text in the
        /// string list: "514-555-1234 (3)" gives "514-555-1234 (Office)".
        /// </summary>
        protected string[] FormatLinesWithStringId(object value, string stringListType)
        {
            string[] lines = value as string[];
            if (lines == null)
                return new string[0];

            LocalizableStringManager manager = Singleton<LocalizableStringManager>.Instance;
            return lines.Where(x => x != null).Select(line =>
            {
                Match match = s_TrailingStringId.Match(line);
                if (!match.Success)
                    return line;
                string text = manager.GetText(stringListType, int.Parse(match.Groups[1].Value), Context);
                return line.Substring(0, match.Index) + "(" + text + ")";
            }).ToArray();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
