/*
 * Base library type stored as JSON. Save writes it with null and default values left out, and Load
 * reads it back and returns null on any failure.
 */
using OBVATO.Core.Serialization;
using Newtonsoft.Json;
using System.IO;
using System.Text;

namespace OBVATO.Core.DocGenerator
{
    public abstract class Library_2_0 : SerializableObject
    {
        public string LibraryName { get; set; }
        public string Version { get; set; }
        public string License { get; set; }

        public void Save(string filename)
        {
            using(var fs = new FileStream(filename, FileMode.Create))
            {
                Save(fs);
            }
        }

        public void Save(Stream stream)
        {
            var result = JsonConvert.SerializeObject(this, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore });
            // leaveOpen is true, so the writer does not close the caller's stream.
            using (var sr = new StreamWriter(stream, Encoding.UTF8, 2048, true))
            {
                sr.Write(result);
            }
        }

        public static Library_2_0 Load(Stream stream)
        {
            Library_2_0 result = null;
            // Any read or parse error is swallowed, and null is returned.
            try
            {
                string libraryJson = null;
                using (var sr = new StreamReader(stream, Encoding.UTF8, false, 2048, true))
                {
                    libraryJson = sr.ReadToEnd();
                }
                // Library_2_0 is abstract, so the concrete library class has to come through
                // SerializableObjectConverter.
                result = JsonConvert.DeserializeObject<Library_2_0>(libraryJson, new SerializableObjectConverter());
            }
            catch
            {
            }
            return result;
        }
    }
}
