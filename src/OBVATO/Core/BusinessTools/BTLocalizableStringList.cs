/*
 * Collects the localizable string lists whose descriptor type names belong to a fixed set, and
 * orders the entries of a single list. GetAvailableLocalizableStringList loads the descriptors,
 * keeps the matching ones, fetches each list through the shared LocalizableStringManager instance
 * and sorts the result by display name. OrderStringList sorts one list's strings either by text or
 * by rank.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{
    public static class BTLocalizableStringList
    {
        public static List<LocalizableStringList> GetAvailableLocalizableStringList(Context context)
        {
            List<LocalizableStringList> result = new List<LocalizableStringList>();
            StringListDescriptors collection = new StringListDescriptors(context);
            // When the descriptor load does not return Ok, the loop is skipped and an empty list
            // comes back rather than null.
            if(collection.Load(LocalizableStringList.LoadOption.Both) == Status.Ok)
            {
                foreach(StringListDescriptor descriptor in collection)
                {
                    // Matching is exact string equality, so any other type name is left out. Two
                    // descriptors with the same matching name would each add a list.
                    if(descriptor.TypeName == "corpo_share_types" || 
                        descriptor.TypeName == "other_name_type" || descriptor.TypeName == "contact_role" ||
                        descriptor.TypeName == "physical_address_type" || descriptor.TypeName == "physical_email_type" || descriptor.TypeName == "physical_phone_type" ||
                        descriptor.TypeName == "moral_address_type" || descriptor.TypeName == "moral_email_type" || descriptor.TypeName == "moral_phone_type" ||
                           descriptor.TypeName == "physical_actor_title" || descriptor.TypeName == "physical_actor_marital_status")
                    {
                        result.Add(Singleton<LocalizableStringManager>.Instance.GetStringList(descriptor.TypeName, context));
                    }
                }
            }
            return result.OrderBy(x=>x.Descriptor.DisplayName).ToList();
        }

        public static IEnumerable<LocalizableString> OrderStringList(LocalizableStringList list)
        {
            // Lists flagged IsDefaultRank are ordered by their Value text, others by their
            // explicit Rank. OrderBy is stable, so ties keep their original order, and the sort
            // only runs when the caller enumerates the result.
            if (list.IsDefaultRank)
                return list.OrderBy(x => x.Value);
            else
                return list.OrderBy(x => x.Rank);
        }
    }
}
