/*
 * Wraps Jurisdiction records as JurisdictionCollectionItemModel items and saves them through the
 * source JurisdictionCollection.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
	///<summary>
	///JurisdictionCollectionModel class
	///</summary>
	public class JurisdictionCollectionModel : BusinessObjectCollectionModel<JurisdictionCollectionItemModel, Jurisdiction>
	{
		public JurisdictionCollectionModel(JurisdictionCollection jurisdictionCollection)
			: base(jurisdictionCollection)
		{
			InitializeCollection();
		}

		protected override JurisdictionCollectionItemModel CreateItem(Jurisdiction sourceItem)
		{
			return new JurisdictionCollectionItemModel(sourceItem);
		}

		protected override Jurisdiction GetSourceItem(JurisdictionCollectionItemModel item)
		{
			return item.Jurisdiction;
		}

		public override string Name
		{
			get { return "Jurisdiction"; }
		}

		public Status SaveCollection()
		{
			Status status = Status.Ok;

			if (IsValid())
			{
				// Saving runs only after IsValid passes, otherwise ControlledError is returned;
				// the whole source collection is then saved in one call and its status returned.
				status = (m_SourceCollection as JurisdictionCollection).Save();
			}
			else
			{
				return Status.ControlledError;
			}
			return status;
		}
	}
}
