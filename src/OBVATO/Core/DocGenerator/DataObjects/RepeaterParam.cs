/*
 * Business object for a document's repetition settings: the document id, repeat type, repeat
 * format and table column. Each value lives in the inherited attribute collection under a
 * RepeaterParamAttributes key. Getters convert the stored value with CastTo, and setters go
 * through SetAttribute with the property name so change handling stays in the base class.
 * Persistence is delegated to DARepeaterParam over the context's storage, and validation rejects
 * an empty repeat type or format.
 */
using OBVATO.Utilities.Extensions;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// Contient les paramètres de répétiition d'un document.
    /// </summary>
    public class RepeaterParam : OBVATO.Core.DataObjects.BusinessObject
    {
        private Logger m_logger = null;

        /// <summary>
        /// Chains to the id-based constructor, passing 0 as the internal id.
        /// </summary>
        public RepeaterParam(OBVATO.Core.DataObjects.Context context = null)
            : this(0, context)
        {
        }

        public RepeaterParam(int internalId, OBVATO.Core.DataObjects.Context context = null)
            : base(internalId, context)
        {
        }

        public RepeaterParam(OBVATO.Core.DataAccess.JCAttributeCollection attributes, OBVATO.Core.DataObjects.Context context = null)
            : base(attributes, context)
        {
        }

        private Logger Log
        {
            get
            {
                // The logger is fetched on first use and cached in m_logger, so later reads reuse
                // the same instance.
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataObjects.RepeaterParam");
                return m_logger;
            }
        }

        internal override DataAccessBase GetDAInstance()
        {
            // A new data-access object is built on every call, bound to the storage of this
            // object's Context.
            return new OBVATO.Core.DocGenerator.DataAccess.DARepeaterParam(this.Context.Storage);
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();

            // Rules are keyed by property name, and the lambda reads RepeatType when the rule runs
            // rather than at registration, so later assignments are the ones checked.
            ValidationManager.Register("RepeatType",
               new OBVATO.Core.DataObjects.ValidationRuleMethod((x) => OBVATO.Core.DataObjects.ValidationManager.ValidateStringNotEmpty(RepeatType, "Le type de répétition est vide", x)));

            // The same non-empty string check is applied to RepeatFormat, with its own message.
            ValidationManager.Register("RepeatFormat",
               new OBVATO.Core.DataObjects.ValidationRuleMethod((x) => OBVATO.Core.DataObjects.ValidationManager.ValidateStringNotEmpty(RepeatFormat, "Le format de répétition est vide", x)));
        }

        // DocId

        public int DocId
        {
            get { return Attributes[RepeaterParamAttributes.DocId].CastTo<int>(); }
            set { SetAttribute(RepeaterParamAttributes.DocId, value, "DocId"); }
        }

        // RepeatType

        public string RepeatType
        {
            get { return Attributes[RepeaterParamAttributes.RepeatType].CastTo<string>(); }
            set { SetAttribute(RepeaterParamAttributes.RepeatType, value, "RepeatType"); }
        }

        // RepeatFormat

        public string RepeatFormat
        {
            get { return Attributes[RepeaterParamAttributes.RepeatFormat].CastTo<string>(); }
            set { SetAttribute(RepeaterParamAttributes.RepeatFormat, value, "RepeatFormat"); }
        }

        // TableColumn

        public int TableColumn
        {
            get { return Attributes[RepeaterParamAttributes.TableColumn].CastTo<int>(); }
            set { SetAttribute(RepeaterParamAttributes.TableColumn, value, "TableColumn"); }
        }
    }
}
