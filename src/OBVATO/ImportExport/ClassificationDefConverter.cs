/*
 * Converts classification definitions between the XML data contract and the business object, in
 * both directions. On import, CreateObject finds the target definition. It tries the system id
 * first, then the English or French name among the parent class's definitions or among all of
 * them. It creates a new definition only for contracts with system id 0. DoConvert then copies the
 * flags, brings the class links in line with the contract and saves names that changed. On export,
 * DoConvert copies the same values back into an empty contract. The factory registers the
 * converter under the DCClassificationDef contract type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.BusinessTools;
using OBVATO.DataContracts;
using OBVATO.Classes;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.ImportExport
{
    public class ClassificationDefConverter : ObjectConverter<DCClassificationDef, ClassificationDef>
    {
        #region Members

        /// <summary>
        /// Backing field for the Log property, filled on first use.
        /// </summary>
        private Logger m_logger;

        #endregion

        #region Constructeurs

        //-------------------------------------------------------------------------
        public ClassificationDefConverter(ConverterContext context)
            : base(context)
        {
        }
        #endregion

        #region Public methods

        //-------------------------------------------------------------------------
        protected override ClassificationDef CreateObject(DCClassificationDef dcClassificationDef, BusinessObject parent)
        {
            // The method logger is disposed when the block ends, so it brackets the single return
            // at the end of the lookup.
            using (LoggerHelper.CreateMethodLogger(Log, "CreateObject(DCClassification dcClassificationDef, BusinessObject parent)"))
            {
                // Stays null until one of the lookups below yields a definition; if none does and
                // no new one is created, null is returned.
                ClassificationDef def = null;
                
                // If it is a standard system definition ...
                if (dcClassificationDef.SystemId != 0)
                {
                    // Use the existing one.
                    def = new ClassificationDef(Context);
                    // Any status other than NoError discards the half-loaded object, so a system
                    // id that is not in the database falls through to the name lookup below.
                    if (def.Load(new Criterion(ListEntity.Classification, ClassificationDefAttributes.SystemId, dcClassificationDef.SystemId)) != Status.NoError)
                    {
                        def = null;
                    }
                }

                if (def == null)
                {
                    // If a parent has been specified, comptose the classification def collection using the parentId
                    // if the classification def is member of the parent class.
                    ClassificationDefCollection cdc = null;
                    // With a parent, only definitions of the parent's class are searched;
                    // otherwise the collection comes from the context-wide overload.
                    if (parent != null)
                    {
                        cdc = ClassificationDefCollection.Get(parent.ClassId, Context);
                    }
                    else
                    {
                        cdc = ClassificationDefCollection.Get(Context, false);
                    }

                    // English names are compared first, ignoring case with the invariant culture;
                    // French is tried only when no English name matches. Example: a contract named
                    // "Severity" matches an existing "SEVERITY".
                    if (cdc != null)
                    {
                        // Find an classification def matching the classificationDef to import
                        def = cdc.FirstOrDefault(x => x.Name["en"].Equals(dcClassificationDef.Name.ValueEN, StringComparison.InvariantCultureIgnoreCase));
                        if (def == null) def = cdc.FirstOrDefault(x => x.Name["fr"].Equals(dcClassificationDef.Name.ValueFR, StringComparison.InvariantCultureIgnoreCase));
                    }
                }

                // Reaching here means nothing matched. Only a contract with SystemId 0 gets a new
                // definition, with its localized name converted under the classification_def_name
                // key. A contract with, say, system id 12 that matched neither by id nor by name
                // is logged and yields null.
                if (def == null)
                {
                    // Create a new classification def if Id 0 was set in the xml
                    if (dcClassificationDef.SystemId == 0)
                    {
                        def = new ClassificationDef(Context);
                        def.Name = ConvertHelpers.ConvertLocalizableString(dcClassificationDef.Name, "classification_def_name", Context);
                    }
                    else
                    {
                        Log.Error("The definition {0} cannot be created because it countains a system id.", dcClassificationDef.Name);
                    }
                }

                return def;
            }
        }
        //-------------------------------------------------------------------------
        protected override DCClassificationDef CreateObject(ClassificationDef businessObject)
        {
            // Returns an empty contract for the export DoConvert overload to fill.
            return new DCClassificationDef();
        }
        //-------------------------------------------------------------------------
        protected override ClassificationDef LoadObject(int id)
        {
            // Loads by database id through the shared creator singleton.
            return Singleton<ClassificationDefCreator>.Instance.Create(id, Context);
        }
        //-------------------------------------------------------------------------
        protected override bool DoConvert(DCClassificationDef dcClassification, ClassificationDef classification, BusinessObject parent)
        {
            // The base conversion runs first; when it returns false, the definition is left
            // untouched and false is returned.
            bool ret = base.DoConvert(dcClassification, classification, parent);

            if (ret)
            {
                classification.IsAlwaysVisible = dcClassification.IsAlwaysVisible;
                // The contract stores an active state and the business object stores deprecation,
                // so the value is inverted; the export overload inverts it back.
                classification.IsDeprecated = !dcClassification.IsActive;
                classification.IsEditable = dcClassification.IsEditable;
                classification.IsObligatory = dcClassification.IsObligatory;
                classification.IsUnique = dcClassification.IsUnique;

                // Delete unused links
                foreach (var link in classification.DefLinks.ToList())
                {
                    // The loop runs over a ToList copy so links can be removed from DefLinks while
                    // iterating. A link stays only if its ObjectClassId is listed in
                    // ClassDefLinks.
                    if (!dcClassification.ClassDefLinks.Any(x => x == link.ObjectClassId))
                    {
                        classification.DefLinks.Remove(link);
                    }
                }

                // Add new links
                foreach (int link in dcClassification.ClassDefLinks)
                {
                    // Together with the removal pass, this makes DefLinks follow ClassDefLinks.
                    // Example: existing links {1,2} and contract ids {2,3} remove 1 and add 3.
                    if (!classification.DefLinks.Any(x => x.ObjectClassId == link))
                    {
                        // Each new link points back to this definition through Definition.
                        classification.DefLinks.Add(new ClassificationDefLink(Context) {Definition = classification, ObjectClassId = link });
                    }
                }

                // update the definition names (Add ... the definition name are globalized in XML)
                if (!classification.IsSystem && (string.Compare(classification.Name["fr"], dcClassification.Name.ValueFR) != 0 || string.Compare(classification.Name["en"], dcClassification.Name.ValueEN) != 0))
                {
                    // Reached only for non-system definitions whose French or English name
                    // differs, and string.Compare is case-sensitive, so a change in case alone
                    // counts. Both languages are overwritten together and saved under
                    // classification_def_name. A failed save makes the result false, although the
                    // flags and links were already changed.
                    classification.Name["fr"] = dcClassification.Name.ValueFR;
                    classification.Name["en"] = dcClassification.Name.ValueEN;
                    ret = (classification.Name.Save(Context, "classification_def_name") == Status.NoError);
                }
            }
            return ret;
        }
        //-------------------------------------------------------------------------
        protected override void DoConvert(ClassificationDef classification, DCClassificationDef dcClassification)
        {
            base.DoConvert(classification, dcClassification);

            // Mirrors the import overload and also exports SystemId, so a later import can find
            // the definition through the system id route.
            dcClassification.IsActive = !classification.IsDeprecated;
            dcClassification.IsAlwaysVisible = classification.IsAlwaysVisible;
            dcClassification.IsEditable = classification.IsEditable;
            dcClassification.IsObligatory = classification.IsObligatory;
            dcClassification.IsUnique = classification.IsUnique;
            dcClassification.Name = ConvertHelpers.ConvertLocalizableString(classification.Name);
            dcClassification.SystemId = classification.SystemId;

            // ClassDefLinks is assigned only when at least one link exists; with none, it keeps
            // whatever the contract from CreateObject holds.
            if (classification.DefLinks.Count > 0) dcClassification.ClassDefLinks = classification.DefLinks.Select(x => x.ObjectClassId).ToList();
        }
        #endregion

        #region Private Method
        private Logger Log
        {
            get
            {
                // Fetched by name once and then reused from m_logger.
                if (m_logger == null) m_logger = Logger.GetLogger("OBVATO.ImportExport.ClassificationDefConverter");
                return m_logger;
            }

        }
        #endregion
    }

    /// <summary>
    /// A factory to create converter convertering DataContracts <see cref="OBVATO.DataContracts.DCClassificationDef"/> to Business objects <see cref="OBVATO.Core.DataObjects.ClassificationDef"/>
    /// </summary>
    public class ClassificationDefConverterFactory : IConverterFactory
    {
        /// <summary>
        /// Creates a new instance of the converter <see cref="IObjectConverter"/>.
        /// </summary>
        /// <param name="context">the converter context</param>
        /// <returns></returns>
        public IObjectConverter Create(ConverterContext context)
        {
            return new ClassificationDefConverter(context);
        }

        /// <summary>
        /// Registers the factory in the converter factories <see cref="ConverterFactories"/>.
        /// </summary>
        public void Register()
        {
            OBVATO.Utilities.Singleton<ConverterFactories>.Instance.Add(this, typeof(DCClassificationDef));
        }
    }
}
