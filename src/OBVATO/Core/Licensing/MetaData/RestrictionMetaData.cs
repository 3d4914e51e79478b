using OBVATO.Core.DataObjects;

namespace OBVATO.Core.Licensing.MetaData
{
    /// <summary>
    /// A restriction that an access type allows: its kind, whether it is shown to the
    /// administrator and its level (as the licence server describes it in the access type's
    /// definition).
    /// </summary>
    public class RestrictionMetaData
    {
        public RestrictionType Type { get; set; }

        public bool Display { get; set; }

        public RestrictionLevel Level { get; set; }
    }
}
