/*
 * Sorts items for list views by a value reached through a dotted property path, optionally passed
 * through a value converter, with a chosen direction and placement of nulls. The constructor
 * splits the path once. Compare then walks the path by reflection on each call, converts both
 * values, applies the null rule, and defers to Comparer.Default, mirroring the sign for descending
 * order.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace OBVATO.Core.UI
{

    public class ComparerWithConverter : IComparer
    {
        private IValueConverter converter;
        private ListSortDirection direction;
        private string[]? sortMemberPaths;
        private bool nullValuesFirst;
        

        public ComparerWithConverter(IValueConverter converter, ListSortDirection direction ,string sortMemberPath, bool nullValuesFirst = true)
        {
            this.converter = converter;
            this.direction = direction;
            // An empty path or "." means the items themselves are compared.
            if (!string.IsNullOrEmpty(sortMemberPath) && !sortMemberPath.Equals("."))
            {
                if (sortMemberPath.Contains('.'))
                {
                    // For example, "Owner.Name" becomes ["Owner", "Name"], and each segment is
                    // read in turn.
                    this.sortMemberPaths = sortMemberPath.Split('.');
                }
                else
                {
                    this.sortMemberPaths = new string[] { sortMemberPath };
                }
            }
            else
            {
                this.sortMemberPaths = null;
            }
            this.nullValuesFirst = nullValuesFirst;

        }

        public int Compare(object? x, object? y)
        {
            int result;
            object xvalue = x;
            object yvalue = y;
            if (sortMemberPaths != null)
            {
                foreach (string sortMemberPath in sortMemberPaths)
                {
                    if (xvalue != null)
                    {
                        // Each segment is looked up on the runtime type of the current value. Once
                        // a value becomes null, the remaining segments are skipped for it and null
                        // takes part in the comparison.
                        xvalue = xvalue?.GetType().GetProperty(sortMemberPath).GetValue(xvalue, null);
                    }
                    if (yvalue != null)
                    {
                        yvalue = yvalue?.GetType().GetProperty(sortMemberPath).GetValue(yvalue, null);
                    }
                }
            }
            if (converter != null)
            {
                // Both values are converted with string as the target type and no parameter. The
                // converted results, not the raw values, are what get ordered.
                xvalue = converter.Convert(xvalue, typeof(string), null, CultureInfo.CurrentCulture);
                yvalue = converter.Convert(yvalue, typeof(string), null, CultureInfo.CurrentCulture);
            }
            if (direction == ListSortDirection.Ascending)
            {
                // When nullValuesFirst is true no early return happens, and Comparer.Default
                // orders null before any non-null value.
                if (!this.nullValuesFirst)
                {
                    if (xvalue == null && yvalue != null)
                    {
                        return 1;
                    }
                    else if (xvalue != null && yvalue == null)
                    {
                        return -1;
                    }
                }
                result = Comparer.Default.Compare(xvalue, yvalue);
            }
            else
            {
               
                // These returns come before the sign is mirrored below, so nulls still end up last
                // when nullValuesFirst is false.
                if (!this.nullValuesFirst)
                {
                    if (xvalue == null && yvalue != null)
                    {
                        return 1;
                    }
                    else if (xvalue != null && yvalue == null)
                    {
                        return -1;
                    }
                }
                // With nullValuesFirst true, null against a value gives -1 from Comparer.Default,
                // and mirroring turns that into 1, so in descending order such nulls sort after
                // the values.
                result = Comparer.Default.Compare(xvalue, yvalue) * -1;
            }
            return result;
        }
    }
}
