/*
 * An object ordered within its collection by an integer rank.
 */
namespace OBVATO.Core.DataObjects
{
    public interface IRankableObject
    {
        int Rank { get; set; }
    }
}
