/*
 * A report is a list that loads its rows by criteria, from an offset, up to a limit.
 */
using System.Collections;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    public interface IBaseReport : IList
    {
        Status Load(ICriteria criteria = null, int offset = 0, int limit = 0);
    }
}
