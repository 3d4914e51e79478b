using System;
using OBVATO.Core.DataObjects;

namespace OBVATO.SYRANOR
{
    /// <summary>
    /// A name that the applicant of a name search owns already (a trademark, a corporation or a business name), sent with the search.
    /// </summary>
    public class JCCRACNameOwner : REQObject
    {
        private string m_Name;
        private SYRANORNameOwnerType m_OwnerType;

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register("Name", x => ValidationManager.ValidateStringNotEmpty(Name, SYRANORStrings.NameTxt + " " + SYRANORStrings.IsMandatory, x));
        }

        public string Name
        {
            get { return m_Name; }
            set
            {
                if (m_Name != value)
                {
                    m_Name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }
        /// <summary>
        /// What the name is: a trademark, a corporation or a business name.
        /// </summary>
        public SYRANORNameOwnerType OwnerType
        {
            get { return m_OwnerType; }
            set
            {
                if (m_OwnerType != value)
                {
                    m_OwnerType = value;
                    NotifyPropertyChanged("OwnerType");
                }
            }
        }
    }
}
