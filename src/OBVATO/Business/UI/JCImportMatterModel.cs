using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.DataContracts;
using OBVATO.ImportExport;
using OBVATO.ImportExport.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Import model of a matter, shown by its number and description; its intervenors are the
    /// file's actors (through the shared actor dictionary). It is linked by hand to an existing
    /// matter of a similar number.
    /// </summary>
    public class JCImportMatterModel : JCImportItemModel<DCMatter>
    {
        private Dictionary<string, JCImportActorModel> m_DCActorDic;
        private List<string> m_IntervenorNames;

        public JCImportMatterModel(DCMatter dataContract, Dictionary<string, JCImportActorModel> DCActorDic, IdMapping dataMapping, ConverterContext context)
            : base(dataContract, dataMapping, context)
        {
            m_DCActorDic = DCActorDic;
            m_IntervenorNames = new List<string>();
        }

        public override string StringValue
        {
            get { return DataContract.Number + " " + DataContract.Description; }
        }

        /// <summary>
        /// The names of the matter's intervenors found among the file's actors.
        /// </summary>
        public List<string> IntervenorNames
        {
            get { return m_IntervenorNames; }
        }

        protected override Type BusinessObjectType
        {
            get { return typeof(Matter); }
        }

        protected override BusinessObject SelectBusinessObject()
        {
            return MatterHelper.LookForSimilarMatterNumber(m_Context, DataContract.Number, false);
        }

        protected override BusinessObject LoadBusinessObject(int objectId)
        {
            return Singleton<MatterCreator>.Instance.Create(objectId, m_Context);
        }

        public override void UpdateModelData()
        {
            m_IntervenorNames.Clear();
            if (DataContract.Intervenors != null)
            {
                foreach (DCIntervenor intervenor in DataContract.Intervenors.Where(x => !string.IsNullOrEmpty(x.ActorId)))
                {
                    JCImportActorModel actor;
                    if (m_DCActorDic.TryGetValue(intervenor.ActorId, out actor))
                        m_IntervenorNames.Add(actor.StringValue);
                }
            }
            base.UpdateModelData();
        }

        protected override void ValidateMapping(ValidationResult result)
        {
        }
    }
}
