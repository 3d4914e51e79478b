/*
 * Report library kind of Library_2_0 holding report template descriptions, with a factory
 * registration that supplies its constructor to the serialization base.
 */
using OBVATO.Core.Serialization;
using System.Collections.Generic;

namespace OBVATO.Core.DocGenerator
{
    public class ReportLibrary_1_0 : Library_2_0
    {
        public List<ReportTemplate_1_0> Templates { get; set; }
    }

    public class ReportLibrary_1_0Factory : SerializableObjectFactoryRegister<ReportLibrary_1_0>
    {
        public ReportLibrary_1_0Factory() : base(() => new ReportLibrary_1_0())
        {
        }
    }

    public class ReportTemplate_1_0
    {
        public LocalizableString_2_0 Name { get; set; }
        public LocalizableString_2_0 Description { get; set; }
        public string Filename { get; set; }
        public int SystemId { get; set; }
        public List<string> Classifications { get; set; }
        /// <summary>
        /// This is nullable, so a template may have no view.
        /// </summary>
        public int? ViewSystemId { get; set; }
        public bool ExportExcel { get; set; }
        public bool ExportWord { get; set; }
        /// <summary>
        /// Name and value string pairs, the same shape as the custom parameters on stored report
        /// templates.
        /// </summary>
        public List<System.Tuple<string, string>> CustomParams { get; set; }
    }
}
