/*
 * Wraps a JudicialDistrict to edit its code and its localizable name. It registers the district's
 * own validation methods under the names of those two properties.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    public class JudicialDistrictCollectionItemModel : BusinessObjectModel
    {
        public JudicialDistrictCollectionItemModel(JudicialDistrict district) : base(district)
        {

        }

        public string Code
        {
            get
            {
                return District.Code;
            }
            set
            {
                if (District.Code != value)
                {
                    District.Code = value;
                    NotifyPropertyChanged(nameof(Code));
                }
            }
        }

        public LocalizableString Name
        {
            get
            {
                if (District.Name == null)
                {
                    District.Tracker.Pause();
                    // A missing name is replaced by an empty LocalizableString while the tracker
                    // is paused, so bindings never get null. Later reads return this same
                    // instance.
                    District.Name = new LocalizableString();
                    District.Tracker.Resume();
                }

                return District.Name;
            }
            set
            {
                if (District.Name != value)
                {
                    District.Name = value;
                    NotifyPropertyChanged(nameof(Name));
                }
            }
        }

        protected override void InitializeValidationManager()
        {
            // The keys are nameof the properties above, so validation results line up with the
            // Name and Code properties that raise notifications.
            ValidationManager.Register(nameof(Name), District.ValidateName);
            ValidationManager.Register(nameof(Code), District.ValidateCode);
        }

        internal JudicialDistrict District
        {
            get
            {
                return Data as JudicialDistrict;
            }
        }
    }
}
