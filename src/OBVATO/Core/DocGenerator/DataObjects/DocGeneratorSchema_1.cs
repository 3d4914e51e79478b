/*
 * Declares a chain of "DocGenerator" schema steps. Each step names the step it follows through
 * AddParent and returns the data-access object for its own version. Step 2_1_1 creates one report
 * template family for each distinct FamilyName found on the existing templates, names it in
 * French, English and "sys", and links every template to its family id. Step 2_1_7 adds an
 * advanced analysis report template with system id 801 in family 13 and makes it visible. The
 * migrations of steps 2_1_2, 2_1_3 and 2_1_6 change no data and report success.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;


namespace OBVATO.Core.DocGenerator.DataObjects
{
    public sealed class DocGeneratorSchema2_1_0 : OBVATO.Core.DataObjects.Schema
    {
        public DocGeneratorSchema2_1_0() : base("DocGenerator")
        {
            // This is the first step of this chain, placed after DocGeneratorSchema_1_13.
            AddParent("DocGeneratorSchema_1_13");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DataAccess.DADocGeneratorSchema2_1_0(storage);
        }

        private Logger Log
        {
            // The logger is created on first use and then kept; each step class has its own logger
            // name.
            get => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataObjects.DocGeneratorSchema2_1_0"));
        }

        private Logger m_logger = null;
    }

    public sealed class DocGeneratorSchema2_1_1 : OBVATO.Core.DataObjects.Schema
    {
        public DocGeneratorSchema2_1_1() : base("DocGenerator")
        {
            // The parent links give the order 2_1_0, 2_1_1, 2_1_2, 2_1_3, and later 2_1_5, 2_1_6,
            // 2_1_7.
            AddParent("DocGeneratorSchema2_1_0");
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            // The migration runs as user "jcupdate" in admin mode against the storage being
            // migrated.
            var context = new Context() { Storage = storage };
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Admin;
            
            var templatesCollection = new ReportTemplateCollection(context);
            // Load with no criterion reads every report template; when there are none, no family
            // is created.
            templatesCollection.Load();
            if(templatesCollection.Count > 0)
            {
                // Holds the family ids already created in this run, so each FamilyName value
                // yields one family even when many templates share it.
                var familyIdList = new System.Collections.Generic.List<int>();
                foreach(var template in templatesCollection)
                {
                    // The enum value itself becomes the family system id: a template whose
                    // FamilyName has the value 3 gets family SystemId 3.
                    int families = (int)template.FamilyName;
                    if(!familyIdList.Contains(families))
                    {
                        familyIdList.Add(families);
                        var family = new ReportTemplateFamily(context);
                        family.SystemId = families;
                        var dic = new System.Collections.Generic.Dictionary<string, string>();
                        // The description follows the overridden UI culture: French gives the "fr"
                        // and "sys" texts, and English gives the "en" text.
                        using (new OverrideCurrentUICulture(new System.Globalization.CultureInfo("fr")))
                        {
                            dic.Add("fr", template.FamilyName.GetEnumDescription());
                            dic.Add("sys", template.FamilyName.GetEnumDescription());
                        }
                        using (new OverrideCurrentUICulture(new System.Globalization.CultureInfo("en")))
                        {
                            dic.Add("en", template.FamilyName.GetEnumDescription());
                        }
                        family.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("report_template_family_name", dic, context);
                        // The family is saved before any template is given its system id.
                        family.Save();
                    }
                    // This is set on every template, including those whose family was created on
                    // an earlier iteration.
                    template.FamilySystemId = families;
                    template.Save();
                }
            }
            
            return Status.C_RETVAL_OK;
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DataAccess.DADocGeneratorSchema2_1_1(storage);
        }

        private Logger Log
        {
            get => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataObjects.DocGeneratorSchema2_1_1"));
        }

        private Logger m_logger = null;
    }

    public sealed class DocGeneratorSchema2_1_2 : OBVATO.Core.DataObjects.Schema
    {
        public DocGeneratorSchema2_1_2() : base("DocGenerator")
        {
            AddParent("DocGeneratorSchema2_1_1");
        }

        /// <summary>
        /// This migration does nothing and reports success.
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            return Status.C_RETVAL_OK;
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DataAccess.DADocGeneratorSchema2_1_2(storage);
        }

        private Logger Log
        {
            get => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataObjects.DocGeneratorSchema2_1_2"));
        }

        private Logger m_logger = null;
    }

    public sealed class DocGeneratorSchema2_1_3 : OBVATO.Core.DataObjects.Schema
    {
        public DocGeneratorSchema2_1_3() : base("DocGenerator")
        {
            AddParent("DocGeneratorSchema2_1_2");
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            return Status.C_RETVAL_OK;
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DataAccess.DADocGeneratorSchema2_1_3(storage);
        }

        private Logger Log
        {
            get => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataObjects.DocGeneratorSchema2_1_3"));
        }

        private Logger m_logger = null;
    }

    public sealed class DocGeneratorSchema2_1_7 : OBVATO.Core.DataObjects.Schema
    {
        public DocGeneratorSchema2_1_7() : base("DocGenerator")
        {
            // Follows step 2_1_6, which is declared after it in this file; the order comes from
            // AddParent, not from source order.
            AddParent("DocGeneratorSchema2_1_6");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DataAccess.DADocGeneratorSchema2_1_7(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {

            var context = new Context() { Storage = storage };
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Admin;

            // The template has system id 801, family 13, Excel export on, view 0, an empty library
            // name and filename, and type AdvancedAnalysis; its name is a localisable string in
            // French, English and "sys".
            var advancedTemplate = new ReportTemplate(context) { Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("report_template_name", new System.Collections.Generic.Dictionary<string, string>{ { "fr", "Analyse avancée" }, { "en", "Advanced analysis" }, { "sys", "Analyse avancée" } }, context),
                                                                                SystemId = 801, FamilySystemId = 13, ExportExcel = true, ViewSystemId = 0, LibraryName = string.Empty, Filename = string.Empty, Type = ReportTemplateType.AdvancedAnalysis} ;
            var result = advancedTemplate.Save();
            // The access record is built after the template is saved, from its ClassId and Id, and
            // is marked visible.
            var access = new ReportTemplateAccess(context) { ObjectClassId = advancedTemplate.ClassId, ObjectId = advancedTemplate.Id, IsVisible = true };
            access.Save();
            return Status.C_RETVAL_OK;
        }

        private Logger Log
        {
            get => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataObjects.DocGeneratorSchema2_1_7"));
        }

        private Logger m_logger = null;
    }

    public sealed class DocGeneratorSchema2_1_6 : OBVATO.Core.DataObjects.Schema
    {
        public DocGeneratorSchema2_1_6() : base("DocGenerator")
        {
            AddParent("DocGeneratorSchema2_1_5");
        }

        /// <summary>
        /// Builds an admin context but changes no data and reports success.
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {

            var context = new Context() { Storage = storage };
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Admin;
            
            return Status.C_RETVAL_OK;
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DataAccess.DADocGeneratorSchema2_1_6(storage);
        }

        private Logger Log
        {
            get => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataObjects.DocGeneratorSchema2_1_6"));
        }

        private Logger m_logger = null;
    }
}
