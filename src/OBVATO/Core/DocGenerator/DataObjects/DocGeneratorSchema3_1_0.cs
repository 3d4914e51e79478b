/*
 * Registers the "DocGenerator3" schema step, which depends on DocGeneratorSchema_1_13, and
 * supplies its data-access object. Its migration loads the report templates with system ids 501 to
 * 504. For each one whose FORME_JURIDIQUE custom parameter lacks ";LLC", it appends ";LLC" when
 * the value contains "SENC" (template 504) or "CORPORATION" (the others). Each changed template is
 * saved at once. The first failed save is logged and its status returned, and the templates after
 * it are left unprocessed.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;
using System;
using System.Linq;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    public sealed class DocGeneratorSchema3_1_0 : OBVATO.Core.DataObjects.Schema
    {
        public const string c_name = "DocGenerator3";

        public DocGeneratorSchema3_1_0() : base(c_name)
        {
            AddDependency("DocGeneratorSchema_1_13");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DataAccess.DADocGeneratorSchema3_1_0(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            // The migration runs as user "jcupdate" in admin mode on the storage being migrated.
            var context = new Context() { Storage = storage };
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Admin;
            var result = Status.C_RETVAL_OK;

            var templatesCollection = new ReportTemplateCollection(context);
            templatesCollection.Load(new Criterion(DocGeneratorEntity.ReportTemplate, ReportTemplateAttributes.SystemId, new int[] { 501, 502, 503, 504 }, Criterion.Operators.In));
            
            foreach(var template in templatesCollection)
            {
                if (template.CustomParams != null && template.CustomParams.Params != null)
                {
                    var strJF = template.CustomParams.Params.FirstOrDefault(x => x.Item1 == "FORME_JURIDIQUE");
                    // Example: template 502 holding "CORPORATION;SENC" becomes
                    // "CORPORATION;SENC;LLC"; a second run changes nothing because ";LLC" is
                    // already present.
                    if(strJF != null && !strJF.Item2.Contains(";LLC") && strJF.Item2.Contains(template.SystemId == 504 ? "SENC" : "CORPORATION"))
                    {
                        var newParam = new Tuple<string, string>("FORME_JURIDIQUE", strJF.Item2 + ";LLC");
                        // A Tuple's values cannot be changed, so the old pair is removed and a new
                        // pair with the same key is appended.
                        template.CustomParams.Params.Remove(strJF);
                        template.CustomParams.Params.Add(newParam);
                        template.CustomParams.NotifyPropertyChanged(nameof(template.CustomParams));
                        result = template.Save();
                        if (result != Status.C_RETVAL_OK)
                        {
                            Log.Error($"Failed to modify report id: { template.Id}");
                            return result;
                        }
                    }
                }
            }
            return result;
        }

        private Logger Log
        {
            get => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataObjects.DocGeneratorSchema3_1_0"));
        }

        private Logger m_logger = null;
    }
}
