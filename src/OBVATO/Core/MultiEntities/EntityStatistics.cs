/*
 * Gathers workspace counts from the database and capacity limits from the module settings into one
 * read-only snapshot, and renders that snapshot as a bilingual text report. Get is the only way to
 * fill it. It runs three count queries through the private helpers and reads three settings. The
 * used and maximum figures are not stored; they are recomputed from the stored fields on every
 * read. Any count query that returns -1 makes Get throw GenericDatabaseException, so a partly
 * filled snapshot is never returned.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;
using System;
using System.Text;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// Capacity figures for the workspaces; counts of -1 from the database are raised as exceptions
    /// instead of being reported.
    /// </summary>
    public class EntityStatistics
    {
        /// <summary>
        /// Settings default to 0 when missing, which makes MaxEntities 0.
        /// </summary>
        public static EntityStatistics Get(EntitiesModule module) 
        {
            // The queries run in initializer order: total entities, then available entities, then
            // hosts. The first failure stops the later queries and the settings reads.
            return new EntityStatistics()
            {
                NumberOfEntities = GetNumberOfEntities(module.Context),
                NumberOfAvailableEntities = GetNumberOfAvailableEntities(module.Context),
                NumberOfHosts = GetNumberOfHosts(module.Context),
                MaxEntitiesPerHost = module.Settings.GetSettingValue("MaxEntitiesPerHost", 0, 0).CastTo<int>(),
                MinAvailableEntities = module.Settings.GetSettingValue("MinAvailableEntities", 0, 0).CastTo<int>(),
                AlertThreshold = module.Settings.GetSettingValue("AlertThreshold", 0, 0).CastTo<double>(),
            };
        }

        /// <summary>
        /// Each line pairs an English label with a French one, padded so the colons line up. The
        /// derived used and maximum counts are evaluated at this point, and AlertThreshold is not
        /// part of the text.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Number of entties / Nombre d'entités                                                  : ");
            sb.Append(NumberOfEntities);
            sb.AppendLine();
            sb.Append("Number of used entities / Nombre d'entités utilisées                                  : ");
            sb.Append(NumberOfUsedEntities);
            sb.AppendLine();
            sb.Append("Number of available entities / Nombre d'entités disponibles                           : ");
            sb.Append(NumberOfAvailableEntities);
            sb.AppendLine();
            sb.Append("Number of database servers / Nombre de serveurs de base de données                    : ");
            sb.Append(NumberOfHosts);
            sb.AppendLine();
            sb.Append("Maximum number of entities / Nombre maximum d'entités                                 : ");
            sb.Append(MaxEntities);
            sb.AppendLine();
            sb.Append("Maximum number of entities per DB server / Nombre maximum d'entités par serveur de BD : ");
            sb.Append(MaxEntitiesPerHost);
            sb.AppendLine();
            sb.Append("Minimum number of available entities / Nombre minimum d'entités disponibles           : ");
            sb.Append(MinAvailableEntities);
            sb.AppendLine();
            return sb.ToString();
        }

        public int NumberOfEntities { get; private set; }
        public int NumberOfAvailableEntities { get; private set; }
        /// <summary>
        /// Derived: 10 entities with 4 available gives 6 used.
        /// </summary>
        public int NumberOfUsedEntities 
        {
            get { return NumberOfEntities - NumberOfAvailableEntities; }
        }
        public int NumberOfHosts { get; private set; }
        /// <summary>
        /// Derived: 3 hosts at 20 per host gives 60; only hosts that accept new entities are
        /// counted.
        /// </summary>
        public int MaxEntities 
        {
            get { return NumberOfHosts * MaxEntitiesPerHost; }
        }
        public int MaxEntitiesPerHost { get; private set; }
        public int MinAvailableEntities { get; private set; }
        /// <summary>Percentage of the maximum number of entities from which an alert is sent.</summary>
        public double AlertThreshold { get; private set; }

        private static int GetNumberOfEntities(Context context)
        {
            // Passing null criteria through to QueryCount applies no filter, so every entity is
            // counted whatever its state.
            return GetNumberOfEntities(null, context);
        }

        private static int GetNumberOfAvailableEntities(Context context)
        {
            // Available means any state other than Assigned.
            return GetNumberOfEntities(new Criterion(MultiEntitiesEnum.Entity, EntityAttributes.State, EntityState.Assigned, Criterion.Operators.NotEqual, null), context);
        }

        private static int GetNumberOfHosts(Context context)
        {
            var hc = new HostCollection(context);
            // The count is filtered to hosts whose CanAddEntity is true. That count feeds
            // MaxEntities, so a host closed to new entities adds no capacity.
            var count = hc.QueryCount(new Criterion(MultiEntitiesEnum.Host, HostAttributes.CanAddEntity, true, Criterion.Operators.Equal, null));
            // QueryCount signals failure with -1, which is turned into an exception rather than a
            // negative host count.
            if (count == -1)
            {
                throw new GenericDatabaseException("A problem occured when trying to get the number of hosts. It could be a broken connection to the DB.");
            }
            // Convert.ToInt32 throws if the numeric count does not fit in an int.
            return Convert.ToInt32(count);
        }

        /// <summary>
        /// A null criteria counts all entities.
        /// </summary>
        private static int GetNumberOfEntities(ICriteria criteria, Context context)
        {
            // Each call builds its own EntityCollection, so the total and available counts come
            // from two separate queries on the same context.
            var ec = new EntityCollection(context);
            var count = ec.QueryCount(criteria);
            // Without this check, a failed query would give -1 totals and distort the derived used
            // count.
            if (count == -1)
            {
                throw new GenericDatabaseException("A problem occured when trying to get the number of entities. It could be a broken connection to the DB.");
            }
            return Convert.ToInt32(count);
        }
    }
}
