/*
 * Holds a legal form as a name id, resolved on demand into a LocalizableString of the legal-form
 * list. It also holds two JSON attributes, read into LegalFormTitles and LegalFormShareOperations
 * objects and cached in fields. DoSave writes those cached objects back into their attributes
 * before the row is stored, so each field and its JSON attribute act as one value.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A legal form of corporations (a string of the corpo_legal_form list): the titles and
    /// functions that its corporate actors take, and the share operations that it allows.
    /// </summary>
    public class LegalForm : BusinessObject
    {
        private LocalizableString m_Name;
        private LegalFormTitles m_LinkedTitles;
        private LegalFormShareOperations m_LinkedShareOperations;

        public LegalForm(Context context = null) : base(context)
        {
        }

        public LegalForm(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public LegalForm(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DALegalForm(Context.Storage);
        }

        public override string ToString()
        {
            return Name?.ToString() ?? string.Empty;
        }

        public override Status DoSave()
        {
            // These run before base.DoSave so the JSON attributes hold the cached objects' current
            // state when the row is written; after the base call, those changes would miss this
            // save.
            UpdateJsonAttribute(LegalFormAttributes.LinkedTitles, m_LinkedTitles, nameof(LinkedTitles));
            UpdateJsonAttribute(LegalFormAttributes.LinkedShareOperations, m_LinkedShareOperations, nameof(LinkedShareOperations));
            return base.DoSave();
        }

        public LocalizableString Name
        {
            get
            {
                // Resolved only on first access with an id present, then kept in m_Name.
                if (m_Name == null && Attributes[LegalFormAttributes.NameId] != null)
                    m_Name = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(CorpoListTypes.LegalForm, Convert.ToInt32(Attributes[LegalFormAttributes.NameId]), Context);
                return m_Name;
            }
            set { SetAttribute(LegalFormAttributes.NameId, value, ref m_Name); }
        }

        public LegalFormTitles LinkedTitles
        {
            // The getter is given the cache field by ref, so later reads and DoSave work with the
            // same object.
            get { return GetJsonAttribute(LegalFormAttributes.LinkedTitles, ref m_LinkedTitles); }
            set { SetJsonAttribute(LegalFormAttributes.LinkedTitles, value, ref m_LinkedTitles); }
        }

        public LegalFormShareOperations LinkedShareOperations
        {
            get { return GetJsonAttribute(LegalFormAttributes.LinkedShareOperations, ref m_LinkedShareOperations); }
            set { SetJsonAttribute(LegalFormAttributes.LinkedShareOperations, value, ref m_LinkedShareOperations); }
        }
    }
}
