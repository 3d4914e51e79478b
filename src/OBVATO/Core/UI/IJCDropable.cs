/*
 * Drop-target contract that receives dropped data and exposes its item source.
 */
using System.Collections;

namespace OBVATO.Core.UI
{
    public interface IJCDropable
    {
        void Drop(object data);

        IEnumerable ItemsSource { get; set; }
    }
}
