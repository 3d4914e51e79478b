/*
 * Converts links to classification items between the XML data contract and the business object. On
 * import, CreateObject finds the referenced item. It prefers the pair of definition and item
 * system ids and otherwise uses the item id resolved through the base class GetId. It then builds
 * a new link carrying that item and the rank, and DoConvert only refreshes the rank. On export,
 * the item and definition ids are written as strings, and their system ids are added when set, so
 * an import can take either route.
 */
using System.Linq;

using OBVATO.Core.DataObjects;
using OBVATO.DataContracts;
using OBVATO.Utilities;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Logging;

namespace OBVATO.ImportExport
{
    /// <summary>
    /// An object converter converting DataContracts <see cref="OBVATO.DataContracts.DCClassificationItemLink"/> to Business objects <see cref="OBVATO.Core.DataObjects.ClassificationItemLink"/>
    /// </summary>
    public class ClassificationItemLinkConverter : ObjectConverter<DCClassificationItemLink, ClassificationItemLink>
    {
        #region Members
        /// <summary>
        /// Backing field for the Log property, created on first use.
        /// </summary>
        private Logger m_logger;
        #endregion

        #region Constructeurs

        /// <summary>
        /// Initializes a new instance of the <see cref="ClassificationItemLinkConverter"/> class.
        /// </summary>
        /// <param name="context">The converter context.</param>
        public ClassificationItemLinkConverter(ConverterContext context)
            : base(context)
        {
        }
        #endregion

        #region Public methods
        //-------------------------------------------------------------------------
        protected override ClassificationItemLink CreateObject(DCClassificationItemLink dcClassificationItemLink, BusinessObject parent)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "CreateObject(DCClassificationItemLink dcClassificationItemLink, BusinessObject parent)"))
            {
                // Id of referenced classification item
                int itemId = 0;

                // If it is a standard system definition ...
                if (dcClassificationItemLink.ClassificationItemSystemId != 0 && dcClassificationItemLink.DefinitionSystemId != 0)
                {
                    // Use the existing one.
                    int defId = new ClassificationDefCollection(Context).GetIds(null, new Criterion(ListEntity.Classification, ClassificationDefAttributes.SystemId, dcClassificationItemLink.DefinitionSystemId)).FirstOrDefault();

                    // Both system ids were non-zero to get here. FirstOrDefault gives 0 when no
                    // definition has that system id; the item system id is then ignored and the id
                    // route below is used without error.
                    if (defId != 0)
                    {
                        // Item system ids are matched only within the found definition, because
                        // both criteria go into one Criteria set.
                        var crit = new Criteria();
                        crit.Add(new Criterion(ListEntity.ClassificationItem, ClassificationItemAttributes.ClassificationDefId, defId));
                        crit.Add(new Criterion(ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId, dcClassificationItemLink.ClassificationItemSystemId));

                        itemId = new ClassificationItemCollection(Context).GetIds(null, crit).FirstOrDefault();

                        // Unlike a missing definition, a known definition with no matching item
                        // stops the import, and the contract is serialized into the exception.
                        // Example: DefinitionSystemId 4 exists but ClassificationItemSystemId 9 is
                        // not under it, so this throws; if DefinitionSystemId 4 does not exist,
                        // the id route is used instead.
                        if (itemId == 0)
                        {
                            // If the item was not found throw an exception
                            throw new XMLImportFailedException(dcClassificationItemLink, "DefinitionSystemId & ClassificationItemSystemId are not valid");
                        }
                    }
                }

                // ... or the referenced class
                if (itemId == 0)
                {
                    // Resolves the contract's ClassificationItemId through the base class GetId,
                    // passing the class id of the item converter type. A result of 0 skips the
                    // link by returning null rather than throwing.
                    itemId = GetId(dcClassificationItemLink.ClassificationItemId, ObjectConverter<DCClassificationItem, ClassificationItem>.GetClassId());
                    if (itemId == 0)
                    {
                        return null;
                    }
                }

                // Only the item id and rank are set here; the parent argument is not used.
                ClassificationItemLink link = new ClassificationItemLink(Context) {ClassificationItemId = itemId, Rank = dcClassificationItemLink.Rank };

                return link;
            }
        }
        //-------------------------------------------------------------------------
        protected override DCClassificationItemLink CreateObject(ClassificationItemLink businessObject)
        {
            // Returns an empty contract for the export DoConvert overload to fill.
            return new DCClassificationItemLink();
        }
        //-------------------------------------------------------------------------
        protected override ClassificationItemLink LoadObject(int id)
        {
            // Loads by database id through the shared creator singleton.
            return Singleton<ClassificationItemLinkCreator>.Instance.Create(id, Context);
        }
        //-------------------------------------------------------------------------
        protected override bool DoConvert(DCClassificationItemLink dcClassification, ClassificationItemLink classification, BusinessObject parent)
        {
            bool ret = base.DoConvert(dcClassification, classification, parent);
            if (ret)
            {
                // Only Rank is copied, because the item reference was already set when
                // CreateObject built the link.
                classification.Rank = dcClassification.Rank;
            }

            return ret;
        }
        //-------------------------------------------------------------------------
        protected override void DoConvert(ClassificationItemLink classification, DCClassificationItemLink dcClassification)
        {
            base.DoConvert(classification, dcClassification);
            // Ids are exported as strings, the form the import side passes to GetId.
            dcClassification.ClassificationItemId = classification.ClassificationItemId.ToString();
            dcClassification.ClassificationDefId = classification.ClassificationItem.ClassificationDefId.ToString();
            dcClassification.Rank = classification.Rank;

            // If available, export the item and definition system id.
            if (classification.ClassificationItem.SystemId != 0)
                dcClassification.ClassificationItemSystemId = classification.ClassificationItem.SystemId;
            
            // System ids are written only when non-zero. The import uses the system id route only
            // when both are present, and otherwise falls back to the item id.
            if (classification.ClassificationItem.Definition.SystemId != 0)
                dcClassification.DefinitionSystemId = classification.ClassificationItem.Definition.SystemId;
        }
        #endregion

        #region private Methods
        private Logger Log 
        {
            get
            {
                // Fetched by name once and then reused from m_logger.
                if (m_logger == null) m_logger = Logger.GetLogger("OBVATO.ImportExport.ClassificationItemLinkConverter");
                return m_logger;
            }
        }
        #endregion
    }

    /// <summary>
    /// A factory to create converter convertering DataContracts <see cref="OBVATO.DataContracts.DCClassificationItemLink"/> to Business objects <see cref="OBVATO.Core.DataObjects.ClassificationItemLink"/>
    /// </summary>
    public class ClassificationItemLinkConverterFactory : IConverterFactory
    {
        /// <summary>
        /// Creates a new instance of the converter <see cref="IObjectConverter"/>.
        /// </summary>
        /// <param name="context">the converter context</param>
        /// <returns></returns>
        public IObjectConverter Create(ConverterContext context)
        {
            return new ClassificationItemLinkConverter(context);
        }

        /// <summary>
        /// Registers the factory in the converter factories <see cref="ConverterFactories"/>.
        /// </summary>
        public void Register()
        {
            OBVATO.Utilities.Singleton<ConverterFactories>.Instance.Add(this, typeof(DCClassificationItemLink));
        }
    }
}
