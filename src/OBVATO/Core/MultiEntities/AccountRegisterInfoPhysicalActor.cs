/*
 * Holds a person's registration and builds from it an unsaved physical actor: IsValid adds a
 * last-name requirement to the base check, and CreateActor copies the names and gender, with
 * French as the language when none is given.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// The registration of a person's account: first and last names, gender and title (the
    /// system id of the person's title).
    /// </summary>
    public class AccountRegisterInfoPhysicalActor : AccountRegisterInfo
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public Gender Gender { get; set; }
        public int Title { get; set; }

        public override bool IsValid(bool checkPassword = true)
        {
            // Only the last name is required; a blank first name still passes.
            return base.IsValid(checkPassword) && !string.IsNullOrWhiteSpace(LastName);
        }

        public override Actor CreateActor(Context context)
        {
            var actor = new PhysicalActor(context)
            {
                FirstName = FirstName,
                LastName = LastName,
                Gender = Gender,
                Language = new JCLanguage(LanguageIsoCode ?? "fr")
            };
            // Zero means no title, so the actor's title stays unset; any other value is looked up
            // as a system id in the physical-actor title list.
            if (Title != 0)
                actor.Title = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeNames.PhysicalActorTitle, Title, context, true);
            return actor;
        }
    }
}
