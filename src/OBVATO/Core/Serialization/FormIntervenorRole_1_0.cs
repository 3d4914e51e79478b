/*
 * A serializable intervenor role holding a role key, a judicial role key and two mandatory flags.
 * Its factory class passes a parameterless creator to SerializableObjectFactoryRegister.
 */
namespace OBVATO.Core.Serialization
{
    public class FormIntervenorRole_1_0 : SerializableObject
    {
        public string RoleKey { get; set; }

        public string JudicialRoleKey { get; set; }

        public bool AttributionIsMandatory { get; set; }

        public bool ConversionIsMandatory { get; set; }
    }

    public class FormIntervenorRole_1_0Factory : SerializableObjectFactoryRegister<FormIntervenorRole_1_0>
    {
        public FormIntervenorRole_1_0Factory() : base(() => new FormIntervenorRole_1_0())
        {

        }
    }
}
