/*
 * Wraps one stenography record for editing: the code and the French and English definitions write
 * through to the record and raise a notification only on a real change. Checking the code is left
 * to the record's own ValidateCode. StenographyCollectionModel adds a separate duplicate rule on
 * the same field while the item is in that collection.
 */
using System;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    public class StenographyCollectionItemModel : BusinessObjectModel
    {
        public StenographyCollectionItemModel(Stenography stenography)
            : base(stenography)
        {
        }

        public String Code
        {
            get { return Stenography.Code; }
            set
            {
                // Comparing first means an unchanged value raises no notification.
                if (Stenography.Code != value)
                {
                    Stenography.Code = value;
                    NotifyPropertyChanged("Code");
                }
            }
        }

        public String DefinitionFrench
        {
            get { return Stenography.DefinitionFrench; }
            set
            {
                if (Stenography.DefinitionFrench != value)
                {
                    Stenography.DefinitionFrench = value;
                    NotifyPropertyChanged("DefinitionFrench");
                }
            }
        }

        public String DefinitionEnglish
        {
            get { return Stenography.DefinitionEnglish; }
            set
            {
                if (Stenography.DefinitionEnglish != value)
                {
                    Stenography.DefinitionEnglish = value;
                    NotifyPropertyChanged("DefinitionEnglish");
                }
            }
        }

        #region Private Methods

        protected override void InitializeValidationManager()
        {
            // The record validates its own code. The duplicate check is registered separately by
            // the owning collection.
            ValidationManager.Register("Code", Stenography.ValidateCode);
        }

        #endregion

        #region Internal Properties
        internal Stenography Stenography
        {
            get { return Data as Stenography; }
        }
        #endregion

    }
}
