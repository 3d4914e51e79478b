/*
 * Wraps Courthouse records for editing and keeps removed items in a separate deleted list, so
 * saving stores dirty items first and then deletes the removed ones. Deleted courthouses whose
 * address is still referenced by an activity are flagged, and this blocks the save. Error text
 * gathers messages from both live and deleted items, counting repeats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Business.Model
{
	///<summary>
	///CourthouseCollectionModel class
	///</summary>
	public class CourthouseCollectionModel : BusinessObjectCollectionModel<CourthouseCollectionItemModel, Courthouse>
	{
		private List<CourthouseCollectionItemModel> m_DeletedItems;

		public CourthouseCollectionModel(CourthouseCollection collection)
			: base(collection)
		{
			InitializeCollection();
			m_DeletedItems = new List<CourthouseCollectionItemModel>();
		}

		public CourthouseCollectionModel(Utilities.ObservableItemCollection<Courthouse> collection)
			: base(collection)
		{
			InitializeCollection();
			m_DeletedItems = new List<CourthouseCollectionItemModel>();
		}

		protected override CourthouseCollectionItemModel CreateItem(Courthouse sourceItem)
		{
			return new CourthouseCollectionItemModel(sourceItem);
		}

		protected override Courthouse GetSourceItem(CourthouseCollectionItemModel item)
		{
			return item.Courthouse;
		}

		public override string Name
		{
			get { return ModelStrings.Courthouse; }
		}

		public Status SaveCollection()
		{
			Status status = Status.Ok;

			if (IsValid())
			{
				foreach (CourthouseCollectionItemModel item in this)
				{
					if (item.IsDirty)
					{
						Status itemStatus = item.Save();
						if (status == Status.Ok)
						{
							status = itemStatus;
						}
					}
				}
				// The list is copied because successful deletes leave m_DeletedItems inside the
				// loop; failed deletes remain, so a later save retries them. Only the first non-Ok
				// status from either loop is returned.
				foreach (CourthouseCollectionItemModel item in DeletedItems.ToList())
				{
					Status itemStatus = item.Delete();
					if (itemStatus == Status.Ok)
					{
						m_DeletedItems.Remove(item);
					}
					else if (status == Status.Ok)
					{
						status = itemStatus;
					}
				}
			}
			else
			{
				return Status.ControlledError;
			}
			return status;
		}
		public override string GetCollectionErrorMsg(string separator, int errorLevel = 0)
		{
			string retVal = string.Empty;
			List<Tuple<string, int>> messages = new List<Tuple<string, int>>();

			List<CourthouseCollectionItemModel> items = this.ToList();
			foreach (CourthouseCollectionItemModel item in DeletedItems)
			{
				items.Add(item);
			}

			foreach (CourthouseCollectionItemModel item in items)
			{
				foreach (string message in item.ValidationManager.GetMessages(errorLevel))
				{
					// Repeats are counted, not listed twice; the entry is removed and re-added, so
					// it moves to the end: messages A, B, A give B then A (2), each line prefixed
					// by the separator.
					Tuple<string, int> res = messages.FirstOrDefault(x => x.Item1 == message);
					if (res != null)
					{
						messages.Remove(res);
						messages.Add(new Tuple<string, int>(message, res.Item2 + 1));
					}
					else
					{
						messages.Add(new Tuple<string, int>(message, 1));
					}
				}
			}

			if (messages.Count > 0)
			{
				retVal = separator + string.Join(Environment.NewLine + separator, messages.Select(x => x.Item2 > 1 ? string.Format("{0} ({1})", x.Item1, x.Item2) : x.Item1));
			}

			return retVal;
		}
		public override bool IsValid()
		{

			if (DeletedItems.Count() > 0) {
				bool retVal = true;
				// Only deleted courthouses with a saved address are checked, by loading activities
				// whose court house id equals the address id; finding any puts an error on the
				// item's Id, and base validation is then skipped.
				foreach (CourthouseCollectionItemModel item in DeletedItems.Where(x => x.Address != null && x.Address.Id != 0))
				{
					ActivityCollection res = new ActivityCollection(item.Context);
					res.SortDescriptor.Add(EventEntity.Activity, StandardAttributes.All, SortOrder.Unknown, SortNullOptions.Unknown);
					res.Load(new Criterion(EventEntity.Activity, ActivityAttributes.CourtHouseId, item.Address.Id, Criterion.Operators.OpEqual, null), 0, 1);
					if (res.Count() > 0) { 
						item.ValidationManager.SetErrorMessage("Id", string.Format(ModelStrings.CourthouseUsedError, item.ActorName));
						retVal = false;
					}
				}
				if (!retVal) { return retVal; }
			}
			return base.IsValid();
		}

		public List<CourthouseCollectionItemModel> DeletedItems
		{
			get { return m_DeletedItems; }
		}

		protected override void RemoveItem(int index)
		{
			// The item is captured before removal so SaveCollection can later delete it from
			// storage.
			CourthouseCollectionItemModel courthouse = this[index];
			m_DeletedItems.Add(courthouse);
			base.RemoveItem(index);
		}
	}
}
