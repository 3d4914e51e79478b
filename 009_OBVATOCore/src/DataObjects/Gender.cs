using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Male is zero, so an uninitialized Gender reads as Male.
    /// </summary>
    public enum Gender
    {
        [LocalizableDescription("ActorGenderMale", typeof(CoreStrings))]
        Male = 0,
        [LocalizableDescription("ActorGenderFemale", typeof(CoreStrings))]
        Female = 1,
        [LocalizableDescription("ActorNotGendered", typeof(CoreStrings))]
        NotGendered = 2
    }
}
