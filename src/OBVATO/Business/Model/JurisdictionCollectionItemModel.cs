/*
 * Exposes a Jurisdiction's code, chamber and court name for editing, raising change notifications
 * only on real changes and validating with rules the Jurisdiction itself provides.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
	public class JurisdictionCollectionItemModel : BusinessObjectModel
	{
		public JurisdictionCollectionItemModel(Jurisdiction jurisdiction)
			: base(jurisdiction)
		{
		}

		public string Code
		{
			get { return Jurisdiction.Code; }
			set
			{
				if (Jurisdiction.Code != value)
				{
					Jurisdiction.Code = value;
					NotifyPropertyChanged("Code");
				}
			}
		}

		public LocalizableString Chamber
		{
			get
			{
				if (Jurisdiction.Chamber == null)
				{
					// The empty chamber is created with the tracker paused so that filling in the
					// default is not recorded as a change; the court name below is handled the
					// same way.
					Jurisdiction.Tracker.Pause();
					Jurisdiction.Chamber = new LocalizableString();
					Jurisdiction.Tracker.Resume();
				}
				return Jurisdiction.Chamber;
			}
			set
			{
				if (Jurisdiction.Chamber != value)
				{
					Jurisdiction.Chamber = value;
					NotifyPropertyChanged("Chamber");
				}
			}
		}

		public LocalizableString Name
		{
			get
			{
				if (Jurisdiction.CourtName == null)
				{
					Jurisdiction.Tracker.Pause();
					Jurisdiction.CourtName = new LocalizableString();
					Jurisdiction.Tracker.Resume();
				}
				return Jurisdiction.CourtName;
			}
			set
			{
				if (Jurisdiction.CourtName != value)
				{
					Jurisdiction.CourtName = value;
					NotifyPropertyChanged("Name");
				}
			}
		}

		protected override void InitializeValidationManager()
		{
			// The rules are the Jurisdiction's own methods, keyed by this model's property names,
			// so Name checks the court name.
			ValidationManager.Register("Name", new ValidationRuleMethod(Jurisdiction.ValidateName));
			ValidationManager.Register("Code", new ValidationRuleMethod(Jurisdiction.ValidateCode));
		}

		internal Jurisdiction Jurisdiction
		{
			get { return Data as Jurisdiction; }
		}
	}
}
