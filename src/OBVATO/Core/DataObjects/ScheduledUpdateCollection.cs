/*
 * A typed collection of ScheduledUpdate objects that supplies the pieces the generic base
 * collection needs. New items come from the ScheduledUpdateCreator singleton, and row access goes
 * through a DAScheduledUpdate on the context's storage.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.MultiEntities.MetaData;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    public class ScheduledUpdateCollection : BusinessObjectCollection<ScheduledUpdate>
    {

        #region Constructor

        public ScheduledUpdateCollection(Context context) : base(context)
        {
        }

        #endregion Constructor

        #region Internal Overrides

        // The rows are read by criteria (Load(ICriteria), QueryCount(ICriteria)) through DAScheduledUpdate.
        protected override void InitializeInstance(ScheduledUpdate instance)
        {
            // The items stand alone: nothing is taken from a parent.
        }

        /// <summary>
        /// The same shared creator instance is returned on every access.
        /// </summary>
        protected override IBusinessObjectCreator<ScheduledUpdate> InstanceCreator
        {
            get { return ScheduledUpdateCreator.Instance; }
        }

        /// <summary>
        /// A new data access object is created on each call, bound to the context's current
        /// storage.
        /// </summary>
        internal override DataAccessBase CreateDAInstance()
        {
            return new DAScheduledUpdate(Context.Storage);
        }

        #endregion Internal Overrides

    }
}
