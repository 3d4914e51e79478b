using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The rates of a tax, each for its period.
    /// </summary>
    public class TaxRateCollection : BusinessObjectCollection<TaxRate>
    {
        public TaxRateCollection(Context context = null) : base(context)
        {
            // The rate classes share the data access of the rate table.
            OverrideItemDataAccessInstance = true;
        }

        public TaxRateCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
            OverrideItemDataAccessInstance = true;
        }

        protected override IBusinessObjectCreator<TaxRate> InstanceCreator
        {
            get { return Singleton<TaxRateCreator>.Instance; }
        }

        /// <summary>
        /// A rate read under its tax refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(TaxRate instance)
        {
            if (Parent is Tax)
                instance.Tax = (Tax)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DATaxRate(Context.Storage);
        }

        /// <summary>
        /// The rate in force at the date: of the rates whose period includes it, the one that
        /// started last; null when none does.
        /// </summary>
        public TaxRate Get(DateTime date)
        {
            return this.Where(x => !x.IsDeleted && x.IsAlive(date)).OrderByDescending(x => x.Start ?? DateTime.MinValue).FirstOrDefault();
        }
    }
}
