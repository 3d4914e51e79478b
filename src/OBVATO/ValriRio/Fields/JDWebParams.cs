/*
 * Plain data classes with no behaviour that describe a document request. They carry the connection
 * details, the template, the objects to merge as class and object id pairs, optional email data,
 * and nested parameter sets of the same shape.
 */
using System;
using System.Collections.Generic;

namespace OBVATO.ValriRio.Fields
{
    public class JDWebParams
    {
        public string Version { get; set; }
        public JDWebConnection Connection { get; set; }
        public int TemplateId { get; set; }
        public string TemplateName { get; set; }
        public List<JDWebData> Data { get; set; }
        public bool DesignMode { get; set; }
        /// <summary>
        /// Nullable, so a missing file date stays distinct from any real date.
        /// </summary>
        public DateTime? TemplateLastModifiedFileDate { get; set; }
        public string Application { get; set; }
        public JDWebEmailData EmailData { get; set; }
        public bool MultipleFusion { get; set; }
        /// <summary>
        /// Holds further JDWebParams of the same type, so requests can nest to any depth.
        /// </summary>
        public List<JDWebParams> MultiTasks { get; set; }
    }

    public class JDWebConnection
    {
        public string ApiUrl { get; set; }
        public string AuthUrl { get; set; }
        public string Entity { get; set; }
        public string UserName { get; set; }
        public string ExistingSessionCode { get; set; }
    }

    public class JDWebData
    {
        public int ClassId { get; set; }
        public int ObjectId { get; set; }
        public string Name { get; set; }
    }

    public class JDWebEmailData
    {
        public string Subject { get; set; }
        public List<string> To { get; set; }
        public List<string> Cc { get; set; }
        public List<int> JaltetroDocIds { get; set; }
    }
}
