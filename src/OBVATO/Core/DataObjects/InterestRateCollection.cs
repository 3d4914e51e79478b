/*
 * Collects InterestRate objects for BusinessObjectCollection: InterestRateCreator builds each
 * item, a DAInterestRate on the context storage does the reading, and InitializeInstance leaves
 * each item exactly as built.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Interest rates, each for its period.
    /// </summary>
    public class InterestRateCollection : BusinessObjectCollection<InterestRate>
    {
        public InterestRateCollection(Context context = null) : base(context)
        {
        }

        public InterestRateCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<InterestRate> InstanceCreator
        {
            get { return Singleton<InterestRateCreator>.Instance; }
        }

        /// <summary>
        /// Left empty: unlike the intervenor and invoice draft collections, this one sets no
        /// back-reference on an item, even when the collection was built under a parent.
        /// </summary>
        protected override void InitializeInstance(InterestRate instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAInterestRate(Context.Storage);
        }
    }
}
