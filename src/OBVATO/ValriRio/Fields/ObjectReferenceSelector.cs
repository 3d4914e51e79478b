/*
 * Resolves the target of a field reference. By default this is the business object for a class and
 * object id; when a metadata group and indexes are given, it is one entry inside the matter held
 * by the FieldLoader90. Groups starting with "IRI" pick a declared member of an individuals
 * register, ordered by actor name. Groups starting with "MCT" pick a row of a custom metadata
 * table. The return type is object because the caller may receive a business object, a register
 * item or a table row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;

namespace OBVATO.ValriRio.Fields
{
    public class ObjectReferenceSelector
    {
        #region Methods

        public static object SelectObjectReference(string group, int classId, int objectId, FieldLoader90 fieldLoader, int[] metaDataIndexes)
        {
            var context = fieldLoader.Context;
            BusinessObject result = OBVATO.Core.BusinessTools.BTClassId.GetBusinessObject(classId, objectId, context);

            if (!string.IsNullOrEmpty(group) && metaDataIndexes != null && metaDataIndexes.Length > 0)
            {
                // With a group and indexes, the object loaded above is replaced by the loader's
                // matter reference. A missing matter yields null, and a group matching neither
                // prefix returns the matter itself.
                result = fieldLoader.MatterRef;
                if (result == null)
                    return null;

                // metadata IR
                if (group.StartsWith("IRI", StringComparison.OrdinalIgnoreCase))
                {
                    var corpMatter = result as CorporateBookMatter;
                    if (corpMatter != null)
                    {
                        // get first IR depending on systemId
                        IndividualsRegisterData ir = null;
                        // Here objectId picks the register: 1 takes the first with SystemId 1, and
                        // any other value takes the first whose SystemId is 2 or null.
                        if (objectId == 1)
                            ir = corpMatter.IndividualsRegisterDatas.FirstOrDefault(x => x.SystemId == 1);
                        else
                            ir = corpMatter.IndividualsRegisterDatas.FirstOrDefault(x => x.SystemId.GetValueOrDefault(2) == 2);

                        if (ir != null && ir.Items != null)
                        {
                            var members = ir.Items.Where(x => x.IsDeclared).ToList();
                            // Only the first index is used, and it must fall inside the declared
                            // members.
                            var first = metaDataIndexes.First();
                            if (first >= 0 && members.Count > first)
                            {
                                var actorIds = members.Select(x => x.ActorId).Distinct().ToArray();
                                if (actorIds != null && actorIds.Any())
                                {
                                    var actors = new IndexedActorCollection(context);
                                    // A single query fetches only the Id and Name attributes of
                                    // the members' distinct actors.
                                    actors.Query(new Enum[]{StandardAttributes.Id, IndexedActorAttributes.Name}, new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, actorIds, Criterion.Operators.IsIn, null));
                                    var actorDic = actors.ToDictionary(x => x.Id, y => ((IndexedActor)(object)y).Name);
                                    return members.OrderBy(x => 
                                    {
                                        string rName = string.Empty;
                                        // An actor missing from the query leaves rName null, which
                                        // the default string ordering places first. For example,
                                        // index 1 over members named "Roy", "Abel" and "Marc"
                                        // returns the "Marc" item.
                                        actorDic.TryGetValue(x.ActorId, out rName);
                                        return rName;
                                    }).ElementAt(first);
                                }
                            }
                        }
                    }
                    return null;
                }
                else if (group.StartsWith("MCT", StringComparison.OrdinalIgnoreCase))
                {
                    var matter = result as Matter;
                    if (matter != null)
                    {
                        var table = matter.CustomMetaData;
                        if (table != null && table.Tables != null)
                        {
                            var tableKey = "";
                            if (group.Contains("-"))
                            {
                                // Only the text between the first and second hyphen is kept:
                                // "MCT-Fees" looks up "Fees", and "MCT-a-b" looks up "a".
                                tableKey = group.Split('-')[1];
                            }

                            // The key match ignores case. With no key the first table is used, and
                            // an unknown key leads to a null return.
                            var obj = !string.IsNullOrEmpty(tableKey)
                                          ? table.Tables.FirstOrDefault(
                                              x => tableKey.Equals(x.Key, StringComparison.OrdinalIgnoreCase))
                                          : table.Tables.FirstOrDefault();

                            var first = metaDataIndexes.First();
                            if (first >= 0 && obj != null && obj.Rows != null && obj.Rows.Count > first)
                            {
                                return obj.Rows[first];
                            }
                        }
                    }
                    return null;
                }
            }

            return result;
        }

        #endregion
    }
}
