/*
 * Copies the source context's localizable string lists into the destination and records, for each
 * source value, its destination id in the shared migration mappings, so later steps can translate
 * list references. Import walks every non-null source list inside one destination-storage
 * transaction and passes each to the private overload, which skips some list types, matches or
 * creates values, and saves a destination list only when editable system values changed. A failed
 * list sets HasError on the context and ends the run unless ContinueOnError is set.
 */
using System;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.ImportExport
{
    internal class ListImporter : IImporter
    {
        private MigrationContext m_Context;
        private Logger m_logger;

        /// <summary>
        /// System-only lists named here are the only ones whose matched destination values may be
        /// overwritten from the source; other system lists are matched and mapped but left
        /// unchanged.
        /// </summary>
        private string[] m_EditableSystemLists = new string[] {
            "corpo_share_types",
            "contact_role",
            "moral_address_type",
            "physical_address_type",
            "moral_email_type",
            "physical_email_type",
            "moral_phone_type",
            "physical_phone_type"
        };

        /// <summary>
        /// List types named here are skipped: the private Import returns true without creating or
        /// mapping any value, so ListMapping lookups for them return 0.
        /// </summary>
        private string[] m_SkipLists = new string[] {
            "field_of_law",
            "client_role",
            "string_list_name",
            "classification_def_name",
            "classification_item_value",
            "property_definition_description",
            "property_definition_category",
            "country_name",
            "state_name",
            "currency_name",
            "id_number_type",

            "participant_role",
            "participant_sub_role",
            "activity_sector",
            "physical_actor_occupation",
        };

        public ListImporter(MigrationContext context)
        {
            m_Context = context;
        }

        public bool Import()
        {
            // Import reports true only when Transaction returns Status.Ok; with ContinueOnError
            // set, every list is still tried and HasError alone records a failure.
            var status = m_Context.ContextTo.Storage.Transaction(() =>
            {
                var lists = LocalizableStringManager.Instance.GetAllStringList(m_Context.ContextFrom);
                foreach (var stringListFrom in lists.Where(x => x != null))
                {
                    if (!Import(stringListFrom))
                    {
                        m_Context.HasError = true;
                        if (!m_Context.ContinueOnError)
                            return Status.Error;
                    }
                }

                return Status.Ok;
            });

            return status == Status.Ok;
        }

        public bool Validate()
        {
            return true;
        }

        public string Description => "lists";

        private bool Import(LocalizableStringList stringListFrom)
        {
            // do not map some list
            if (m_SkipLists.Any(x => x.Equals(stringListFrom.Descriptor.TypeName)))
                return true;

            // get editable system lists
            bool editable = false;
            if (stringListFrom.Descriptor.IsSystemOnly)
                editable = m_EditableSystemLists.Any(x => x.Equals(stringListFrom.Descriptor.TypeName));

            // load the destination list
            var stringListTo = LocalizableStringManager.Instance.GetStringList(stringListFrom.Descriptor.TypeName, m_Context.ContextTo);

            bool dirty = false;
            // Each mapped value is stored under type name and source id, e.g. contact_role with
            // source id 12 gives key contact_role_12; mapping the same list twice makes
            // ListMapping.Add throw ArgumentException.
            foreach (var lsFrom in stringListFrom)
            {
                LocalizableString lsTo = null;
                // System values are never created here: they match by SystemId when it is not -1,
                // otherwise by equal values, and an unmatched one is left unmapped without error.
                if (stringListFrom.Descriptor.IsSystemOnly)
                {
                    // if source has system id, we want to match it in the target list 
                    lsTo = lsFrom.SystemId != -1 ? stringListTo.FirstOrDefault(x => x.SystemId == lsFrom.SystemId) : stringListTo.FirstOrDefault(x => x.EqualValues(lsFrom, true));

                    // check if we want to update the target list values from the source(editable)
                    if (editable && lsTo != null && lsTo.SetValuesFrom(lsFrom, false))
                        dirty = true;
                }
                else
                {
                    // check if the value list already exists
                    lsTo = stringListTo.FirstOrDefault(x => x.EqualValues(lsFrom, true));

                    // create the value list in destination
                    if (lsTo == null)
                        lsTo = LocalizableStringManager.Instance.CreateLocalisableString(stringListFrom.Descriptor.TypeName,
                            lsFrom.Values, m_Context.ContextTo);
                }

                // add to mapping table
                if (lsTo != null)
                    m_Context.Mappings.ListMapping.Add(stringListFrom.Descriptor.TypeName, lsFrom.Id, lsTo.Id);
                else if (!stringListFrom.Descriptor.IsSystemOnly)
                {
                    // Reached only for non-system lists when neither a match nor a created value
                    // exists; returning false makes the caller set HasError.
                    Log.Error("Unable to create a localizable. Type {0} value {1}", stringListFrom.Descriptor.TypeName, lsFrom.Value);
                    return false;
                }
            }

            bool rc = true;
            // Only edits to editable system values set dirty, so the save happens only then, and a
            // failed save counts this list as failed.
            if (dirty)
                rc = stringListTo.Save() == Status.Ok;

            return rc;
        }

        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("ListImporter"));
    }
}
