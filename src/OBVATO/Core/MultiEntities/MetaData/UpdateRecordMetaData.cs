/*
 * A JSON-serializable record of how one item fared during an update, pairing a source key with a
 * destination key. It also carries outcome flags and an optional error message.
 */
using System;
using OBVATO.Utilities.Serialization;

namespace OBVATO.Core.MultiEntities.MetaData
{
    [Serializable]
    public class UpdateRecordMetaData : JsonObject
    {
        #region Constructor

        public UpdateRecordMetaData()
        {
        }

        #endregion Constructor

        #region Properties

        public string SourceKey { get; set; }
        public string DestinationKey { get; set; }
        /// <summary>
        /// Each flag is a separate boolean, and nothing here stops more than one from being true at
        /// once.
        /// </summary>
        public bool WasUpdated { get; set; }
        public bool WasCreated { get; set; }
        public bool WasLast { get; set; }
        public bool WasSkipped { get; set; }
        public string ErrorMessage { get; set; }

        #endregion Properties

    }
}
