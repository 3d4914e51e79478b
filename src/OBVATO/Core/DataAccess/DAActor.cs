using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to actors: business.actor with business.physical_actor for a person and
    /// business.moral_actor for any other kind (organisation, group, courthouse). The language is
    /// kept by its code and the type by its name in lower case ("physical", "moral"...), as the
    /// reports compare it.
    /// </summary>
    internal class DAActor : DataAccessExtended
    {
        public DAActor(DbStorage storage)
            : base(BusinessEntity.Actor, new Enum[] { BusinessEntity.PhysicalActor, BusinessEntity.MoralActor }, storage)
        {
        }

        protected override Enum ExtensionEntity(JCAttributeCollection attributes)
        {
            object type = attributes[ActorAttributes.Type];
            if (type == null)
                return null;

            return Convert.ToInt32(type) == (int)ActorType.Physical ? (Enum)BusinessEntity.PhysicalActor : BusinessEntity.MoralActor;
        }

        public override object ToAttribute(Enum attribute, object value)
        {
            if (attribute.Equals(ActorAttributes.Language) && value is string)
                return new JCLanguage((string)value);
            if (attribute.Equals(ActorAttributes.Type) && value != null && !(value is ActorType))
                return (ActorType)Enum.Parse(typeof(ActorType), value.ToString(), true);

            return base.ToAttribute(attribute, value);
        }

        public override object FromAttribute(Enum attribute, object value)
        {
            JCLanguage language = value as JCLanguage;
            if (language != null)
                return language.Code;
            if (value is ActorType)
                return value.ToString().ToLowerInvariant();

            return base.FromAttribute(attribute, value);
        }
    }
}
