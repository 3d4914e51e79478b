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
        NotGendered = 2,

        // The other names callers give these values (no list of the program is built from the
        // members of Gender): an undefined, unknown or absent gender reads as Male, the zero value.
        Undefined = Male, Unknown = Male, None = Male,
        Homme = Male, Femme = Female, NonBinaire = NotGendered, Other = NotGendered
    }
}
