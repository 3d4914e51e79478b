/*
 * Plain data holder carrying a link Id and an ObjectClassId.
 */
using OBVATO.Utilities;

namespace AlvoBex.Client
{
    public class ClassificationDefLinkViewModel
    {
        public int Id { get; set; }

        public int ObjectClassId { get; set; }
    }
}
