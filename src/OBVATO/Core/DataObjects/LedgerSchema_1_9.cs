using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Core.Validation;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    public sealed class LedgerSchema_1_9 : Schema
    {
        #region Constructors
        public LedgerSchema_1_9()
                : base("ledger")
        {
            this.AddParent("LedgerSchema_1_8");
            this.AddDependency("MatterSchema_1_8");
            this.AddDependency("EventSchema_1_23");
            this.AddDependency("IndexedDataSchema_1_36");
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Gets an instance of the DataAccess for this schema.
        /// </summary>
        /// <param name="storage">The storage to use to get the instance.</param>
        /// <returns>An instance of the DataAccess</returns>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DALedgerSchema_1_9(storage);
        }

        /// <summary>
        /// Takes the necessary actions to upgrade the schema.
        /// </summary>
        /// <param name="storage">The storage in which to perform the upgrade.</param>
        /// <param name="progress">Used to report the progresss.</param>
        /// <returns>A Status indicating if the upgrade was successful.</returns>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var status = Status.Success;

            var context = new Context
            {
                Storage = storage,
                CurrentUserCode = "jcupdate",
                Mode = ContextMode.Migration,
            };

            var ItemAfacturer = BTClassification.GetClassification(
                context,
                ClassificationSystemIds.ActivityDefTypes,
                8,
                false
                );
            if (ItemAfacturer != null)
            {
                var defsAfacturer = new List<int>
                {
                    14,
                    15,
                    12,
                    13,
                    18,
                    19,
                    16,
                    17,
                    26
                };

                var activitydefinitionsAfacturer = new ActivityDefinitionCollection(context);
                activitydefinitionsAfacturer.Load(new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.SystemId, defsAfacturer.ToArray(), Criterion.Operators.In));

                foreach (ActivityDefinition activityDefinition in activitydefinitionsAfacturer)
                {
                    activityDefinition.CodeTypeId = ItemAfacturer.Id;
                }
                status = activitydefinitionsAfacturer.Save();

            }
            return status;
        }
        #endregion

        #region Private Properties

        /// <summary>
        /// Gets the Logger to be used by this instance.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        [GeneratedCode("WelveVia Scripts", "1.0.0")]
        private Logger Log
        {
            get
            {
                if (this.m_logger == null)
                {
                    this.m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.LedgerSchema_1_9");
                }
                return this.m_logger;
            }
        }
        #endregion

        #region Private Fields

        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("WelveVia Scripts", "1.0.0")]
        private Logger m_logger;

        #endregion
    }
}
