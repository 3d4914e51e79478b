/*
 * Builds version 1.13: it adds email_subject to content_email and extends that table's mapping.
 * The constructor registers nothing, because the 1.0 constructor passes the virtual
 * BuildContentEmailMapping, and that delegate binds to this override. The create query holds only
 * the ALTER statement.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DocGenerator.DataAccess
{
    /// <summary>
    /// Step 1.13 of the document generator: the subject of the e-mail contents.
    /// </summary>
    public class DADocGeneratorSchema_1_13 : DADocGeneratorSchema_1_7
    {
        /// <summary>
        /// ADD COLUMN appends at the end of the table, so email_subject follows email_text. IF NOT
        /// EXISTS lets the script run again.
        /// </summary>
        private const string c_script = @"ALTER TABLE doc_generator.content_email ADD COLUMN IF NOT EXISTS email_subject text;";

        public DADocGeneratorSchema_1_13(DbStorage storage) : this(new Version(1, 13), storage)
        {
        }

        public DADocGeneratorSchema_1_13(Version version, DbStorage storage) : base(version, storage)
        {

        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + c_script;
        }

        protected override void BuildContentEmailMapping(StorageAttributesMapper mapper)
        {
            // Calling base first puts email_subject after email_text, the same order the ALTER
            // produces in the table.
            base.BuildContentEmailMapping(mapper);
            mapper.AddMapping(ContentEmailAttributes.EmailSubject, "email_subject");
        }
    }
}
