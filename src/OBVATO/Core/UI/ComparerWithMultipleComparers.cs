/*
 * Chains comparers for multi-key sorting. Each comparer is tried in array order and the first
 * non-zero result wins, so later comparers only break ties. Zero is returned when all of them
 * agree.
 */
using System.Collections;

namespace OBVATO.Core.UI
{
    public class ComparerWithMultipleComparers : IComparer
    {
        IComparer[] comparers;

        public ComparerWithMultipleComparers(IComparer[] comparers)
        {
            this.comparers = comparers;
        }

        public int Compare(object x, object y)
        {
            foreach (IComparer comparer in comparers)
            {
                int result = comparer.Compare(x, y);
                if (result != 0)
                    return result;
            }
            return 0;
        }
    }
}
