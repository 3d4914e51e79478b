/*
 * Tracks, under integer keys, when a transfer last started and which entity it is on, inside
 * metadata built through a registered factory.
 */
using System;
using System.Collections.Generic;

namespace OBVATO.Core.MultiEntities.MetaData
{
    public class GedTransferMetadata : BaseMetaData
    {
        public Dictionary<int, GedTransferInfo> EnvironmentGedTransferInfo { get; set; }
        /// <summary>
        /// The clone refers to the same dictionary object as its source, so entries added or
        /// changed through either are visible in both.
        /// </summary>
        public GedTransferMetadata Clone() => new GedTransferMetadata { EnvironmentGedTransferInfo = EnvironmentGedTransferInfo };
    }
    public class GedTransferInfo
    {
        public DateTime? LastStart { get; set; }
        public int CurrentEntityId { get; set; }
    }
    public class GedTransferMetadataFactory : MetaDataFactoryRegister<GedTransferMetadata>
    {
        public GedTransferMetadataFactory() : base(() => new GedTransferMetadata())
        {

        }
    }
}
