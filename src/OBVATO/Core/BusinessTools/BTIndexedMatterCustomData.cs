/*
 * Keeps a per-matter index of custom field values (IndexedMatterCustomData rows) in step with each
 * matter's custom metadata and with its matter type definition. SyncMatter loads all of a matter's
 * existing rows into a collection. The two sync passes then write each non-empty value through
 * SetIndexedCustomMetaData, which saves the row and takes it out of that collection, and every row
 * left over is deleted. SyncAllMatters runs this for every matter, page by page. The def-metadata
 * methods work from the other side: when a type definition changes they refresh section and label
 * text on the rows linked to it, or delete those rows in bulk through DeleteByIds inside a storage
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Text.RegularExpressions;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataAccess.Interface;
using OBVATO.Core.MetaData;
using OBVATO.Utilities.Interface;
using OBVATO.Utilities.Logs;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using OBVATO.Core.Storage;
using OBVATO.Core.Filter;
using OBVATO.Core.Propulse;
using OBVATO.Core.UDF;
using static OBVATO.Core.Storage.DbStorage;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter.Interface;

namespace OBVATO.Core.BusinessTools
{
    public static class BTIndexedMatterCustomData
    {

        /// <summary>
        /// Rebuilds the index for every matter. QueryCount supplies the total, so Paginate can call
        /// the loader with successive offsets and a limit of 1000. Each call builds a fresh
        /// MatterCollection sorted by Id ascending, so consecutive pages follow one fixed order.
        /// </summary>
        public static void SyncAllMatters(Context context)
        {


            // This first instance is only used for QueryCount; the loader replaces it for every
            // page.
            var matters = new MatterCollection(context);
            foreach (var matter in matters.QueryCount().Paginate((offset, limit) =>
            {
                matters = new MatterCollection(context);

                matters.SortDescriptor.Add(MatterEntity.Matter, OBVATO.Core.DataObjects.StandardAttributes.Id, SortOrder.Ascending);

                matters.Load(offset, limit);


                // Metadata is loaded for the whole page in one step and attached to its matters,
                // so SyncMatter finds each matter's metadata already assigned.
                var metderCol = matters.LoadRelatedMetaDatas();
                matters.AssignMetaDatas(metderCol);

                return matters;
            }, 1000))
            {

                // An exception from one matter is swallowed, so the rest of the page and later
                // pages are still synced. Rows saved before the failure stay as written, and that
                // matter's deletion step does not run.
                try
                {
                    SyncMatter(matter);
                }
                catch
                {


                }

            }


        }


        /// <summary>
        /// Brings one matter's index rows up to date. Both sync passes take every row they rewrite
        /// out of the loaded collection, so the deletion loop must come after both passes; run
        /// earlier, it would delete rows that are still valid.
        /// </summary>
        public static void SyncMatter(Matter matter)
        {
            var indexedMetadataCollection = new IndexedMatterCustomDataCollection(matter.Context);
            var indexedMetadataCollectionCriteria = new Criteria();
            indexedMetadataCollectionCriteria.Add(new Criterion(IndexedDataEntity.MatterCustomData, IndexedMatterCustomDataAttributes.MatterId, matter.Id, Criterion.Operators.Equal));

            // Every index row of the matter is loaded, whatever metadata it came from, so rows
            // from metadata the matter no longer has also end up deleted below.
            indexedMetadataCollection.Load(indexedMetadataCollectionCriteria);
            SyncMatterCustomMetaData(matter, indexedMetadataCollection);
            SyncMatterTypeMetaData(matter, indexedMetadataCollection);

            // What remains got no non-empty value under a key the current definitions know.
            // Examples are a field cleared to blank, a key dropped from the matter type, or a
            // table row that no longer exists.
            foreach (var metadata in indexedMetadataCollection)
            {
                // remove indexed metadata that were not synced
                metadata.Delete();
            }
        }

        /// <summary>
        /// Indexes the values of the matter's CustomMatterMetaData, taking section and label text
        /// from the matter type's MatterTypeDefMetaData. Nothing is written unless both are
        /// present, and each row records both metadata ids.
        /// </summary>
        static void SyncMatterCustomMetaData(Matter matter, IndexedMatterCustomDataCollection indexedMetadataCollection)
        {
            var matterCustomMetadata = matter.MetaDataCollection.GetMetaData<CustomMatterMetaData>();
            var matterTypeDefMetadata = matter.MatterTypeRef.MetaDataCollection.GetMetaData<MatterTypeDefMetaData>();


            // Only existing rows belonging to this custom metadata are matched by key, so equal
            // keys under other metadata are not reused. ToDictionary throws if two such rows share
            // a CustomKey.
            if (matterCustomMetadata != null && matterTypeDefMetadata != null)
            {

                // only takes the one needed fro ther mater to avoid mutliple query on DB

                var indexedMetadataDictionary = indexedMetadataCollection.Where(x => x.CustomMetadataId == matterCustomMetadata.Id).ToDictionary(x => x.CustomKey);

                var customMetaData = (matterCustomMetadata.MetaDataObject as CustomMatterMetaData);

                if (customMetaData != null && customMetaData.CustomMatterMetaDataKeyValues != null)
                {

                    foreach (var keyValue in customMetaData.CustomMatterMetaDataKeyValues)
                    {
                        // Blank values are not indexed. An existing row for such a key stays in
                        // the collection and is deleted by SyncMatter.
                        if (string.IsNullOrWhiteSpace(keyValue.StringValue))
                        {
                            continue;
                        }


                        // GetSection returns null for a key that no section of the definition
                        // contains. Such a value is skipped, so a field removed from the matter
                        // type loses its index row.
                        var section = GetSection(keyValue.Key, matter.MatterTypeRef.MatterTypeDef);

                        if (section == null)
                        {
                            continue;
                        }

                        // GetLabel is reached only after GetSection found the key, which also
                        // means CustomMetaDataDefSections is not null here.
                        var label = GetLabel(keyValue.Key, matter.MatterTypeRef.MatterTypeDef);

                        SetIndexedCustomMetaData(matter.Context, indexedMetadataCollection, indexedMetadataDictionary, matter.Id, matterCustomMetadata.Id, matterTypeDefMetadata.Id, keyValue.Key, section, label, keyValue.StringValue);
                    }
                }


                if (customMetaData != null && customMetaData.Tables != null && customMetaData.Tables.Any())
                {
                    // Tables are keyed by their Key, and ToDictionary throws on two tables with
                    // the same key. The TryGetValue below looks up the table currently being
                    // iterated, so it finds it.
                    var tables = customMetaData.Tables.ToDictionary(x => x.Key);


                    foreach (var table in tables)
                    {
                        CustomMatterMetaDataTable refTable = null;

                        if (tables.TryGetValue(table.Key, out refTable))
                        {

                            // Row numbers start at 1, because j is incremented before a row's
                            // cells are used.
                            int j = 0;

                            foreach (var row in refTable.Rows)
                            {
                                j++;
                                foreach (var keyValue in row.Values)
                                {
                                    if (string.IsNullOrWhiteSpace(keyValue.StringValue))
                                    {
                                        continue;
                                    }


                                    // Each cell is looked up by its column key alone, so a column
                                    // missing from the definition skips the cell.
                                    var section = GetSection(keyValue.Key, matter.MatterTypeRef.MatterTypeDef);

                                    if (section == null)
                                    {
                                        continue;
                                    }

                                    // A cell is indexed under table key, column key and row number
                                    // joined by underscores. For example, table "parties", column
                                    // "name", second row gives "parties_name_2".
                                    // SyncMatterTypeDefMetaData parses this format back.
                                    var key = table.Key + "_" + keyValue.Key + "_" + j;

                                    var label = GetLabel(keyValue.Key, matter.MatterTypeRef.MatterTypeDef);

                                    SetIndexedCustomMetaData(matter.Context, indexedMetadataCollection, indexedMetadataDictionary, matter.Id, matterCustomMetadata.Id, matterTypeDefMetadata.Id, key, section, label, keyValue.StringValue);


                                }



                            }

                        }


                    }

                }



            }
        }

        /// <summary>
        /// Copy from built in UI metadata, that is not copied from class metadata
        /// </summary>
        /// <param name="matter"></param>
        /// <param name="indexedMetadataCollection"></param>
        static void SyncMatterTypeMetaData(Matter matter, IndexedMatterCustomDataCollection indexedMetadataCollection)
        {
            // sync matter type metadata
            var matterTypeMetadata = matter.MatterTypeMetaData;

            // Without matter type metadata nothing is written here, and any earlier rows from it
            // are left for SyncMatter to delete.
            if (matterTypeMetadata != null)
            {
                // only takes the one needed fro ther mater to avoid mutliple query on DB
                var indexedMetadataDictionary = indexedMetadataCollection.Where(x => x.CustomMetadataId == matterTypeMetadata.Id).ToDictionary(x => x.CustomKey);


                // All built-in fields share this fixed bilingual section. They are saved with a
                // null definition id, so they are not tied to any MatterTypeDefMetaData.
                var section = new Dictionary<string, string>
                {
                    { "fr", "Section juridique" },
                    { "en", "Juridic section" },
                };


                {


                    // Court number and jurisdiction come from any metadata object implementing
                    // ICourtNumberMetaData. This check runs independently of the civil and
                    // criminal checks below, and each field uses a fixed key within this
                    // metadata's dictionary.
                    var courtNumInfo = (matterTypeMetadata.MetaDataObject as ICourtNumberMetaData);

                    if (courtNumInfo != null)
                    {

                        if (!string.IsNullOrEmpty(courtNumInfo.CourtNumber))
                        {
                            SetIndexedCustomMetaData(matter.Context, indexedMetadataCollection, indexedMetadataDictionary, matter.Id, matterTypeMetadata.Id, null, "CourtNumber", section, new Dictionary<string, string>
                            {
                                { "fr", "Numéro de cours" },
                                { "en", "Court number" },
                                
                            }, courtNumInfo.CourtNumber);
                        }

                        if (!string.IsNullOrEmpty(courtNumInfo.Juridiction))
                        {

                            SetIndexedCustomMetaData(matter.Context, indexedMetadataCollection, indexedMetadataDictionary, matter.Id, matterTypeMetadata.Id, null, "Juridiction", section, new Dictionary<string, string>
                            {
                                { "fr", "Nom de cour" },
                                { "en", "Court name" }
                            }, courtNumInfo.Juridiction);
                        }




                    }


                    // The civil case returns once handled, so the criminal cast is only tried when
                    // the object is not a CivilMatterBaseMetaData.
                    var civilInfo = (matterTypeMetadata.MetaDataObject as CivilMatterBaseMetaData);

                    if (civilInfo != null)
                    {


                        if (!string.IsNullOrEmpty(civilInfo.EventLocation))
                        {
                            SetIndexedCustomMetaData(matter.Context, indexedMetadataCollection, indexedMetadataDictionary, matter.Id, matterTypeMetadata.Id, null, "EventLocation", section, new Dictionary<string, string>
                            {
                                { "fr", "Lieu de l'évènement" },
                                { "en", "Event location" }
                            }, civilInfo.EventLocation);
                        }

                        return;
                    }


                    var criminalInfo = (matterTypeMetadata.MetaDataObject as CriminalMatterBaseMetaData);

                    if (criminalInfo != null)
                    {


                        if (!string.IsNullOrEmpty(criminalInfo.EventLocation))
                        {
                            SetIndexedCustomMetaData(matter.Context, indexedMetadataCollection, indexedMetadataDictionary, matter.Id, matterTypeMetadata.Id, null, "EventLocation", section, new Dictionary<string, string>
                            {
                                { "fr", "Lieu de l'évènement" },
                                { "en", "Event location" }
                            }, criminalInfo.EventLocation);
                        }

                        return;
                    }


                }
            }
        }



        /// <summary>
        /// Writes one index row. An existing row with the same key in the caller's per-metadata
        /// dictionary is reused and removed from the matter's collection, which keeps SyncMatter
        /// from deleting it; otherwise a new row is created. Every field is assigned and the row
        /// saved on each call, even when nothing differs.
        /// </summary>
        static void SetIndexedCustomMetaData(Context context, IndexedMatterCustomDataCollection indexedMetadataCollection, Dictionary<string, IndexedMatterCustomData> indexedMetadataDictionary, int matterId, int metaDataId, int? matterTypeMetaDataId, string key, Dictionary<string, string> section, Dictionary<string, string> label, string customValue)
        {

            IndexedMatterCustomData metadata = null;

            if (indexedMetadataDictionary.TryGetValue(key, out metadata))
            {
                // prevent delete of metadata
                indexedMetadataCollection.Remove(metadata);
            }
            else
            {
                metadata = new IndexedMatterCustomData(context);

            }

            metadata.MatterId = matterId;
            metadata.CustomMetadataId = metaDataId;
            metadata.CustomMetadataDefinitionId = matterTypeMetaDataId;
            metadata.CustomKey = key;
            metadata.Section = section;
            metadata.Label = label;
            metadata.CustomValue = customValue;


            metadata.Save();
        }




        /// <summary>
        /// Delete all indexed matter custom data link to the given matter
        /// </summary>
        /// <param name="matter"></param>
        public static void SyncDeletedMatter(Matter matter)
        {

            var indexedMatterCusotmCol = new IndexedMatterCustomDataCollection(matter.Context);

            // Only the ids matching the matter are fetched, and the rows are removed in one bulk
            // delete instead of being loaded one by one.
            var ids = indexedMatterCusotmCol.GetIds(StandardAttributes.Id, new Criterion(IndexedDataEntity.MatterCustomData, IndexedMatterCustomDataAttributes.MatterId, matter.Id, Criterion.Operators.Equal), true);

            if (ids.Count > 0)
            {
                DeleteByIds(ids, matter.Context);
            }

        }

        /// <summary>
        /// Classification-level entry point. It does nothing when the item carries no
        /// MatterTypeDefMetaData, and otherwise refreshes the rows linked to that metadata.
        /// </summary>
        public static void SyncMatterTypeDefMetaData(ClassificationItem classification)
        {
            // sync def type metadata

            var metadata = classification.MetaDataCollection.GetMetaData<MatterTypeDefMetaData>();

            if (metadata == null)
            {
                return;
            }

            SyncMatterTypeDefMetaData(metadata);

        }



        /// <summary>
        /// Sync metadata data def criteria in all indexed metadata that is linked to it
        /// </summary>
        /// <param name="matterTypeDefMetaData">Metadata of matter type to sync in each link indexed metadata</param>
        public static void SyncMatterTypeDefMetaData(DataObjects.MetaData matterTypeDefMetaData)
        {


            // sync def type metadata

            if (matterTypeDefMetaData == null)
            {
                return;
            }

            var metadataObject = matterTypeDefMetaData.MetaDataObject.CastTo<MatterTypeDefMetaData>();

            if (metadataObject == null)
            {
                return;
            }


            var criterion = new Criterion(IndexedDataEntity.MatterCustomData, IndexedMatterCustomDataAttributes.DefMetadataId, matterTypeDefMetaData.Id, Criterion.Operators.Equal);

            var sortDescriptor = new SortDescriptor();

            sortDescriptor.Add(IndexedDataEntity.MatterCustomData, StandardAttributes.Id, SortOrder.Ascending);

            // Rows linked to this definition are read in pages of 999, ordered by Id ascending.
            var collection = new BusinessCollectionPaging<IndexedMatterCustomData>(() => new IndexedMatterCustomDataCollection(matterTypeDefMetaData.Context), sortDescriptor, criterion, false, 999);

            // Ids of rows whose key no longer exists in the definition. They are deleted together
            // after the loop, so nothing is removed while the paged enumeration is still running.
            var indexId = new HashSet<int>();

            foreach (var indexedMatterCustomData in collection.GetEnumerator())
            {
                // A table cell is indexed under "table_column_row" (see SyncMatterCustomMetaData),
                // and takes the section and label of its column.
                var key = indexedMatterCustomData.CustomKey;
                // Among table sections, this finds the first column whose key fits
                // ^table_column_digits$, with both keys regex-escaped; "parties_name_2" matches
                // table "parties", column "name". Keys that fit no column, such as plain fields,
                // are looked up as they stand.
                var column = metadataObject.CustomMetaDataDefSections?.Where(x => x.IsTable && x.CustomMetaDataDefs != null)
                    .SelectMany(x => x.CustomMetaDataDefs.Where(y => Regex.IsMatch(key, "^" + Regex.Escape(x.Key + "_" + y.Key + "_") + "[0-9]+$"))).FirstOrDefault();

                if (column != null)
                {
                    key = column.Key;
                }

                // A null section means no section of the definition still contains this key.
                var section = GetSection(key, metadataObject);

                if (section == null)
                {
                    indexId.Add(indexedMatterCustomData.Id);
                    continue;
                }

                // Section and label are assigned only when Matches reports a difference, and a row
                // is saved only if HasChanged is set afterwards.
                if (!section.Matches(indexedMatterCustomData.Section))
                {
                    indexedMatterCustomData.Section = section;
                }

                var label = GetLabel(key, metadataObject);


                if (!label.Matches(indexedMatterCustomData.Label))
                {
                    indexedMatterCustomData.Label = label;
                }

                if (indexedMatterCustomData.HasChanged)
                {
                    indexedMatterCustomData.Save();
                }

            }

            if (indexId.Count > 0)
            {
                // delete all of those that exist but doesn't exist in this metadata ( either the class is deleted, either the matter ref)

                DeleteByIds(indexId, matterTypeDefMetaData.Context);
            }



        }

        /// <summary>
        /// Classification-level entry point for deleting the rows linked to its type definition.
        /// Nothing happens if the item has none.
        /// </summary>
        public static void SyncDeleteMatterTypeDefMetaData(ClassificationItem classification)
        {
            // sync def type metadata

            var metadata = classification.MetaDataCollection.GetMetaData<MatterTypeDefMetaData>();

            if (metadata == null)
            {
                return;
            }

            SyncDeleteMatterTypeDefMetaData(metadata);

        }

        /// <summary>
        /// Delete all indexed metadata that is linked to the given matter type definition
        /// </summary>
        /// <param name="matterTypeDefMetaData">Metadata of matter type whose linked indexed metadata are deleted</param>
        public static void SyncDeleteMatterTypeDefMetaData(DataObjects.MetaData matterTypeDefMetaData)
        {


            // sync def delete

            if (matterTypeDefMetaData == null)
            {
                return;
            }

            // Deletion only goes ahead when the metadata object casts to MatterTypeDefMetaData.
            var metadataObject = matterTypeDefMetaData.MetaDataObject.CastTo<MatterTypeDefMetaData>();

            if (metadataObject == null)
            {
                return;
            }

            // only takes the link id

            var col = new IndexedMatterCustomDataCollection(matterTypeDefMetaData.Context);
            var crit = new Criterion(IndexedDataEntity.MatterCustomData, IndexedMatterCustomDataAttributes.DefMetadataId, matterTypeDefMetaData.Id, Criterion.Operators.Equal);

            // Only ids are fetched, then the rows are removed in one bulk delete.
            var ids = col.GetIds(StandardAttributes.Id, crit, true);

            if (ids.Count > 0)
            {
                DeleteByIds(ids, matterTypeDefMetaData.Context);
            }


        }

        /// <summary>
        /// Retrieve all def links for indexed matter custom data;
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static ClassificationDefLinkCollection GetCustomMetaDataDefLinks(Context context)
        {
            // Loads the classification definition links whose object class is
            // IndexedMatterCustomData, leaving out links flagged as deleted. Both conditions are
            // ANDed.
            var defLinks = new ClassificationDefLinkCollection(context);

            var criteria = new Criteria();
            criteria.Add(new Criterion(ListEntity.ClassificationDefLink, ClassificationDefLinkAttributes.ObjectClassId, ClassIds.Get(typeof(IndexedMatterCustomData)), Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(ListEntity.ClassificationDefLink, TrackingAttributes.Deleted, false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

            defLinks.Load(criteria);

            return defLinks;
        }




        /// <summary>
        /// Returns the bilingual name of the first section that defines key. It returns null when
        /// there are no sections or none defines the key, and callers treat null as skip or delete.
        /// A missing name becomes empty fr and en strings, and a single language is copied to the
        /// other: {en: "Parties"} becomes {en: "Parties", fr: "Parties"}. This copy is written into
        /// the definition's own SectionName dictionary.
        /// </summary>
        static Dictionary<string, string> GetSection(string key, MatterTypeDefMetaData matterTypeDefMetaData)
        {
            if (matterTypeDefMetaData.CustomMetaDataDefSections == null)
            {
                return null;
            }

            var defSection = matterTypeDefMetaData.CustomMetaDataDefSections.FirstOrDefault(x => x.CustomMetaDataDefs.Any(y => y.Key.Equals(key)));

            if (defSection == null)
            {
                // the key sent don't exist in this section now
                return null;
            }


            var sectionName = defSection.SectionName;

            if (sectionName == null || sectionName.Count == 0)
            {
                sectionName = new Dictionary<string, string> { { "fr", "" }, { "en", "" } };
            }

            if (sectionName.Count < 2)
            {
                if (!sectionName.ContainsKey("fr"))
                {
                    sectionName["fr"] = sectionName["en"];
                }
                if (!sectionName.ContainsKey("en"))
                {
                    sectionName["en"] = sectionName["fr"];
                }

            }

            return sectionName;
        }

        /// <summary>
        /// Same lookup and fr/en completion as GetSection, but for the field's Label, and it never
        /// returns null: an unknown key gets empty fr and en strings. Callers only use it after
        /// GetSection returned non-null, which requires CustomMetaDataDefSections to be non-null.
        /// </summary>
        static Dictionary<string, string> GetLabel(string key, MatterTypeDefMetaData matterTypeDefMetaData)
        {
            var defSection = matterTypeDefMetaData.CustomMetaDataDefSections.FirstOrDefault(x => x.CustomMetaDataDefs.Any(y => y.Key.Equals(key)));

            Dictionary<string, string> label = null;
            if (defSection == null)
            {
                // the key sent don't exist in this section now
                label = new Dictionary<string, string> { { "fr", "" }, { "en", "" } };
            }
            else
            {



                // First always finds a match, since defSection was chosen for containing a def
                // with this key.
                label = defSection.CustomMetaDataDefs.First(x => x.Key.Equals(key)).Label;

                if (label == null || label.Count == 0)
                {
                    label = new Dictionary<string, string> { { "fr", "" }, { "en", "" } };
                }


            }
            if (label.Count < 2)
            {
                if (!label.ContainsKey("fr"))
                {
                    label["fr"] = label["en"];
                }
                if (!label.ContainsKey("en"))
                {
                    label["en"] = label["fr"];
                }

            }

            return label;
        }


        /// <summary>
        /// Runs DAIndexedMatterCustomData.DeleteByIds inside a storage transaction and hands the
        /// delete result back as the transaction's result.
        /// </summary>
        static void DeleteByIds(IEnumerable<int> ids, Context context)
        {
            context.Storage.Transaction(() =>
            {
                var access = new DAIndexedMatterCustomData(context.Storage);


                return access.DeleteByIds(ids);



            }, false);




        }



    }
}
