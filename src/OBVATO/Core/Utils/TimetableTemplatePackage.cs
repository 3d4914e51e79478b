/*
 * Stores a timetable template as a zip archive holding one UTF-8 JSON entry,
 * TimetableTemplate.json. Open and Create are the only ways to get an instance. Package serializes
 * an object into that entry and writes the archive to the file name. Extract reads the entry back
 * and turns it into a SerializableObject with the custom converter. Failures are logged and
 * reported as a null result or a status rather than thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Ionic.Zip;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Serialization;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.IO;
using OBVATO.Utilities.Logging;
using Newtonsoft.Json;

namespace OBVATO.Core.Utils
{
    public class TimetableTemplatePackage
    {
        const string c_TemplateFile = "TimetableTemplate.json";

        Logger m_logger = null;
        private bool m_IsNew = false;
        private string m_FileName = null;

        /// <summary>
        /// m_IsNew records which factory method made the instance.
        /// </summary>
        TimetableTemplatePackage(string fileName, bool isNew)
        {
            m_FileName = fileName;
            m_IsNew = isNew;
        }
        /// <summary>
        /// Returns null for a missing file; Create makes no such check because Package writes the
        /// file later.
        /// </summary>
        public static TimetableTemplatePackage Open(string fileName)
        {
            if (!File.Exists(fileName))
                return null;

            return new TimetableTemplatePackage(fileName, false);
        }
        public static TimetableTemplatePackage Create(string fileName)
        {
            return new TimetableTemplatePackage(fileName, true);
        }
        public SerializableObject Extract()
        {
            SerializableObject result = null;
            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "Extract"))
            {
                try
                {
                    using (ZipFile template = new ZipFile(m_FileName, Encoding.UTF8))
                    {
                        // The entry name must match exactly, so an archive with the JSON in a
                        // sub-folder or under another name is reported as not containing it.
                        var entry = template.Entries.FirstOrDefault((x) => { return x.FileName == c_TemplateFile; });
                        if (entry != null)
                        {
                            string text = null;
                            using (var stream = new MemoryStream())
                            {
                                entry.Extract(stream);
                                text = Encoding.UTF8.GetString(stream.ToArray());
                            }
                            result = Deserialize(text);
                        }
                        else
                        {
                            logger.Error("{0} does not contain {1}", m_FileName, c_TemplateFile);
                        }
                    }
                }
                catch (Exception ex)
                { logger.Error(ex.Message); }
            }
            return result;
        }
        /// <summary>
        /// Starts at InvalidArguments, and anything that throws, saving the zip included, gives
        /// that value to the caller.
        /// </summary>
        public Status Package(SerializableObject timetable)
        {
            Status status = Status.InvalidArguments;
            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "Package"))
            {
                try
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        // A serializer that returns false ends the method with UnknownError before
                        // any archive is written.
                        status = new JCJsonSerializer().Serialize(timetable, stream) ? Status.Success : Status.UnknownError;
                        if (status != Status.Success)
                            return status;

                        // The entry reads the stream from its current position when the archive is
                        // saved, so the stream is rewound and Save runs while it is still open.
                        stream.Seek(0, SeekOrigin.Begin);
                        using (ZipFile template = new ZipFile(Encoding.UTF8))
                        {
                            template.AddEntry(c_TemplateFile, stream);
                            // Writes m_FileName as an archive holding only this entry.
                            template.Save(m_FileName);
                            status = Status.Success;
                        }
                    }
                }
                catch (Exception ex)
                { status = Status.InvalidArguments; logger.Error(ex.Message); }
            }
            return status;
        }

        SerializableObject Deserialize(string jsonText)
        {
            SerializableObject result = null;
            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "Extract"))
            {
                try
                {
                    // Malformed JSON is logged and yields null.
                    result = JsonConvert.DeserializeObject<SerializableObject>(jsonText, new JsonConverter[] { new SerializableObjectConverter() });
                }
                catch (Exception ex)
                { logger.Error(ex.Message); }
            }
            return result;
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("TimetableTemplatePackage");
                }
                return m_logger;
            }
        }
    }
}
