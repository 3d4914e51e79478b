using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A jurisdiction of the courts (its code, as court numbers carry it, with the court's name
    /// and its chamber, both in the list "jurisdiction_court_name").
    /// </summary>
    public class Jurisdiction : BusinessObject
    {
        private const string c_CourtNameList = "jurisdiction_court_name";

        private LocalizableString m_CourtName;
        private LocalizableString m_Chamber;

        public Jurisdiction(Context context = null) : base(context)
        {
        }

        public Jurisdiction(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Jurisdiction(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAJurisdiction(Context.Storage);
        }

        /// <summary>
        /// Texts edited through the object are written to their string list before it is saved.
        /// </summary>
        public override Status DoSave()
        {
            Status status = m_CourtName.SaveIfEdited(Context, c_CourtNameList);
            if (status == Status.Success)
                status = m_Chamber.SaveIfEdited(Context, c_CourtNameList);
            return status == Status.Success ? base.DoSave() : status;
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// A jurisdiction has a code.
        /// </summary>
        public void ValidateCode(ValidationResult result)
        {
            ValidationManager.ValidateStringNotEmpty(Code, CoreStrings.ResourceManager.GetString("ErrorJurisdictionCodeEmpty", CoreStrings.Culture), result);
        }

        /// <summary>
        /// A jurisdiction has the name of its court.
        /// </summary>
        public void ValidateName(ValidationResult result)
        {
            ValidationManager.ValidateStringNotEmpty(CourtName?.ToString(), CoreStrings.ResourceManager.GetString("ErrorJurisdictionNameEmpty", CoreStrings.Culture), result);
        }

        #region Properties

        public string Code
        {
            get { return Attributes[JurisdictionAttributes.JurisdictionCode] as string; }
            set { SetAttribute(JurisdictionAttributes.JurisdictionCode, value); }
        }

        public LocalizableString CourtName
        {
            get
            {
                if (m_CourtName == null && Attributes[JurisdictionAttributes.JurisdictionName] != null)
                    m_CourtName = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(c_CourtNameList, Convert.ToInt32(Attributes[JurisdictionAttributes.JurisdictionName]), Context);
                return m_CourtName;
            }
            set { SetAttribute(JurisdictionAttributes.JurisdictionName, value, ref m_CourtName); }
        }

        public LocalizableString Chamber
        {
            get
            {
                if (m_Chamber == null && Attributes[JurisdictionAttributes.JurisdictionChamber] != null)
                    m_Chamber = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(c_CourtNameList, Convert.ToInt32(Attributes[JurisdictionAttributes.JurisdictionChamber]), Context);
                return m_Chamber;
            }
            set { SetAttribute(JurisdictionAttributes.JurisdictionChamber, value, ref m_Chamber); }
        }

        /// <summary>
        /// The code, the court's name and the chamber, as the lists show a jurisdiction.
        /// </summary>
        public string Name
        {
            get
            {
                string name = Code + " - " + CourtName;
                return Chamber != null ? name + " (" + Chamber + ")" : name;
            }
        }

        #endregion
    }
}
