using System;
using Newtonsoft.Json;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A kind of user licence, as kept from the licence server (LicensingId): its code (given to
    /// the user logins), whether it is enabled and limits the creation of accesses, its localized
    /// description and its definition (kept as JSON text).
    /// </summary>
    public class AccessType : BusinessObject
    {
        private LocalizableString m_Description;
        private AccessTypeDefinition m_Definition;

        public AccessType(Context context = null) : base(context)
        {
        }

        public AccessType(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public AccessType(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAAccessType(Context.Storage);
        }

        /// <summary>
        /// Texts edited through the object are written to their string list before it is saved.
        /// </summary>
        public override Status DoSave()
        {
            Status status = m_Description.SaveIfEdited(Context, "access_type_description");
            return status == Status.Success ? base.DoSave() : status;
        }

        public override string ToString()
        {
            return Code ?? string.Empty;
        }

        public string Code
        {
            get { return Attributes[AccessTypeAttributes.Code] as string; }
            set { SetAttribute(AccessTypeAttributes.Code, value); }
        }

        /// <summary>
        /// The id of the access type on the licence server.
        /// </summary>
        public int LicensingId
        {
            get { return Convert.ToInt32(Attributes[AccessTypeAttributes.LicensingId]); }
            set { SetAttribute(AccessTypeAttributes.LicensingId, value); }
        }

        public bool IsEnabled
        {
            get { return Convert.ToBoolean(Attributes[AccessTypeAttributes.IsEnabled]); }
            set { SetAttribute(AccessTypeAttributes.IsEnabled, value); }
        }

        public bool LimitAccessCreation
        {
            get { return Convert.ToBoolean(Attributes[AccessTypeAttributes.LimitAccessCreation]); }
            set { SetAttribute(AccessTypeAttributes.LimitAccessCreation, value); }
        }

        /// <summary>
        /// The description, a string of the access_type_description list.
        /// </summary>
        public LocalizableString Description
        {
            get
            {
                if (m_Description == null && Attributes[AccessTypeAttributes.Description] != null)
                    m_Description = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("access_type_description", Convert.ToInt32(Attributes[AccessTypeAttributes.Description]), Context);
                return m_Description;
            }
            set { SetAttribute(AccessTypeAttributes.Description, value, ref m_Description); }
        }

        /// <summary>
        /// What the access type allows (its column holds it as JSON).
        /// </summary>
        public AccessTypeDefinition Definition
        {
            get
            {
                string json = Attributes[AccessTypeAttributes.Definition] as string;
                if (m_Definition == null && !string.IsNullOrWhiteSpace(json))
                    m_Definition = JsonConvert.DeserializeObject<AccessTypeDefinition>(json);
                return m_Definition;
            }
            set
            {
                m_Definition = value;
                SetAttribute(AccessTypeAttributes.Definition, value != null ? JsonConvert.SerializeObject(value) : null);
            }
        }
    }
}
