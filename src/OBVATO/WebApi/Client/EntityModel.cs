/*
 * Flat data holder for an entity record: identity and names, edition and version settings, update
 * window values, integer links to app environment, parent, host and template, state codes,
 * database user fields and a modification date. It also holds template-related flags and dates,
 * notes and client matter fields. It has no behavior of its own, and SynchEntityForm extends it
 * with a ServiceApiKey.
 */
using OBVATO.Core.DataObjects;
using System;

namespace OBVATO.WebApi.Client
{
    //Class maps with the OBVATO.Core Model EntityModel
    public  class EntityModel
    {
        public int Id { get; set; }
        public string Key { get; set; }
        public string Name { get; set; }
        public string InternalName { get; set; }
        public int EditionId { get; set; }
        public string CurrentVersion { get; set; }
        public double UpdateWindowLength { get; set; }
        public double StartHourUpdateWindow { get; set; }
        public bool IsManagingEntity { get; set; }
        public string FixedVersion { get; set; }
        public int AppEnvId { get; set; }
        /// <summary>
        /// These links are plain ints, so an unset link reads as 0 rather than null, unlike
        /// JcClientMatterId below.
        /// </summary>
        public int ParentId { get; set; }
        public int LicenceExternalId { get; set; }
        public int EntityType { get; set; }
        public int EntityState { get; set; }
        public int HostId { get; set; }
        public bool IsActive { get; set; }
        public string DatabaseName { get; set; }
        public string DbUserName { get; set; }
        public string EncryptedDbUserPassword { get; set; }
        public string AsUser { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string PartnerEntityId { get; set; }

        // EntityTemplate
        public bool IsMFA { get; set; }
        public bool IsPublic { get; set; }
        public bool ForceUpdate { get; set; }
        /// <summary>
        /// Start and End are nullable, so an entity may carry no date bounds at all.
        /// </summary>
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
        public int EntityTemplateId { get; set; }
        public NoteModel[] Notes { get; set; }

        //OBVATO ENTITY INFOS
        public int? JcClientMatterId { get; set; }
        public string JcClientMatterNumber { get; set; }
        public string JcClientMatterDescription { get; set; }
    }
}
