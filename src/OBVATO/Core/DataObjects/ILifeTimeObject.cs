/*
 * An object valid over a period; either bound may be null.
 */
using System;
namespace OBVATO.Core.DataObjects
{
    public interface ILifetimeObject
    {
        DateTime? Start { get; set; }
        DateTime? End { get; set; }
    }
}
