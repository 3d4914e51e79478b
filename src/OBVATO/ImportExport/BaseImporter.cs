/*
 * Drives a generic paged import of business objects of type S from Context.ContextFrom. Import
 * runs Initialize, DoImport and then Terminate, skipping both of the later steps when Initialize
 * fails. DoImport counts the matching records, then loads them page by page through the source
 * factory, calls the AfterSourceLoad hook, and hands each item to the abstract Import, either
 * sequentially or through PLINQ. A failed item sets Context.HasError, and Context.ContinueOnError
 * decides whether the run stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.ImportExport;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.ImportExport
{
    public abstract class BaseImporter<S, D> : IBOImporter, IImporter
        where S : BusinessObject 
        where D : BusinessObject
    {
        protected MigrationContext Context { get; set; }
        protected ICriteria Criteria { get; set; }
        /// <summary>
        /// Created lazily and named after the concrete importer's runtime type.
        /// </summary>
        protected Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger(GetType().Name);

                return m_logger;
            }
        }
        
        private Func<Context, BusinessObjectCollection<S>> m_sourceFactory;
        private bool m_ImportInParallel;
        private Logger m_logger;
        
        public BaseImporter(MigrationContext context, 
                            string description, 
                            Func<Context, BusinessObjectCollection<S>> sourceFactory, 
                            ICriteria critieria = null, 
                            bool importInParallel = false)
        {
            this.Context = context;
            m_sourceFactory = sourceFactory;
            this.Description = description;
            this.Criteria = critieria;
            m_ImportInParallel = importInParallel;
        }

        public bool Import()
        {
            if (Initialize() != Status.Success)
                return false;

            var status = DoImport();

            Terminate();

            return status == Status.Success;
        }

        public virtual bool Validate()
        {
            return true;
        }

        public void AddCriteria(ICriteria criteria, OBVATO.Core.Filter.Criteria.LogicalOperartors logicalOperator = OBVATO.Core.Filter.Criteria.LogicalOperartors.None)
        {
            if (Criteria == null)
            {
                Criteria = criteria;
                return;
            }

            // A single Criterion is wrapped in a new Criteria group, with the old criterion first
            // (operator None) and the new one joined by logicalOperator. An existing group simply
            // has the new criteria appended.
            if (Criteria is Criterion)
            {
                var oldCriteria = Criteria;
                Criteria = new OBVATO.Core.Filter.Criteria();
                (Criteria as OBVATO.Core.Filter.Criteria).Add(oldCriteria, OBVATO.Core.Filter.Criteria.LogicalOperartors.None);
                (Criteria as OBVATO.Core.Filter.Criteria).Add(criteria, logicalOperator);
            }
            else
            {
                Criteria.CastTo<OBVATO.Core.Filter.Criteria>().Add(criteria, logicalOperator);
            }
        }

        public string Description { get; private set; }

        protected abstract Status Import(S itemFrom);

        protected virtual void AfterSourceLoad(BusinessObjectCollection<S> collection) { }

        protected IEnumerable<S> LoadSourceItems(uint offset)
        {
            // A fresh collection is built for every page from the source context, with Criteria,
            // the offset and MaxItemsPerIterations as the page size.
            var collection = m_sourceFactory(Context.ContextFrom);
            var status = collection.Load(Criteria, offset, Context.MaxItemsPerIterations);
            if (status != Status.Success)
            {
                m_logger.Error("Incapable de charger les items de type {0} (offset {1})", typeof(S).Name, offset);
                // A null return means the page failed to load; DoImport treats it as an error.
                return null;
            }

            AfterSourceLoad(collection);

            collection.Tracker.Stop();

            // Returns a materialized list of the page's items.
            return collection.ToList().AsEnumerable<S>();
        }

        protected virtual Status DoImport()
        {
            Status status = Status.Success;

            var sourceCollection = m_sourceFactory(Context.ContextFrom);
            var recordCount = sourceCollection.QueryCount(Criteria);
            
            // Integer division plus one gives the page count. For example, 250 records at 100 per
            // page gives 3 pages at offsets 0, 100 and 200. Exactly 200 records also gives 3, the
            // last page being empty, and 0 records gives 1.
            var maxIterations = (int)(recordCount / Context.MaxItemsPerIterations) + 1;

            var progress = Log.GetProgress(recordCount);
            
            IEnumerable<S> sourceItems = null;

            for (uint i = 0; i < maxIterations; i++)
            {
                //Lets load the items needed to be imported
                sourceItems = LoadSourceItems(i * Context.MaxItemsPerIterations);
                if (sourceItems == null)
                {
                    Context.HasError = true;

                    if (!Context.ContinueOnError)
                        return Status.Error;

                    continue;
                }

                if (m_ImportInParallel)
                {
                    var cts = new CancellationTokenSource();
                    try
                    {
                        // Items of one page run concurrently, so Import overrides must tolerate
                        // parallel calls on shared state such as Context. Cancelling the token
                        // makes ForAll throw, which is caught below and returned as Error.
                        sourceItems.AsParallel().WithCancellation(cts.Token).ForAll(
                            item =>
                            {                                
                            if (ImportItem(item, progress) != Status.Success)
                                {
                                    Context.HasError = true;

                                    if (!Context.ContinueOnError)
                                    {
                                        cts.Cancel();
                                    }
                                }
                            });
                    }
                    catch (Exception)
                    {
                        return Status.Error;
                    }
                }
                else
                {
                    //Lets go through all
                    foreach (var item in sourceItems)
                    {
                        // status keeps the last item's result. With ContinueOnError, an earlier
                        // failure followed by a success returns Success, while Context.HasError
                        // remains set.
                        status = ImportItem(item, progress);
                        if (status != Status.Success)
                        {
                            Context.HasError = true;

                            if (!Context.ContinueOnError)
                                return status;
                        }
                    }
                }
            }

            return status;
        }

        /// <summary>
        /// The progress counter advances only on success. Exceptions from Import are logged and
        /// turned into Status.Error, so one bad item does not escape the loop.
        /// </summary>
        private Status ImportItem(S item, ProgressLogger progress)
        {
            Status status = Status.Success;
            try
            {
                status = Import(item);
                if (status != Status.Success)
                {
                    return status;
                }

                progress.PerformStep();
            }
            catch (Exception e)
            {
                Log.Error(e);
                status = Status.Error;
            }

            return status;
        }

        protected virtual Status Initialize() { return Status.Success; }

        protected virtual void Terminate() { }
    }
}
