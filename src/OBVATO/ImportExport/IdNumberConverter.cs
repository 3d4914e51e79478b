/*
 * Converts identification numbers between their data contract and their business object. On
 * import, the number's definition is found by matching the contract's system id against the
 * descriptors of the parent's class. The new number is then tied to the parent's id. On export,
 * only the descriptor's system id and the value are written out. Failures on import are logged
 * through a logger that is created on first use.
 */
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.DataContracts;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.ImportExport
{
    public class IdNumberConverter : ObjectConverter<DCIdNumber, IdNumber>
    {
        #region Members
        private Logger m_logger;
        #endregion

        #region Constructors
        public IdNumberConverter(ConverterContext context) : base(context)
        {
        }
        #endregion //Constructors

        #region Methods
        protected override IdNumber CreateObject(DCIdNumber dcIdNumber, BusinessObject parent)
        {
            using (MethodLogger methodLogger = LoggerHelper.CreateMethodLogger(Log, "CreateObject(DCIdNumber dcIdNumber, BusinessObject parent)"))
            {
                IdNumberDescriptor Descriptor = null;
                // A definition system id of -1 yields no object, and unlike an unknown id below
                // this case is not logged.
                if (dcIdNumber.DefinitionSystemId == -1)
                {
                    return null;
                }

                // The descriptor is the one registered for the parent's class id whose SystemId
                // equals the contract's DefinitionSystemId.
                Descriptor = IdNumberDescriptorCollection.Get(parent.ClassId, Context).FirstOrDefault(x => x.SystemId == dcIdNumber.DefinitionSystemId);
                if (Descriptor == null)
                {
                    methodLogger.Error("{0} systen id is an unknown IdNumberDescriptor for class id {1}!", dcIdNumber.DefinitionSystemId, parent.ClassId);
                    return null;
                }

                // The new number is bound to its parent through ObjectId, which is taken from the
                // parent's id when the number is created.
                return new IdNumber(Descriptor, Context)
                {
                    ObjectId = parent.Id
                };
            }

        }

        protected override DCIdNumber CreateObject(IdNumber businessObject)
        {
            return new DCIdNumber();
        }

        protected override IdNumber LoadObject(int id)
        {
            return Singleton<IdNumberCreator>.Instance.Create(id, Context);
        }

        protected override bool DoConvert(DCIdNumber dcIdNumber, IdNumber idNumber, BusinessObject parent)
        {
            bool result = base.DoConvert(dcIdNumber, idNumber, parent);
            idNumber.Value = dcIdNumber.Value;
            return result;
        }

        protected override void DoConvert(IdNumber idNumber, DCIdNumber dcIdNumber)
        {
            base.DoConvert(idNumber, dcIdNumber);
            // Only the descriptor's system id is exported, and that is the key CreateObject
            // matches on import.
            dcIdNumber.DefinitionSystemId = idNumber.Descriptor.SystemId;
            dcIdNumber.Value = idNumber.Value;
        }
        #endregion

        private Logger Log
        {
            get
            {
                // The logger is created on the first access and reused for later calls.
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.ImportExport.IdNumberConverter");
                return m_logger;
            }
        }
    }
}
