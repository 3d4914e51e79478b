using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Serialization;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.Utils
{
    /// <summary>
    /// Use to import and export TimetableTemplates to another database
    /// </summary>
    public class TimetableTemplateImportExport
    {
        #region Attributes
        /// <summary>
        /// The name of the file in the package
        /// </summary>
        private const string c_TemplateFile = "TimetableTemplate.json";
        /// <summary>
        /// The logger
        /// </summary>
        private Logger m_logger;
        /// <summary>
        /// The context for the TimetableTempalte
        /// </summary>
        private Context m_Context = null;
        #endregion

        #region Constructor
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="context">The current context</param>
        public TimetableTemplateImportExport(Context context)
        {
            m_Context = context;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Import and saves the TimetableTemplate in the specified file
        /// </summary>
        /// <param name="fileName">The full name (including path) of the file</param>
        /// <returns>Status success if successful</returns>
        public Status Import(string fileName)
        {
            Status status = Status.InvalidArguments;
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "Import"))
            {
                // Open returns null only when the file is missing; that case reports
                // InvalidArguments, not InvalidObject.
                TimetableTemplatePackage package = TimetableTemplatePackage.Open(fileName);

                if (package == null)
                {
                    return status;
                }

                SerializableObject ttToImport = package.Extract();

                // Only the 2.0 serialized format is accepted; a null result from Extract also
                // fails this test.
                if (!(ttToImport is TimetableTemplate_2_0))
                {
                    ml.Error("The package {0} is not valid!", fileName);
                    return Status.InvalidObject;
                }

                status = Import(ttToImport.CastTo<TimetableTemplate_2_0>());
            }

            return status;
        }


        /// <summary>
        /// Exports/saves the TimetableTemplate in the specified file
        /// </summary>
        /// <param name="template">The TimetableTemplate to export</param>
        /// <param name="fileName">The full name (including path) of the file</param>
        /// <param name="license">The license associated with the TimetableTemplate</param>
        /// <returns></returns>
        public Status Export(TimetableTemplate template, string fileName, string license = "")
        {
            Status status = Status.InvalidArguments;
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "Export"))
            {
                try
                {
                    TimetableTemplateConverter converter = new TimetableTemplateConverter(m_Context);
                    // Conversion can throw on missing related objects, so it sits inside the try;
                    // any exception is logged and the status stays InvalidArguments.
                    TimetableTemplate_2_0 serializableTemplate = converter.Convert(template, license);

                    status = TimetableTemplatePackage.Create(fileName).Package(serializableTemplate);
                }
                catch (System.Exception ex)
                {
                    ml.Error(ex.Message);
                }
            }

            return status;
        }

        /// <summary>
        /// Import and saves the TimetableTemplate
        /// </summary>
        /// <param name="ttToImport">The TimetableTemplate to import</param>
        /// <returns>Status success if successful</returns>
        private Status Import(TimetableTemplate_2_0 ttToImport)
        {
            Status status = Status.InvalidObject;
            TimetableTemplate timeTableTemplate;
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "Import"))
            {
                timeTableTemplate = null;

                // A SystemId of 0 marks a template with no system identity, so it is always
                // imported as a new record.
                if (ttToImport.SystemId != 0)
                {
                    timeTableTemplate = BTTimetableTemplate.GetBySystemId(ttToImport.SystemId, m_Context);
                }

                if (timeTableTemplate != null
                    && timeTableTemplate.Version != null
                    && ttToImport.Version.ToVersion(fillEmpty: true, forceThreeDigits: true) < timeTableTemplate.Version)
                {
                    ml.Info("The version of the TimetableTemplate to import is older than the current version! Import aborted!");
                    // An older package is skipped but still reports Success, so callers cannot
                    // tell a skip from an import.
                    return Status.Success;
                }

                // The import runs in one storage transaction so that clearing the old items and
                // saving the new ones commit or fail together.
                status = m_Context.Storage.Transaction(() =>
                {
                    return DoImport(timeTableTemplate, ttToImport);
                });
            }

            return status;
        }

        /// <summary>
        /// The function where the import is done
        /// </summary>
        /// <param name="timeTableTemplate">The TimetableTemplate to update. Can be null</param>
        /// <param name="ttToImport">The TimetableTemplate to import</param>
        /// <returns>Status success if successful</returns>
        private Status DoImport(TimetableTemplate timeTableTemplate, TimetableTemplate_2_0 ttToImport)
        {
            Status status = Status.InvalidObject;

            using (LoggerHelper.CreateMethodLogger(Log, "DoImport"))
            {
                if (timeTableTemplate != null)
                {
                    // Existing items are cleared first because the converter only appends items;
                    // without this, a re-import would duplicate every event.
                    timeTableTemplate.Items.Clear();
                }
                else
                {
                    timeTableTemplate = new TimetableTemplate(m_Context);
                }

                TimetableTemplateConverter converter = new TimetableTemplateConverter(m_Context);
                converter.Convert(ttToImport, timeTableTemplate);

                status = timeTableTemplate.Save();
            }

            return status;
        }

        #endregion

        #region Private properties
        private Logger Log
        {
            get
            {
                if(m_logger == null)
                {
                    m_logger = Logger.GetLogger("TemplateImportExport");
                }

                return m_logger;
            }
        }
        #endregion
    }
}
