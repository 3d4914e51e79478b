/*
 * Copies activity definitions from the source context into the target context in ascending id
 * order, with nulls first, as set by the collection factory passed to the base importer. A source
 * definition with a nonzero system id that already exists in the target is only mapped. Any other
 * definition is loaded by a prefixed code and filled from the source, with its description
 * localized and its classification items and GL account remapped through the shared migration
 * mappings. Each match or successful save records the source-to-target id pair in
 * ActivityDefMapping.
 */
#region

using System.Linq;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Utilities.Extensions;

#endregion

namespace OBVATO.ImportExport
{
    internal class ActivityDefImporter : BaseImporter<ActivityDefinition, ActivityDefinition>
    {
        #region Methods

        ///<summary>
        /// Initializes a new instance of the <see cref="ActivityDefImporter" /> class.
        /// </summary>
        /// <param name="context">Context.</param>
        public ActivityDefImporter(MigrationContext context)
            : base(context, "activity defs", 
                   (x) =>
                       {
                           var rv = new ActivityDefinitionCollection(x);
                           rv.SortDescriptor.Add(ActivityDefinition.Entity, StandardAttributes.Id, SortOrder.Ascending,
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
        protected override Status Import(ActivityDefinition from)
        {
            ActivityDefinition to;

            // GetValueOrDefault turns a null SystemId into 0, so only a nonzero system id tries
            // the lookup; a null or zero id goes straight to the code-based path.
            if (from.SystemId.GetValueOrDefault() != 0)
            {
                to = BTActivityDefinition.GetActivityDefinition(from.SystemId.Value, Context.ContextTo);
                if (to != null)
                {
                    // A system definition already in the target is only mapped, never copied or
                    // saved, so its target fields stay as they are.
                    Context.Mappings.ActivityDefMapping.Add(from.Id, to.Id);
                    return Status.Ok;
                }
            }

            // For example, prefix "X-" and source code "LEGAL" give "X-LEGAL", and that prefixed
            // code is both the lookup key and the code saved.
            string code = Context.ActivityCodePrefix + @from.Code;
            to = new ActivityDefinition(Context.ContextTo);
            // Loading by the prefixed code makes any target definition already carrying that code
            // the one that is filled and saved.
            to.Load(new Criterion(ActivityDefinition.Entity, ActivityDefinitionAttributes.Code, code,
                                  Criterion.Operators.IsEqual));

            // Code, description, tax group, fee level and GL account named here are each set again
            // below from the prefix, the localization or the mappings.
            to.CopyFrom(from, false, ActivityDefinitionAttributes.Code, ActivityDefinitionAttributes.Description,
                        ActivityDefinitionAttributes.TaxGroupTypeId, ActivityDefinitionAttributes.FeeLevelId, ActivityDefinitionAttributes.GLAccountId,
                        ActivityDefinitionAttributes.SystemId);
            to.Code = code;
            to.Description = MigrationUtils.GetLocalizableString("activity_definition_description", from.Description, Context);
            // The tax group and fee level are set only when the source has a value; otherwise the
            // target keeps what it already holds.
            if (from.TaxGroupTypeId.HasValue)
                to.TaxGroupTypeId = Context.Mappings.ClassificationItemMapping.Get(from.TaxGroupTypeId.Value);
            if (from.FeeLevelId.HasValue)
                to.FeeLevelId = Context.Mappings.ClassificationItemMapping.Get(from.FeeLevelId.Value);

            //set the gl account
            if (from.GLAccountId.GetValueOrDefault() != 0 && Context.Mappings.GLAccountMapping.ContainsKey(from.GLAccountId.Value))
            {
                to.GLAccountId = Context.Mappings.GLAccountMapping.Get(from.GLAccountId.Value);
            }

            // Link to classification item
            MigrationUtils.TransfertClassificationItemLink(to, from.Classifications, Context);

            // On failure the error is logged with the unprefixed source code and no mapping is
            // added for this source id.
            Status rv = to.Save();
            if (rv != Status.Ok)
            {
                Log.Error("Acivity code {0} cannot be imported!", from.Code);
                return rv;
            }
            Context.Mappings.ActivityDefMapping.Add(from.Id, to.Id);
            return rv;
        }

        #endregion
    }
}
