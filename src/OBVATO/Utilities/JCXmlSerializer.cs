/*
 * Reads and writes objects as XML with XmlSerializer, in the same shape as the JSON serializer.
 * File-name overloads open the file and delegate to the TextWriter or TextReader overload, errors
 * are logged and turned into false or null, and the logger is created on first use. CanDeserialize
 * runs a full read purely as a test and logs nothing.
 */
using OBVATO.Utilities.Logging;
using System;
using System.IO;
using System.Xml.Serialization;

namespace OBVATO.Utilities
{
	public class JCXmlSerializer
	{
		private OBVATO.Utilities.Logging.Logger m_logger;

		public JCXmlSerializer()
		{
		}

		public bool Serialize<T>(T obj, string fileName)
		{
			var result = true;
			using (var log = LoggerHelper.CreateMethodLogger(Log, nameof(Serialize)))
			{
				try
				{
					using (TextWriter writer = File.CreateText(fileName))
					{
						result = Serialize<T>(obj, writer);
					}
				}
				catch (Exception ex)
				{
					result = false;
					log.Error(ex.Message);
				}
			}
			return result;
		}

		public bool Serialize<T>(Object obj, System.IO.TextWriter textWriter)
		{
			var result = true;
			using (var log = LoggerHelper.CreateMethodLogger(Log, nameof(Serialize)))
			{
				try
				{
					// The serializer is built for T rather than for obj's runtime type, so an obj
					// it can't handle ends in the catch and yields false.
					var mySerializer = new XmlSerializer(typeof(T));
					mySerializer.Serialize(textWriter, obj);
				}
				catch (Exception ex)
				{
					result = false;
					log.Error(ex.Message);
				}
			}
			return result;
		}

		public T Deserialize<T>(string fileName) where T : class
		{
			T result = null;
			using (var log = LoggerHelper.CreateMethodLogger(Log, nameof(Deserialize)))
			{
				try
				{
					using (TextReader reader = File.OpenText(fileName))
					{
						result = Deserialize<T>(reader);
					}
				}
				catch (Exception ex)
				{
					log.Error(ex.Message);
				}
			}
			return result;
		}

		public T Deserialize<T>(System.IO.TextReader textReader) where T : class
		{
			T result = null;
			using (var log = LoggerHelper.CreateMethodLogger(Log, nameof(Deserialize)))
			{
				try
				{
					var mySerializer = new XmlSerializer(typeof(T));
					// The as cast gives null instead of throwing when the deserialized object
					// isn't a T.
					result = mySerializer.Deserialize(textReader) as T;
				}
				catch (Exception ex)
				{
					log.Error(ex.Message);
				}
			}
			return result;
		}
		public bool CanDeserialize<T>(string fileName) where T : class
		{
			var result = false;
			try
			{
				T deserializeObj = null;
				using (TextReader reader = File.OpenText(fileName))
				{
					var mySerializer = new XmlSerializer(typeof(T));
					deserializeObj = mySerializer.Deserialize(reader) as T;
				}
				// True only when the whole file parses to a non-null T; any exception, including a
				// missing file, gives false without logging.
				result = deserializeObj != null;
			}
			catch (Exception) { }

			return result;
		}

		private OBVATO.Utilities.Logging.Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger(nameof(JCJsonSerializer));
				}
				return m_logger;
			}
		}

	}
}
