/*
 * Extends the shareholder with a corporate name, which is required only when the shareholder was
 * built from a MoralActor.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.SYRANOR
{
    public class JCCRACFedShareholder : JCCRACShareholder
    {
        #region Fields
        private string m_CorporateName;        
        private bool m_IsMoralActor;
        #endregion
        
        #region methods
       
        /// <summary>
        /// Registers the validation rules. 
        /// </summary>
        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();            
            ValidationManager.Register("CorporateName", this.ValidateCorporateName);
        }
        /// <summary>
        /// The moral flag is fixed here from the actor's runtime type and has no setter; a null
        /// actor or any other actor type leaves it false, which turns off the corporate name
        /// requirement.
        /// </summary>
        public JCCRACFedShareholder(Actor actor)
        {
            if(actor is MoralActor) m_IsMoralActor = true;
        }
        private void ValidateCorporateName(ValidationResult result)
        {
            // A null or empty name fails only for a moral actor.
            if (string.IsNullOrEmpty(CorporateName) && IsMoralActor)
            {
                result.ErrorMessage = SYRANORStrings.CorporateName + " " + SYRANORStrings.IsMandatory;
            }            
        }
        #endregion
        #region Properties

        public string CorporateName
        {
            get
            {
                return m_CorporateName;
            }
            set
            {
                m_CorporateName = value;
                NotifyPropertyChanged("CorporateName");
            }
        }

        public bool IsMoralActor
        {
            get
            {
                return m_IsMoralActor;
            }
        }
        #endregion
    }
}
