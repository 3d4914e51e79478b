/*
 * Reads and writes objects as JSON through Newtonsoft's JsonSerializer, leaving null-valued
 * members out of the output. The file-name overloads open the file and hand the writer or reader
 * to the TextWriter and TextReader overloads, which do the actual work. The Stream overloads build
 * their own readers and writers. Each method catches any exception, logs its message through a
 * logger created on first use, and reports failure by returning false or null instead of throwing.
 * A small generic key/value struct with settable properties sits alongside for serializable pairs.
 */
using OBVATO.Utilities.Logging;
using System;
using System.IO;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace OBVATO.Utilities
{
	public class JCJsonSerializer
	{
		private OBVATO.Utilities.Logging.Logger m_logger;

		public JCJsonSerializer()
		{
		}

		public bool Serialize(System.Object obj, string fileName)
		{
			var result = false;
			using (var log = LoggerHelper.CreateMethodLogger(Log, nameof(Serialize)))
			{
				try
				{
					using (TextWriter writer = File.CreateText(fileName))
					{
						// The nested call opens its own method logger, so a serialization failure
						// is logged there and comes back as false, not as an exception here.
						result = Serialize(obj, writer);
					}
				}
				catch (Exception ex)
				{
					log.Error(ex.Message);
				}
			}
			return result;
		}

		public bool Serialize(System.Object obj, System.IO.TextWriter textWriter)
		{
			var result = false;
			using (var log = LoggerHelper.CreateMethodLogger(Log, nameof(Serialize)))
			{
				try
				{
					var serializer = new JsonSerializer
					{
                        NullValueHandling = NullValueHandling.Ignore
                    };
					serializer.Serialize(textWriter, obj);
					result = true;
				}
				catch (Exception ex)
				{
					log.Error(ex.Message);
				}
			}
			return result;
		}

		public bool Serialize(System.Object obj, System.IO.Stream stream)
		{
			var result = false;
			using (var log = LoggerHelper.CreateMethodLogger(Log, nameof(Serialize)))
			{
				try
				{
					// Neither writer is disposed, so the caller's stream stays open. The Flush
					// below pushes the buffered text into the stream; without it the stream could
					// be left short or empty.
					var streamWriter = new StreamWriter(stream);
					var writer = new JsonTextWriter(streamWriter);

					var serializer = new JsonSerializer
					{
                        NullValueHandling = NullValueHandling.Ignore
                    };
					serializer.Serialize(writer, obj);

					writer.Flush();
					result = true;
				}
				catch (Exception ex)
				{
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
						// Null comes back both when reading fails and when the file holds a JSON
						// null, so the result alone can't tell the two apart.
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
					var serializer = new JsonSerializer
					{
                        NullValueHandling = NullValueHandling.Ignore
                    };
					result = serializer.Deserialize<T>(new JsonTextReader(textReader));
				}
				catch (Exception ex)
				{
					log.Error(ex.Message);
				}
			}
			return result;
		}

		public T Deserialize<T>(System.IO.Stream stream) where T : class
		{
			T result = null;
			using (var log = LoggerHelper.CreateMethodLogger(Log, nameof(Deserialize)))
			{
				try
				{
					var textReader = new JsonTextReader(new StreamReader(stream));
					var serializer = new JsonSerializer
					{
                        NullValueHandling = NullValueHandling.Ignore
                    };
					result = serializer.Deserialize<T>(textReader);
				}
				catch (Exception ex)
				{
					log.Error(ex.Message);
				}
			}
			return result;
		}

		private OBVATO.Utilities.Logging.Logger Log
		{
			get
			{
				// The logger is created on first use and reused by every later call on this
				// instance.
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger(nameof(JCJsonSerializer));
				}
				return m_logger;
			}
		}
	}

	[Serializable]
	public struct KeyValuePairSerialize<TKey, TValue>
	{
		public KeyValuePairSerialize(TKey key, TValue value)
		{
			// Assigning a default value to this first lets the auto-property setters run inside
			// the struct constructor.
			this = new KeyValuePairSerialize<TKey, TValue>();
			this.Key = key;
			this.Value = value;
		}

		/// <summary>
		/// Gets or sets a key.
		/// </summary>
		public TKey Key { get; set; }

		/// <summary>
		/// Gets or sets a value.
		/// </summary>
		public TValue Value { get; set; }

		/// <summary>
		/// to String.
		/// </summary>		
		public override string ToString()
		{
			// Null parts print as empty, so key 1 with a null value gives "{1,}".
			return "{" + (Key != null ? Key.ToString() : string.Empty) + "," + (Value != null ? Value.ToString() : string.Empty) + "}";
		}
	}
}
