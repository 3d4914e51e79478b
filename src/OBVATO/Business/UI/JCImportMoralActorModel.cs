/*
 * Maps an imported company data contract onto an existing Actor. The text shown for the contract
 * is also the name handed to the similar-actor search, restricted to moral actors, so what the
 * user sees is what gets matched. An id the user picks is turned into an Actor through the
 * ActorCreator singleton.
 */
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
    /// Import model of a company; it is linked by hand to an existing company chosen among those
    /// of a similar name.
    /// </summary>
    public class JCImportMoralActorModel : JCImportActorModel
    {
        public JCImportMoralActorModel(DCMoralActor dataContract, Dictionary<string, JCImportActorModel> DCActorDic, IdMapping dataMapping, ConverterContext context)
            : base(dataContract, DCActorDic, dataMapping, context)
        {
        }

        private DCMoralActor MoralActor
        {
            get { return (DCMoralActor)DataContract; }
        }

        public override string StringValue
        {
            // Falls back to NameEn when Name is null or empty. For example, Name "" and NameEn
            // "Acme Ltd" give "Acme Ltd".
            get { return string.IsNullOrEmpty(MoralActor.Name) ? MoralActor.NameEn : MoralActor.Name; }
        }

        protected override Type BusinessObjectType
        {
            get { return typeof(Actor); }
        }

        protected override BusinessObject SelectBusinessObject()
        {
            return ActorHelper.LookForSimilarActor(m_Context, StringValue, ActorType.Moral, null, false);
        }

        protected override BusinessObject LoadBusinessObject(int objectId)
        {
            return Singleton<ActorCreator>.Instance.Create(objectId, m_Context);
        }

        public override void UpdateModelData()
        {
            base.UpdateModelData();
            // Validation runs again after every data update, so the model's validity follows the
            // latest mapping.
            IsValid(false);
        }

        /// <summary>
        /// Adds nothing to the result, so a company mapping brings no checks of its own.
        /// </summary>
        protected override void ValidateMapping(ValidationResult result)
        {
        }
    }
}
