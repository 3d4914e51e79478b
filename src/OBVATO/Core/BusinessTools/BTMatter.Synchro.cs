/*
 * Builds the filter a synchronization run uses to find matters that changed in a time window, plus
 * two small helpers. A matter matches when it was created in the window. Unless newOnly is true,
 * it also matches when it was modified in the window, or when its linked client, supplier or actor
 * records were. The linked-record test is raw SQL built with a QueryBuilder and added to the
 * Criteria tree as a literal predicate. The helpers fetch the latest modification date through
 * DAMatter and search a matter type's custom field definitions.
 */
using System;
using System.Linq;
using OBVATO.Core.Filter;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.MetaData;

namespace OBVATO.Core.BusinessTools
{
	public partial class BTMatter
    {

        /// <summary>
        /// The result is an OR of up to three branches over the matter table. With to left null,
        /// each branch has only its lower bound from, so the window has no end.
        /// </summary>
        public static ICriteria GetMatterSynchroCriteria(Context context, DateTime from, DateTime? to = null, bool? newOnly = null)
        {

            Criteria synchroCriteria = new Criteria();
            // Despite its name, orCriteria holds the ModifiedOn bounds and crit2 the CreatedOn
            // bounds. Each joins its own bounds with AND, and each then becomes one OR branch of
            // synchroCriteria.
            Criteria orCriteria = new Criteria();  
            Criteria crit2 = new Criteria();

            orCriteria.Add(new Criterion(MatterEntity.Matter, TrackingAttributes.ModifiedOn, from, Criterion.Operators.GreaterThanOrEqual), Criteria.LogicalOperartors.And);
            crit2.Add(new Criterion(MatterEntity.Matter, TrackingAttributes.CreatedOn, from, Criterion.Operators.GreaterThanOrEqual), Criteria.LogicalOperartors.And);

            if (to != null)
            {
                orCriteria.Add(new Criterion(MatterEntity.Matter, TrackingAttributes.ModifiedOn, to, Criterion.Operators.LessThan), Criteria.LogicalOperartors.And);
                crit2.Add(new Criterion(MatterEntity.Matter, TrackingAttributes.CreatedOn, to, Criterion.Operators.LessThan), Criteria.LogicalOperartors.And);
            }

              // The creation branch is always added, so with newOnly true the filter keeps only
              // matters created in [from, to).
              synchroCriteria.Add(crit2, Criteria.LogicalOperartors.Or);

            // Both null and false take this path. With from F and to T the filter becomes: created
            // in [F,T) OR modified in [F,T) OR a linked record modified in [F,T).
            if (newOnly != true)
            {

                synchroCriteria.Add(orCriteria, Criteria.LogicalOperartors.Or);

                    
                DbStorage storage = context.Storage;

                DAMatter daMatter = new DAMatter(storage);

                QueryBuilder qb = storage.CreateQueryBuilder();


                // The subquery is tied to the outer matter by the WHERE clause below, which
                // matches the indexed matter row's Id to the matter's Id.
                qb += "EXISTS(SELECT 1 FROM " + storage.TableName(IndexedDataEntity.Matter);
                qb += "LEFT JOIN " + storage.TableName(MatterEntity.ClientBO) + " ON " + daMatter.ColumnName(MatterEntity.ClientBO, ClientBOAttributes.ActorId) + " = " + daMatter.ColumnName(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId);
                qb += "LEFT JOIN " + storage.TableName(MatterEntity.SupplierBO) + " ON " + daMatter.ColumnName(MatterEntity.SupplierBO, SupplierBOAttributes.ActorId) + " = " + daMatter.ColumnName(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId);
                qb += "LEFT JOIN " + storage.TableName(BusinessEntity.Actor) + " ON " + daMatter.ColumnName(BusinessEntity.Actor, StandardAttributes.Id) + " = " + daMatter.ColumnName(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId);


                qb += "WHERE " + daMatter.ColumnName(IndexedDataEntity.Matter, StandardAttributes.Id) + " = " + daMatter.ColumnName(MatterEntity.Matter, StandardAttributes.Id);


                // GREATEST takes the latest of the three linked modification times. A matter
                // therefore qualifies when its most recently changed linked record falls at or
                // after from.
                qb += "AND GREATEST( " + daMatter.ColumnName(MatterEntity.ClientBO, TrackingAttributes.ModifiedOn) + ", " +
                                                       daMatter.ColumnName(MatterEntity.SupplierBO, TrackingAttributes.ModifiedOn) + ", " +
                                                       daMatter.ColumnName(BusinessEntity.Actor, TrackingAttributes.ModifiedOn) + ") >= " + qb.FormatParam(from);

                if (to != null)
                { 
                    qb += "AND GREATEST( " + daMatter.ColumnName(MatterEntity.ClientBO, TrackingAttributes.ModifiedOn) + ", " +
                                          daMatter.ColumnName(MatterEntity.SupplierBO, TrackingAttributes.ModifiedOn) + ", " +
                                          daMatter.ColumnName(BusinessEntity.Actor, TrackingAttributes.ModifiedOn) + ") < " + qb.FormatParam(to);
                }

                qb += ")";

                
                // The trailing semicolon is trimmed so the command text can sit inside the outer
                // filter as a literal predicate. The null entity and attribute mark the criterion
                // as pure SQL text.
                synchroCriteria.Add(new Criterion(null, null, new Litteral(qb.CommandText.TrimEnd(';')), Criterion.Operators.Literal), Criteria.LogicalOperartors.Or);
                

            }
                return synchroCriteria;


        }

        public static DateTime? GetLastModifiedDateForMatterSynchro(Context context) 
        {
            DAMatter daMatter = new DAMatter(context.Storage);

            return daMatter.GetLastModifiedDateForMatterSynchro();
        }


        /// <summary>
        /// Scans the sections in order and returns the first definition whose Key equals fieldKey.
        /// Null metadata or no match in any section gives null.
        /// </summary>
        public static CustomMatterMetaDataDef GetCustomFieldDef(MatterTypeDefMetaData matterTypeDefMetaData, string fieldKey)
        {
            if (matterTypeDefMetaData == null)
                return null;            

            foreach (CustomMatterMetaDataDefSection section in matterTypeDefMetaData.CustomMetaDataDefSections)
            {
                
                var field = section.CustomMetaDataDefs.FirstOrDefault(x => x.Key.Equals(fieldKey));
                if (field != null)
                    return field;
            }
            return null;
        }
    }
}
