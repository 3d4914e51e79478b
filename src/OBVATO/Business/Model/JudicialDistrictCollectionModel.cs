/*
 * Wraps JudicialDistrict records for editing and saves the whole source collection in one call
 * once validation passes.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
	///<summary>
	///JudicialDistrictCollectionModel class
	///</summary>
	public class JudicialDistrictCollectionModel : BusinessObjectCollectionModel<JudicialDistrictCollectionItemModel, JudicialDistrict>
	{
		public JudicialDistrictCollectionModel(JudicialDistrictCollection collection)
			: base(collection)
		{
			InitializeCollection();
		}

		protected override JudicialDistrictCollectionItemModel CreateItem(JudicialDistrict sourceItem)
		{
			return new JudicialDistrictCollectionItemModel(sourceItem);
		}

		protected override JudicialDistrict GetSourceItem(JudicialDistrictCollectionItemModel item)
		{
			return item.District;
		}

		public override string Name
		{
			get { return ModelStrings.JudicialDistrict; }
		}

		public Status SaveCollection()
		{
			Status status = Status.Ok;

			if (IsValid())
			{
				// Saving is delegated to the source JudicialDistrictCollection as a whole rather
				// than item by item, and its status is returned unchanged.
				status = (m_SourceCollection as JudicialDistrictCollection).Save();
			}
			else
			{
				return Status.ControlledError;
			}
			return status;
		}
	}
}
