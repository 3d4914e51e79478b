/*
 * Holds Periodicity items made through the shared PeriodicityCreator and read through
 * DAPeriodicity on the context's storage. Its only constructor takes a context, so this collection
 * is never tied to a parent object.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Periodicities (the repetitions of activities and transactions), read from the periodicity table.
    /// </summary>
    public class PeriodicityCollection : BusinessObjectCollection<Periodicity>
    {
        public PeriodicityCollection(Context context = null) : base(context)
        {
        }

        protected override IBusinessObjectCreator<Periodicity> InstanceCreator
        {
            get { return Singleton<PeriodicityCreator>.Instance; }
        }

        /// <summary>
        /// Items read by the collection get no further setup.
        /// </summary>
        protected override void InitializeInstance(Periodicity instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            // Each call returns a new data access object on the context's storage.
            return new DAPeriodicity(Context.Storage);
        }
    }
}
