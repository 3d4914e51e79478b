/*
 * Builds the payer list from a matter's intervenors and reports on it. Each intervenor not in a
 * reference-person role becomes a PayerCollectionItemModel, and the parent matter is assigned to
 * items through SetCollectionParent. Validation messages from all items are merged into one text,
 * with repeats counted.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
	public class PayerCollectionModel : BusinessObjectCollectionModel<PayerCollectionItemModel, Intervenor>
	{
		public PayerCollectionModel(IntervenorCollection intervenors)
			: base(intervenors)
		{
			InitializeCollection();
		}

		public override string GetCollectionErrorMsg(string separator, int errorLevel = 0)
		{
			string ret = string.Empty;

			List<Tuple<string, int>> messages = new List<Tuple<string, int>>();
			foreach (PayerCollectionItemModel item in this)
			{
				List<string> newMsgs = item.ValidationManager.GetMessages(errorLevel).ToList();
				foreach (string message in newMsgs)
				{
					// Repeats are merged by removing the old entry and adding it again with its
					// count raised, so a repeated message moves to the end of the list.
					Tuple<string, int> duplicate = messages.FirstOrDefault(x => x.Item1 == message);

					if (duplicate != null)
					{
						messages.Remove(duplicate);
						messages.Add(new Tuple<string, int>(message, duplicate.Item2 + 1));
					}
					else
					{
						messages.Add(new Tuple<string, int>(message, 1));
					}
				}
			}

			if (messages.Count > 0)
			{
				// Each message goes on its own line, prefixed by the separator, with the count in
				// parentheses when above one. For example, with separator "- ", "Missing address"
				// seen twice gives "- Missing address (2)". No messages gives an empty string.
				ret = separator + string.Join(Environment.NewLine + separator, messages.Select(x => x.Item2 > 1 ? string.Format("{0} ({1})", x.Item1, x.Item2) : x.Item1));

			}
			return ret;
		}

		protected override void DoInitializeCollection()
		{
			foreach (Intervenor intervenor in m_SourceCollection)
			{
				// Intervenors without a role are kept; only reference-person roles are left out.
				if (intervenor.Role == null || !BTIntervenor.IsIntervenorReferencePersonRole(intervenor.Role))
				{
					Add(CreateItem(intervenor));
				}
			}
		}

		protected override PayerCollectionItemModel CreateItem(Intervenor sourceItem)
		{
			return new PayerCollectionItemModel(sourceItem);
		}

		protected override Intervenor GetSourceItem(PayerCollectionItemModel item)
		{
			return item.Intervenor;
		}

		public override string Name
		{
			get { return ModelStrings.IntervenorCollectionModelName; }
		}

		protected override void SetCollectionParent(PayerCollectionItemModel item)
		{
			// The item is linked only when the source is an intervenor collection whose parent is
			// a matter; otherwise nothing is set.
			IntervenorCollection intervenors = m_SourceCollection as IntervenorCollection;
			if (intervenors != null)
			{
				Matter matter = intervenors.Parent as Matter;

				if (matter != null)
				{
					Intervenor intervenor = item.Intervenor;
					intervenor.Matter = matter;
				}
			}
		}
	}
}
