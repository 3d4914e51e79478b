/*
 * Schema step for the "matter" area, after MatterSchema_1_27, that turns certain child matters
 * into external mandates on their parent matter. It asks BTMatter for the matter type item ids
 * selected by 14; if there are any, it loads the child matters typed with one of them. Each child
 * yields a new ExternalMandate on the parent, carrying the supplier intervenor's actor, the start
 * and end dates, and a description split on '/' into text and reference number. A mandate is saved
 * only when it validates, and the method returns Success whenever it completes.
 */
using System;
using System.Linq;

using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Mise à jour de la table Matter.
    /// </summary>
    public sealed class MatterSchema_1_28 : Schema
    {
        #region Private members

        /// <summary>
        /// Backing field for Log, set on first access.
        /// </summary>
        private Logger m_logger;

        #endregion Private members

        #region Constructor

        /// <summary>
        /// Constructeur.
        /// </summary>
        public MatterSchema_1_28()
            : base("matter")
        {
            this.AddParent("MatterSchema_1_27");
        }

        #endregion Constructor

        #region protected methods

        /// <summary>
        /// Returns the data-access object for this version, bound to the given storage.
        /// </summary>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAMatterSchema_1_28(storage);
        }

        /// <summary>
        /// Runs under a migration context with user code "jcupdate"; with no matching type ids, it
        /// only sets and clears the progress text.
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            Status ret = Status.Success;

            Context context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            if (progress != null)
                progress.Reset("Creation sequence dossiers JurisZone");

            // An empty id list skips the whole conversion.
            var matterTypeClassificationItemIds = BTMatter.GetMatterTypeClassificationItemIds(14, context);
            if (matterTypeClassificationItemIds.Any())
            {
                var matters = new MatterCollection(context);
                Criteria criteria = new Criteria();
                // These first two criteria keep only matters that have a real parent: ParentId
                // must be set and differ from 0.
                criteria.Add(new Criterion(MatterEntity.Matter, MatterAttributes.ParentId, null, Criterion.Operators.IsNotNull), Criteria.LogicalOperartors.And);
                criteria.Add(new Criterion(MatterEntity.Matter, MatterAttributes.ParentId, 0, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
                // The In criterion limits the set to matters whose type classification is one of
                // the ids found above.
                criteria.Add(new Criterion(MatterEntity.Matter, MatterAttributes.MatterTypeClassificationId, matterTypeClassificationItemIds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
                matters.Load(criteria);
                foreach (Matter matter in matters)
                {
                    ExternalMandate externalMandate = new ExternalMandate(context);
                    // The mandate is attached to the parent matter, not to the child being read.
                    externalMandate.Matter = matter.Parent;
                    // Without a supplier intervenor, the mandate's Supplier is left unset.
                    Intervenor supplier = BTIntervenor.GetSupplier(matter);
                    if (supplier != null)
                    {
                        externalMandate.Supplier = supplier.Actor;
                    }
                    externalMandate.Start = matter.Start;
                    externalMandate.End = matter.End;
                    // Only a description with exactly three '/'-separated parts is treated as
                    // structured; for example, "A/B/123" gives reference "123" and description
                    // "B", a line break, then "A".
                    string[] splittedDescription = matter.Description.Split('/');
                    if (splittedDescription != null && splittedDescription.Length == 3)
                    {
                        // An empty third part leaves ReferenceNumber unset.
                        if (!string.IsNullOrEmpty(splittedDescription[2]))
                            externalMandate.ReferenceNumber = splittedDescription[2].Trim();

                        if (string.IsNullOrEmpty(splittedDescription[0]))
                            splittedDescription[0] = String.Empty;

                        if (string.IsNullOrEmpty(splittedDescription[1]))
                            splittedDescription[1] = String.Empty;

                        // The second part comes first, then a line break, then the first; Trim
                        // removes only the outer whitespace of the joined text.
                        externalMandate.Description = string.Format("{0}" + Environment.NewLine + "{1}", splittedDescription[1], splittedDescription[0]).Trim();
                    }
                    else
                    {
                        // Any other part count, such as two or four, copies the description
                        // unchanged.
                        externalMandate.Description = matter.Description;
                    }

                    // Mandates that fail IsValid are skipped, and the status returned by Save does
                    // not affect ret.
                    if (externalMandate.IsValid())
                        externalMandate.Save();
                }
            }

            // Clear message
            if (progress != null)
                progress.Reset(string.Empty);

            return ret;
        }

        #endregion protected methods

        #region Properties

        /// <summary>
        /// Logger interne.
        /// </summary>
        private Logger Log
        {
            // Creates the logger on the first read and returns it afterwards.
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.MatterSchema_1_28");
                }
                return m_logger;
            }
        }

        #endregion Properties
    }
}
