/*
 * Registers an organization account: validation adds a non-blank name to the base checks, and the
 * actor it builds is a MoralActor with that name and a language.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// The registration of an organization's account: its name.
    /// </summary>
    public class AccountRegisterInfoMoralActor : AccountRegisterInfo
    {
        public string Name { get; set; }

        public override bool IsValid(bool checkPassword = true)
        {
            return base.IsValid(checkPassword) && !string.IsNullOrWhiteSpace(Name);
        }

        public override Actor CreateActor(Context context)
        {
            // A null LanguageIsoCode falls back to "fr", while an empty string is passed on as it
            // is.
            return new MoralActor(context)
            {
                Name = Name,
                Language = new JCLanguage(LanguageIsoCode ?? "fr")
            };
        }
    }
}
