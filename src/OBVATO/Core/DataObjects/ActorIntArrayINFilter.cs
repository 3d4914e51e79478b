/*
 * Widens an integer "IN" filter over actor ids so that it can show actors that appear in report
 * results even when they were not loaded up front. When match information is set, the actor ids
 * are read from the first result row. Any positive id missing from Items is loaded as an Actor
 * through the stored Context, and each one is added as an item under its display name. The base
 * implementation then runs with the extended item list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    internal class ActorIntArrayINFilter : IntArrayINFilter
    {
        #region Constructor

        //*************************************************************************************************
        public ActorIntArrayINFilter(Context context, string name, string key, Enum entity, Enum attribute, bool allowEmptyItem, Enum attributeOnEmpty = null)
            : base(name, key, entity, attribute, allowEmptyItem, attributeOnEmpty)
        {
            // Kept so that SetHasMatches can load actors later. When it is null, no new items are
            // ever added.
            m_Context = context;
        }

        public Context m_Context { get; set; }

        #endregion

        #region Methods

        //*************************************************************************************************
        public override void SetHasMatches(List<JCAttributeCollection> results)
        {
            // The alias, when set, is the column name under which the report returns this
            // attribute, so it takes precedence over the indexed attribute.
            Enum attr = this.AsAlias == null ? this.Attribute : this.AsAlias;
            var filterHasMatches = Items.ToDictionary(x => x.Id, x => false);
            int?[] actorIds = null;
            if (results.Any())
            {
                // Only the first result row is read, and its value must be a string array for
                // anything to happen. For example, ["3","7"] becomes 3 and 7.
                var matchIds = results.First()[attr];
                if (matchIds is string[])
                {
                    actorIds = ((string[])matchIds).ParseToNullableIntArray();
                }
            }

            if (m_Context != null && actorIds != null)
            {
                if (actorIds.Any(x => x.HasValue))
                {
                    // Takes ids that are positive and not yet in Items. With Items {3, 5} and ids
                    // 3 and 7, only 7 is left, so the -1 empty item and null or zero ids are never
                    // looked up.
                    var unmatchIds = actorIds.Where(x => x.GetValueOrDefault() > 0 && !Items.Any(y => y.Id == x.GetValueOrDefault()));
                    if (unmatchIds.Any())
                    {
                        ActorCollection coll = new ActorCollection(m_Context);
                        // Loads every unmatched actor in one query using an Id IN (...) criterion.
                        coll.Load(new Criterion(BusinessEntity.Actor, StandardAttributes.Id, unmatchIds.ToArray(), Criterion.Operators.In));

                        foreach (Actor actor in coll)
                        {
                            Add(new FilterItem(actor.Id, actor.DisplayName));
                        }
                    }
                }
            }
            
            // Runs after the new items are added, so the base implementation sees the loaded
            // actors as part of Items.
            base.SetHasMatches(results);
        }

        #endregion
    }
}
