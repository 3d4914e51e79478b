/*
 * Maps an imported person data contract onto an existing Actor. The display text combines last and
 * first names, but the similar-actor search receives only the last name, restricted to physical
 * actors. An id the user picks is turned into an Actor through the ActorCreator singleton, and
 * validation runs again after each data update.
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
    /// Import model of a person; it is linked by hand to an existing person chosen among those of
    /// a similar name.
    /// </summary>
    public class JCImportPhysicalActorModel : JCImportActorModel
    {
        public JCImportPhysicalActorModel(DCPhysicalActor dataContract, Dictionary<string, JCImportActorModel> DCActorDic, IdMapping dataMapping, ConverterContext context)
            : base(dataContract, DCActorDic, dataMapping, context)
        {
        }

        private DCPhysicalActor PhysicalActor
        {
            get { return (DCPhysicalActor)DataContract; }
        }

        public override string StringValue
        {
            // Trimming spaces and commas from both ends hides a missing part. For example,
            // LastName "Roy" with FirstName "" gives "Roy, " and then "Roy". A null LastName with
            // FirstName "Ann" gives ", Ann" and then "Ann".
            get { return (PhysicalActor.LastName + ", " + PhysicalActor.FirstName).Trim(' ', ','); }
        }

        protected override Type BusinessObjectType
        {
            get { return typeof(Actor); }
        }

        protected override BusinessObject SelectBusinessObject()
        {
            // Only the last name is searched, so a first name that differs from the stored one
            // doesn't stop a match from being offered.
            return ActorHelper.LookForSimilarActor(m_Context, PhysicalActor.LastName, ActorType.Physical, null, false);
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
        /// Adds nothing to the result, so a person mapping brings no checks of its own.
        /// </summary>
        protected override void ValidateMapping(ValidationResult result)
        {
        }
    }
}
