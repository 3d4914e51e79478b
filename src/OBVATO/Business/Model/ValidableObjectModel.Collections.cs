using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
	/// <summary>
	/// The messages of the business objects a model holds in a collection (its ids, its addresses...).
	/// </summary>
	public abstract partial class ValidableObjectModel
	{
		/// <summary>
		/// The messages of the objects of a collection under its name, equal messages given once
		/// with their count ("Name required (2)"); empty when none of them has a message.
		/// </summary>
		public static string GetCollectionErrorMsg(IEnumerable<BusinessObject> collection, string collectionName, string separator, int errorLevel = 0)
		{
			if (collection == null)
				return string.Empty;
			var counts = new List<KeyValuePair<string, int>>();
			foreach (BusinessObject item in collection)
			{
				foreach (string message in item.ValidationManager.GetMessages(errorLevel))
				{
					int index = counts.FindIndex(x => x.Key == message);
					if (index >= 0)
						counts[index] = new KeyValuePair<string, int>(message, counts[index].Value + 1);
					else
						counts.Add(new KeyValuePair<string, int>(message, 1));
				}
			}
			if (counts.Count == 0)
				return string.Empty;
			return collectionName + Environment.NewLine + separator + string.Join(Environment.NewLine + separator,
				counts.Select(x => x.Value > 1 ? string.Format("{0} ({1})", x.Key, x.Value) : x.Key));
		}
	}
}
