using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An activity code of another system (a LEDES task code...) and its localized description.
    /// </summary>
    public class ActivityCode : BusinessObject
    {
        private LocalizableString m_Description;

        public ActivityCode(Context context = null) : base(context)
        {
        }

        public ActivityCode(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ActivityCode(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAActivityCode(Context.Storage);
        }

        /// <summary>
        /// Texts edited through the object are written to their string list before it is saved.
        /// </summary>
        public override Status DoSave()
        {
            Status status = m_Description.SaveIfEdited(Context, ListTypeNames.ActivityDefinitionDescription);
            return status == Status.Success ? base.DoSave() : status;
        }

        public override string ToString()
        {
            return Code ?? string.Empty;
        }

        public string Code
        {
            get { return Attributes[ActivityCodeAttributes.Code] as string; }
            set { SetAttribute(ActivityCodeAttributes.Code, value); }
        }

        /// <summary>
        /// The description, a localizable string of the "activity_definition_description" list.
        /// </summary>
        public LocalizableString Description
        {
            get
            {
                if (m_Description == null && Attributes[ActivityCodeAttributes.Description] != null)
                    m_Description = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeNames.ActivityDefinitionDescription, Convert.ToInt32(Attributes[ActivityCodeAttributes.Description]), Context);
                return m_Description;
            }
            set { SetAttribute(ActivityCodeAttributes.Description, value, ref m_Description); }
        }
    }
}
