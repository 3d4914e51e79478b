/*
 * Loads and holds Currency items, on their own or under a parent. The CurrencyCreator singleton
 * builds each item, and DACurrency reads the rows through Context.Storage. InitializeInstance
 * leaves new items unchanged.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Currencies.
    /// </summary>
    public class CurrencyCollection : BusinessObjectCollection<Currency>
    {
        public CurrencyCollection(Context context = null) : base(context)
        {
        }

        public CurrencyCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Currency> InstanceCreator
        {
            get { return Singleton<CurrencyCreator>.Instance; }
        }

        protected override void InitializeInstance(Currency instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DACurrency(Context.Storage);
        }
    }
}
