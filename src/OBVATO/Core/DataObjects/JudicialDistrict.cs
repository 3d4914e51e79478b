/*
 * Holds a judicial district as a code string and a name id, which is resolved on demand into a
 * LocalizableString of the judicial_district_name list. Both values are checked by validators
 * registered under the property names, and ToString joins them for display. Storage goes through a
 * DAJudicialDistrict on the context's storage.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A judicial district: its code and its name (a string of the judicial_district_name list).
    /// Both are required.
    /// </summary>
    public class JudicialDistrict : BusinessObject
    {
        /// <summary>
        /// Cache of the resolved name; it stays null while the name attribute is unset.
        /// </summary>
        private LocalizableString m_Name;

        public JudicialDistrict(Context context = null) : base(context)
        {
        }

        public JudicialDistrict(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public JudicialDistrict(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void InitializeValidationManager()
        {
            // Calling the base first keeps whatever it registers.
            base.InitializeValidationManager();
            ValidationManager.Register(nameof(Code), ValidateCode);
            ValidationManager.Register(nameof(Name), ValidateName);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAJudicialDistrict(Context.Storage);
        }

        public override string ToString()
        {
            // String concatenation treats null as empty: code 12 with no name gives "12 - ", and a
            // name with no code gives " - " followed by the name.
            return Code + " - " + Name?.Value;
        }

        public void ValidateCode(ValidationResult result)
        {
            ValidationManager.ValidateStringNotEmpty(Code, CoreStrings.ErrorJudicialDistrictCodeEmpty, result);
        }

        public void ValidateName(ValidationResult result)
        {
            ValidationManager.ValidateStringNotEmpty(Name?.Value, CoreStrings.ErrorJudicialDistrictNameEmpty, result);
        }

        public string Code
        {
            get { return Attributes[JudicialDistrictAttributes.JudicialDistrictCode] as string; }
            set { SetAttribute(JudicialDistrictAttributes.JudicialDistrictCode, value); }
        }

        public LocalizableString Name
        {
            get
            {
                // The list entry is looked up only on first access with an id present; later reads
                // return the cached object.
                if (m_Name == null && Attributes[JudicialDistrictAttributes.JudicialDistrictName] != null)
                    m_Name = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("judicial_district_name", Convert.ToInt32(Attributes[JudicialDistrictAttributes.JudicialDistrictName]), Context);
                return m_Name;
            }
            set { SetAttribute(JudicialDistrictAttributes.JudicialDistrictName, value, ref m_Name); }
        }
    }
}
