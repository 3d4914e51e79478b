#region

using System.Linq;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities.Extensions;

#endregion

namespace OBVATO.ImportExport
{
    /// <summary>
    /// Copies periodicities one to one, with no filter and no duplicate check.
    /// </summary>
    internal class PeriodicityImporter : BaseImporter<Periodicity, Periodicity>
    {
        #region Methods

        ///<summary>
        /// Initializes a new instance of the <see cref="PeriodicityImporter" /> class.
        /// </summary>
        /// <param name="context">Context.</param>
        public PeriodicityImporter(MigrationContext context)
            : base(context, "periodicities", 
                   (x) =>
                       {
                           var rv = new PeriodicityCollection(x);
                           rv.SortDescriptor.Add(Periodicity.Entity, StandardAttributes.Id, SortOrder.Ascending,
                               SortNullOptions.NullsFirst);
                           return rv;
                       }, null, true)
        {
        }

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is validate; otherwise, <c>false</c>.
        /// </returns>
        public override bool Validate()
        {
            return true;
        }

        /// <summary>
        /// Imports the specified from.
        /// </summary>
        /// <param name="from">From.</param>
        /// <returns>
        /// Status.
        /// </returns>
        protected override Status Import(Periodicity from)
        {
            Periodicity to = new Periodicity(Context.ContextTo);
            to.CopyFrom(from, false, PeriodicityAttributes.Data);
            // The definition is cloned rather than copied by reference, so the target record owns
            // its own metadata object.
            to.Definition = MigrationUtils.CloneBaseMetaData(from.Definition).CastTo<PeriodicityDefinition>();
            Status rv = to.Save();
            if (rv != Status.Ok)
            {
                Log.Error("Periodicity id {0} cannot be imported!", from.Id);
                return rv;
            }
            // The mapping is added only after a successful save.
            Context.Mappings.PeriodicityMapping.Add(from.Id, to.Id);
            return rv;
        }

        #endregion
    }
}
