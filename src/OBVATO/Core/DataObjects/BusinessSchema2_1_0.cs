/*
 * Runs the "business" schema step with parent BusinessSchema_1_60 and a dependency on
 * IndexedDataSchema2_1_0, and gives Boolean fields of custom matter sections a default of false.
 * It first gathers the ObjectIds of metadata rows that belong to matter classes and whose
 * serialized object ends with the custom matter metadata marker. It then pages through every other
 * matter in ascending Id order, 999 rows per page. For each matter whose type defines custom
 * sections, it builds a new key/value set with false for every Boolean definition in a non-table
 * section. That set replaces the matter's custom metadata and the matter is saved. A progress
 * object, if one is supplied, counts each matter visited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Sql.Query;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.MetaDataCreators;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;



namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Description of BusinessSchema2_1_0.
    /// br01361 Maj des formes multiples pour assigner la valeur false aux booléens vides des sections juridiques personnalisées
    /// </summary>
    public sealed class BusinessSchema2_1_0 : Schema
    {
        #region Constructors
        /// <summary>
        /// constructor
        /// </summary>
        public BusinessSchema2_1_0()
            : base("business")
        {
            AddParent("BusinessSchema_1_60");
            // On top of the parent link, this step declares a dependency on a schema from a
            // different family.
            AddDependency("IndexedDataSchema2_1_0");
        }
        #endregion

        #region Base Class Overrides
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema2_1_0(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            Status status = Status.Success;

            Context context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            if (progress != null)
            {
                progress.Reset(CoreStrings.StepAppOptimization);
                // Progress may be null, so every use of it in this method is guarded.
                progress.IncrementValue(null, "Assignation des valeurs booléen par défaut des sections juridiques personnalisé des dossiers");
            }

            int[] matterClassIds = ClassIds.GetDerivedClassIds(typeof(Matter), true);

            MetaDataCollection col = new MetaDataCollection(context);

            Criteria meds_c = new Criteria();
            meds_c.Add(new Criterion(BusinessEntity.MetaData, MetaDataAttributes.ObjectClassId, matterClassIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);
            // EndsLike with this text, a closing quote and brace, selects metadata whose stored
            // object ends with the custom matter metadata name.
            meds_c.Add(new Criterion(BusinessEntity.MetaData, MetaDataAttributes.MetaDataObject, @"CustomMatterMetaData""}", Criterion.Operators.EndsLike), Criteria.LogicalOperartors.And);

            // These ObjectIds identify matters that already carry custom matter metadata.
            var metadatas = col.GetIds(MetaDataAttributes.ObjectId, meds_c, true);

            MatterCollection matters = new MatterCollection(context);
            Criteria matters_c = new Criteria();
            // Matters found above are excluded with NotIn; when there are none, the criteria stay
            // empty and every matter is selected.
            if (metadatas != null && metadatas.Count > 0)
            {
                matters_c.Add(new Criterion(MatterEntity.Matter, StandardAttributes.Id, metadatas.ToArray(), Criterion.Operators.NotIn), Criteria.LogicalOperartors.And);
            }

            uint limit = 999;
            var count = matters.QueryCount(matters_c);
            if (progress != null)
            {
                progress.Value = 0;
                progress.Maximum = count;
            }

            // Number of pages: with count 2500, 2500 / 999 = 2, plus 1 gives 3 pages at offsets 0,
            // 999 and 1998. With count 1998 there are also 3 pages, and the last one loads
            // nothing.
            int nb = (int)((count / limit) + 1);
            for (int page = 0; page < nb; page++)
            {
                MatterCollection matters_col = new MatterCollection(context);
                // The Id sort keeps offset paging stable, and because the exclusion list was fixed
                // before the loop, saving matters does not move rows between pages.
                matters_col.SortDescriptor.Add(MatterEntity.Matter, StandardAttributes.Id, SortOrder.Ascending);
                matters_col.Load(matters_c, (uint)page * limit, limit);

                foreach (Matter matter in matters_col)
                {
                    if(matter.MatterTypeRef != null && matter.MatterTypeRef.MatterTypeDef != null && matter.MatterTypeRef.MatterTypeDef.CustomMetaDataDefSections != null)
                    {
                        var defs = matter.MatterTypeRef.MatterTypeDef.CustomMetaDataDefSections;
                        if (defs != null && defs.Any ())
                        {
                            // The section definitions are filled from the matter's current custom
                            // metadata before the loop below replaces each Boolean definition's
                            // Data.
                            BTMatter.FillCustomMatterMetaDataDef(defs, matter.CustomMetaData);

                            CustomMatterMetaData cmmd = new CustomMatterMetaData();
                            cmmd.CustomMatterMetaDataKeyValues = new List<CustomMatterMetaDataKeyValue>();

                            // Table sections and sections without definitions are skipped.
                            foreach (var metaDataDefs in defs.Where(x=> !x.IsTable && x.CustomMetaDataDefs != null))
                            {
                                foreach (var metaDataDef in metaDataDefs.CustomMetaDataDefs.Where(x => x.DataType == CustomMatterMetaDataType.Boolean))
                                {
                                    // Each Boolean definition gets a new value set to false under
                                    // its own Key. Only these Boolean values go into the new set.
                                    metaDataDef.Data = new CustomMatterMetaDataKeyValue();
                                    metaDataDef.Data.BoolValue = false;
                                    metaDataDef.Data.Key = metaDataDef.Key;
                                    cmmd.CustomMatterMetaDataKeyValues.Add(metaDataDef.Data);
                                }
                            }

                            // The whole custom metadata object is replaced, not merged with the
                            // previous one.
                            matter.CustomMetaData = cmmd;

                            // Change notifications for the key/value list and for the metadata
                            // property are raised before Save is called.
                            matter.CustomMetaData.NotifyPropertyChanged("CustomMatterMetaDataKeyValues");
                            matter.NotifyPropertyChanged("CustomMetaData");

                            matter.Save();
                        }
                    }

                    // The counter moves for every matter visited, whether or not it was saved.
                    if (progress != null)
                    {
                        progress.Value++;
                    }
                }
            }

            // status is never reassigned, so the step returns Success once every page has been
            // processed.
            return status;
        }
        #endregion

        #region Private Members - Log
        private Logger m_logger;
        private Logger Log
        {
            // Creates the logger once on first use and reuses it after that.
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.BusinessSchema2_1_0");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
