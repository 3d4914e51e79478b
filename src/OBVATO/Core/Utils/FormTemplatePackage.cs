using System.Linq;
using System.IO;
using Ionic.Zip;
using Newtonsoft.Json;
using OBVATO.Core.Serialization;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.Text;

namespace OBVATO.Core.Utils
{
    /// <summary>
    /// Use to create, open and export a FormTemplate package. A package is a zipped file containing the single file FormTemplate.json
    /// </summary>
    public class FormTemplatePackage
    {
        #region Attributes

        /// <summary>
        /// The name of the file in the package
        /// </summary>
        public const string c_TemplateFile = "FormTemplate.json";
        /// <summary>
        /// The logger
        /// </summary>
        Logger m_logger;
        /// <summary>
        /// Flag to know if the package is new or not
        /// </summary>
        private bool m_IsNew;
        /// <summary>
        /// The name of the package (.zip file)
        /// </summary>
        private string m_FileName;

        /// <summary>
        /// Private so that instances come from Open or Create, which set the file name and whether
        /// it is new.
        /// </summary>
        private FormTemplatePackage(string fileName, bool isNew)
        {
            m_FileName = fileName;
            m_IsNew = isNew;
        }

        /// <summary>
        /// This public constructor leaves m_FileName null; only the stream overloads of Extract and
        /// PackageStream work on such an instance.
        /// </summary>
        public FormTemplatePackage()
        {
        }

        #endregion

        #region Methods
        /// <summary>
        /// Use to create and open a package
        /// </summary>
        /// <param name="fileName">The full name (including path) of the package</param>
        /// <returns></returns>
        public static FormTemplatePackage Open(string fileName)
        {
            // A missing file yields null instead of an exception, so callers must null-check.
            if(!File.Exists(fileName))
            {
                return null;
            }

            return new FormTemplatePackage(fileName,
                                            false);
        }

        /// <summary>
        /// This is use to create a new file. 
        /// </summary>
        /// <param name="fileName">The file name + extension</param>
        /// <returns></returns>
        public static FormTemplatePackage Create(string fileName)
        {
            return new FormTemplatePackage(fileName,
                                            true);
        }

        /// <summary>
        /// Extracts a serializable object from a zipped package
        /// </summary>
        /// <returns>The serializable object if the package contains one, null otherwise</returns>
        public SerializableObject Extract()
        {

            SerializableObject timetableTemplate = null;

            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "Extract"))
            {
                try
                {
                    // UTF-8 is used for entry names to match what Package writes.
                    using (ZipFile zipPackage = new ZipFile(m_FileName, System.Text.Encoding.UTF8))
                    {
                        // The name is matched exactly and case-sensitively; an entry stored in a
                        // subfolder, or with another case, is not found.
                        ZipEntry entry = zipPackage.Entries.FirstOrDefault(x => x.FileName == c_TemplateFile);

                        if (entry != null)
                        {
                            string jsonTTemplate = null;
                            using (MemoryStream s = new MemoryStream())
                            {
                                entry.Extract(s);

                                // The JSON is decoded as UTF-8, the same encoding the serializer
                                // is expected to write.
                                jsonTTemplate = Encoding.UTF8.GetString(s.ToArray());
                            }

                            timetableTemplate = Deserialize(jsonTTemplate);
                        }
                        else
                        {
                            ml.Error("{0} does not contain {1}", m_FileName, c_TemplateFile);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Every failure, including a corrupt zip, is logged and turned into a null
                    // result.
                    ml.Error(ex.Message);
                }
            }

            return timetableTemplate;
        }
        /// <summary>
        /// Extracts a serializable object from a zipped package from an input inputStream
        /// </summary>
        /// <param name="inputStream">The inputStream containing the zipped package</param>
        /// <returns>The serializable object if the package contains one, null otherwise</returns>
        public SerializableObject Extract(System.IO.Stream inputStream)
        {

            SerializableObject timetableTemplate = null;

            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "Extract"))
            {
                try
                {
                    using (ZipFile zipPackage = ZipFile.Read(inputStream))
                    {
                        ZipEntry entry = zipPackage.Entries.FirstOrDefault(x => x.FileName == c_TemplateFile);

                        if (entry != null)
                        {
                            string jsonTTemplate = null;
                            using (MemoryStream s = new MemoryStream())
                            {
                                entry.Extract(s);

                                jsonTTemplate = Encoding.UTF8.GetString(s.ToArray());
                            }

                            timetableTemplate = Deserialize(jsonTTemplate);
                        }
                        else
                        {
                            // m_FileName may be null on stream-based instances, so the log line
                            // can show an empty name.
                            ml.Error("{0} does not contain {1}", m_FileName, c_TemplateFile);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ml.Error(ex.Message);
                }
            }

            return timetableTemplate;
        }

        /// <summary>
        /// Write the serializable object to a zip file using the package file name
        /// </summary>
        /// <param name="timetable">The serializable object to write</param>
        public Status Package(SerializableObject timetable)
        {
            Status status = Status.InvalidArguments;
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "Package"))
            {
                try
                {
                    using (MemoryStream memStream = new MemoryStream())
                    {
                        JCJsonSerializer serializer = new JCJsonSerializer();

                        // On serializer failure the method returns at once, before any zip is
                        // written, so no file is created.
                        status = serializer.Serialize(timetable, memStream) ? Status.Success : Status.InvalidObject;

                        if(status != Status.Success)
                        {
                            return status;
                        }

                        // The stream is rewound because the serializer leaves it at the end, and
                        // AddEntry would otherwise read zero bytes.
                        memStream.Seek(0, System.IO.SeekOrigin.Begin);

                        using (ZipFile zip = new ZipFile(System.Text.Encoding.UTF8))
                        {
                            zip.AddEntry(c_TemplateFile, memStream);

                            // The entry's source stream is read during Save, so the memory stream
                            // must stay open until Save has run.
                            zip.Save(m_FileName);

                            status = Status.Success;
                        }
                    }
                }
                catch (Exception ex)
                {
                    status = Status.InvalidArguments;
                    ml.Error(ex.Message);
                }
            }

            return status;
        }

        /// <summary>
        /// This method package in a zip file the serializable object and outputs it to an output stream.
        /// </summary>
        /// <param name="timetable">The serializable object to package</param>
        /// <param name="outputStream">The output stream</param>
        /// <returns></returns>
        public Status PackageStream(SerializableObject timetable, System.IO.Stream outputStream)
        {
            Status status = Status.InvalidArguments;
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "Package"))
            {
                try
                {
                    using (MemoryStream memStream = new MemoryStream())
                    {
                        JCJsonSerializer serializer = new JCJsonSerializer();

                        status = serializer.Serialize(timetable, memStream) ? Status.Success : Status.InvalidObject;

                        if (status != Status.Success)
                        {
                            return status;
                        }

                        memStream.Seek(0, System.IO.SeekOrigin.Begin);

                        using (ZipFile zip = new ZipFile(System.Text.Encoding.UTF8))
                        {
                            zip.AddEntry(c_TemplateFile, memStream);

                            // The zip is written at the current position of outputStream, which is
                            // neither rewound nor closed.
                            zip.Save(outputStream);

                            status = Status.Success;
                        }
                    }
                }
                catch (Exception ex)
                {
                    status = Status.InvalidArguments;
                    ml.Error(ex.Message);
                }
            }

            return status;
        }

        private SerializableObject Deserialize(string jsonText)
        {
            SerializableObject serializableObject = null;
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "Extract"))
            {
                try
                {
                    // The converter picks the concrete serialized type from the JSON; bad JSON is
                    // logged and gives null.
                    serializableObject = JsonConvert.DeserializeObject<SerializableObject>(jsonText, new SerializableObjectConverter());
                }
                catch (Exception ex)
                {
                    ml.Error(ex.Message);
                }
            }

            return serializableObject;
        }

        #endregion

        #region Properties
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("FormTemplatePackage");
                }

                return m_logger;
            }
        }
        #endregion
    }
}
