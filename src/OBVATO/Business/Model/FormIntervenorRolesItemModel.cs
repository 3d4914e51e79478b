/*
 * Editable model for one form intervenor role. Each property reads and writes the wrapped
 * FormIntervenorRole directly and notifies only on an actual change, and validation reports a
 * missing role when its id is 0.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData.Matter;
using System;

namespace OBVATO.Business.Model
{
    public class FormIntervenorRolesItemModel : ValidableObjectModel
    {
        private Context m_Context;
        private FormIntervenorRole m_FormIntervenorRole;

        /// <summary>
        /// Keeps the given role object itself, so edits made here are visible to anyone else
        /// holding it.
        /// </summary>
        public FormIntervenorRolesItemModel(FormIntervenorRole role, Context context)
        {
            m_Context = context;
            m_FormIntervenorRole = role;
        }

        public int FormIntervenorRoleId
        {
            get { return m_FormIntervenorRole.FormIntervenorRoleId; }
            set
            {
                if (m_FormIntervenorRole.FormIntervenorRoleId != value)
                {
                    m_FormIntervenorRole.FormIntervenorRoleId = value;
                    NotifyPropertyChanged("FormIntervenorRoleId");
                }
            }
        }

        /// <summary>
        /// The property is nullable, so assigning null to a role that had an id counts as a change
        /// and notifies.
        /// </summary>
        public int? JudicialIntervenorRoleId
        {
            get { return m_FormIntervenorRole.JudicialIntervenorRoleId; }
            set
            {
                if (m_FormIntervenorRole.JudicialIntervenorRoleId != value)
                {
                    m_FormIntervenorRole.JudicialIntervenorRoleId = value;
                    NotifyPropertyChanged("JudicialIntervenorRoleId");
                }
            }
        }

        public Boolean AttributionIsMandatory
        {
            get { return m_FormIntervenorRole.AttributionIsMandatory; }
            set
            {
                if (m_FormIntervenorRole.AttributionIsMandatory != value)
                {
                    m_FormIntervenorRole.AttributionIsMandatory = value;
                    NotifyPropertyChanged("AttributionIsMandatory");
                }
            }
        }

        public Boolean ConversionIsMandatory
        {
            get { return m_FormIntervenorRole.ConversionIsMandatory; }
            set
            {
                if (m_FormIntervenorRole.ConversionIsMandatory != value)
                {
                    m_FormIntervenorRole.ConversionIsMandatory = value;
                    NotifyPropertyChanged("ConversionIsMandatory");
                }
            }
        }

        /// <summary>
        /// Returns the same instance passed to the constructor, which carries every edit made
        /// through this model.
        /// </summary>
        public FormIntervenorRole FormIntervenorRole
        {
            get { return m_FormIntervenorRole; }
        }

        protected override void InitializeValidationManager()
        {
            // The base registrations run first, then the id rule is added under the property's
            // name, FormIntervenorRoleId.
            base.InitializeValidationManager();

            ValidationManager.Register("FormIntervenorRoleId", (ValidationRuleMethod)ValidateFormIntervenorRoleId);
        }

        /// <summary>
        /// Valides the FormIntervenorRoleId
        /// </summary>
        /// <param name="result"></param>
        private void ValidateFormIntervenorRoleId(ValidationResult result)
        {
            // A value of 0 is treated as no role chosen; any other value, negative ones included,
            // passes this rule.
            if (FormIntervenorRoleId == 0)
            {
                result.ErrorMessage = "Rôle mandat absent";
            }
        }
    }
}
