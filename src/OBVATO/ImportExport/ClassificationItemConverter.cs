/*
 * Converts classification item contracts to ClassificationItem business objects and back. On
 * import, CreateObject first tries to load the item by its pair of system ids. Failing that, it
 * resolves the definition by id or by localized name, then looks for an existing value in French
 * or English, and finally builds a new item. DoConvert then optionally overwrites and saves the
 * item's bilingual value. On export it writes the definition id, the name, the value and any
 * non-zero system ids.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.DataContracts;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.ImportExport
{
    public class ClassificationItemConverter : ObjectConverter<DCClassificationItem, ClassificationItem>
    {
        #region Constructors

        public ClassificationItemConverter(ConverterContext context) : base(context) { }

        #endregion

        #region ObjectConverter Members

        protected override ClassificationItem CreateObject(DCClassificationItem dcClassificationItem, 
            BusinessObject parent)
        {
            ClassificationItem classificationItem = null;

            using (var logger = LoggerHelper.CreateMethodLogger(Log, "CreateObject(DCClassification dcClassificationItem, BusinessObject parent)"))
            {
                // This system-id path is used only when both ids are non-zero. Once a definition
                // is found the method commits to this path: a failed load returns null with no
                // fallback to name matching. A definition system id with no match (defId 0) falls
                // through to the lookups below.
                if (dcClassificationItem.SystemId != 0 && dcClassificationItem.DefinitionSystemId != 0)
                {
                    var defId = new ClassificationDefCollection(Context).GetIds(null, new Criterion(
                                                                                            ListEntity.CLASSIFICATION_DEF,
                                                                                            ClassificationDefAttributes.SystemId,
                                                                                            dcClassificationItem.DefinitionSystemId)).FirstOrDefault();

                    if (defId != 0)
                    {
                        Criteria cs = new Criteria();

                        // The item must belong to the resolved definition and also carry the
                        // requested system id; the two criteria are joined with And.
                        cs.Add(new Criterion(ListEntity.CLASSIFICATION_ITEM, ClassificationItemAttributes.ClassificationDefId, defId));
                        cs.Add(new Criterion(ListEntity.CLASSIFICATION_ITEM, ClassificationItemAttributes.SystemId, dcClassificationItem.SystemId),
                                Criteria.LogicalOperartors.And);

                        classificationItem = new ClassificationItem(Context);
                        if (classificationItem.Load(cs) != Status.OK)
                        {
                            return null;

                        }

                        return classificationItem;
                    }
                }


                classificationItem = null;
                ClassificationDef definition = null;

                // An empty DefinitionId means the definition is searched by name among those for
                // the parent's class, in the context culture and without regard to case. The
                // parent must therefore be non-null here.
                if (string.IsNullOrEmpty(dcClassificationItem.DefinitionId))
                {
                    var definitions = ClassificationDefCollection.Get(parent.ClassId, Context);
                    definition = definitions.FirstOrDefault(x => x.Name[Context.Culture].Equals(dcClassificationItem.DefinitionName,
                        StringComparison.InvariantCultureIgnoreCase));
                }
                else
                {
                    // A non-empty DefinitionId is mapped to a stored id for the classification
                    // definition class. A result of zero or less leaves the definition null.
                    int id = GetId(dcClassificationItem.DefinitionId, ObjectConverter<DCClassificationDef, ClassificationDef>.GetClassId());

                    if (id > 0)
                    {
                        definition = Singleton<ClassificationDefCreator>.Instance.Create(id, Context);
                    }
                }

                // When both lookups fail, the conversion logs an error and returns a null item.
                if (definition == null)
                {
                    logger.Error("{0} is an unknown classification for class id {1}!",
                        dcClassificationItem.DefinitionName, parent.ClassId);
                    return null;
                }


                if (classificationItem == null)
                {
                    // Existing items are matched on the French value first and then on the English
                    // one, using a case-sensitive invariant comparison.
                    classificationItem = definition.Items.Find(dcClassificationItem.Value.ValueFR, StringComparison.InvariantCulture);

                    if (classificationItem == null)
                        classificationItem = definition.Items.Find(dcClassificationItem.Value.ValueEN, StringComparison.InvariantCulture);
                }


                // With no match, a new item is built under the definition with the contract's
                // value; it is not saved here.
                if (classificationItem == null)
                {
                    classificationItem = new ClassificationItem(Context);
                    classificationItem.Definition = definition;
                    classificationItem.Value = ConvertHelpers.ConvertLocalizableString(dcClassificationItem.Value,
                        "classification_item_value", Context);
                }
            }

            return classificationItem;
        }

        protected override DCClassificationItem CreateObject(ClassificationItem businessObject)
        {
            return new DCClassificationItem();
        }

        protected override ClassificationItem LoadObject(int id)
        {
            return Singleton<ClassificationItemCreator>.Instance.Create(id, Context);
        }

        /// <summary>
        /// Runs only after the base conversion succeeds. The context option is read as a nullable
        /// bool, so the values are updated when it is absent or not a bool. An update replaces both
        /// languages, even on an item found by its existing value. The result then depends on
        /// saving the localized string.
        /// </summary>
        protected override bool DoConvert(DCClassificationItem dcClassification, 
            ClassificationItem classification, BusinessObject parent)
        {
            bool success = base.DoConvert(dcClassification, classification, parent);
            if (success)
            {
                var updateValues = Context["Importer.UpdateClassificationValues"] as bool?;
                
                if (updateValues.GetValueOrDefault(true))
                {
                    classification.Value["fr"] = dcClassification.Value.ValueFR;
                    classification.Value["en"] = dcClassification.Value.ValueEN;

                    success = classification.Value.Save(Context, "classification_item_value") == Status.OK;
                }
            }

            return success;
        }

        protected override void DoConvert(ClassificationItem classification, DCClassificationItem dcClassification)
        {
            base.DoConvert(classification, dcClassification);
            
            // The definition id is written as the numeric id in text. On import, a non-empty
            // DefinitionId takes the id path rather than the name search.
            dcClassification.DefinitionId = classification.ClassificationDefId.ToString();
            dcClassification.Value = ConvertHelpers.ConvertLocalizableString(classification.Value);
            dcClassification.DefinitionName = classification.Definition.Name[Context.Culture];

            // Zero system ids are not written. The import's system-id path needs both to be
            // non-zero, so it is skipped for such items.
            if (classification.SystemId != 0)
                dcClassification.SystemId = classification.SystemId;

            if (classification.Definition.SystemId != 0)
                dcClassification.DefinitionSystemId = classification.Definition.SystemId;
        }

        #endregion

        #region Private Variables

        /// <summary>
        /// The logger is created on first use and reused afterwards.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.ImportExport.ClassificationItemConverter");

                return m_logger;
            }
        }

        private Logger m_logger;

        #endregion
    }
}
