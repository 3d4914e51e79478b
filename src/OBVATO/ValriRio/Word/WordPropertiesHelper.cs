/*
 * Reads and writes string custom document properties on a Word document through the interop object
 * model, reaching the CustomDocumentProperties collection by late binding. Both methods scan the
 * collection and match names ignoring case. The setter updates the first match in place or adds a
 * new string property when none matches. Errors are logged and swallowed, so callers get an empty
 * string or an unchanged document instead of an exception.
 */
using OBVATO.Utilities.Logging;
using Microsoft.Office.Interop.Word;
using System;

namespace OBVATO.ValriRio.Word
{
	public static class WordPropertiesHelper
	{
		/// <summary>
		/// Names of the properties stored in the document; names that differ only in case refer to
		/// the same property.
		/// </summary>
		public const string c_PropDocID = "JCDocID";
		public const string c_PropDocMustUpdateDocSource = "JCMustUpdateDocSource";
		public const string c_PropDocMatterID = "JCDocMatterID";
		public const string c_PropDocUserName = "JCUserName";
		public const string c_PropDocInstance = "JCInstance";
		public const string c_PropDocAuthURL = "JCDocAuthURL";
		public const string c_PropDocApiURL = "JCDocAPIURL";
		public const string c_PropDocExistingSessionCode = "JCDocExistingSessionCode";
		public const string c_PropDocTemplateId = "JCTemplateId";
		public const string c_PropDocEntity = "JCEntity";
		public const string c_PropDocIsEditingTemplate = "JCIsEditingTemplate";
		public const string c_PropDocLastModifiedDate = "JCDocLastModifiedDate";
		public const string c_PropDocMatterNumber = "JCDocMatterNumber";
		public const string c_PropDocJaltetroDocId = "JCJaltetroDocId";
		public const string c_PropDocSaveFormat = "JCSaveFormat";


		/// <summary>
		/// Codes passed as the Type argument when a property is created; only the string code is
		/// used here.
		/// </summary>
		public enum MsoDocProperties
		{
			msoPropertyTypeNumber = 1,
			msoPropertyTypeBoolean = 2,
			msoPropertyTypeDate = 3,
			msoPropertyTypeString = 4,
			msoPropertyTypeFloat = 5,
		}

		static Logger m_logger = null;
		private static Logger Log
		{
			get
			{
				// Created on first access and reused after that.
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.ValriRio.Word.WordPropertiesHelper");
				}
				return m_logger;
			}
		}

		public static string GetCustomProperties(string propName, Microsoft.Office.Interop.Word.Document doc)
		{
			using (MethodLogger logEntry = LoggerHelper.CreateMethodLogger(Log, "GetCustomProperties"))
			{
				try
				{
					// dynamic resolves the COM collection and its items' members at run time.
					dynamic oDocCustProps = doc.CustomDocumentProperties;

					foreach (dynamic prop in oDocCustProps)
					{
						string name = prop.Name.ToString();
						if (propName.Equals(name, StringComparison.OrdinalIgnoreCase))
						{
							// A non-string value, such as a number property, makes this cast
							// throw, so the catch runs and "" is returned.
							logEntry.Info(propName + " = " + (string)prop.Value);
							return (string)prop.Value;
						}
					}
					logEntry.Info(propName + " - Not Found");
				}
				catch (Exception ex)
				{
					Log.Error("GetCustomProperties({0}) Exception : {1}", propName, ex.Message);
				}
			}
			// Reached both when no name matches and after an error, so "" does not distinguish a
			// missing property from an empty one.
			return "";
		}

		public static void SetCustomProperties(string propName,
			Microsoft.Office.Interop.Word.Document doc,
			string value)
		{
			using (MethodLogger logEntry = LoggerHelper.CreateMethodLogger(Log, "SetCustomProperties"))
			{
				try
				{
					dynamic oDocCustProps = doc.CustomDocumentProperties;

					foreach (dynamic prop in oDocCustProps)
					{
						if (propName.Equals(prop.Name.ToString(), StringComparison.OrdinalIgnoreCase))
						{
							logEntry.Info("Update " + propName + "| " + prop.Value + " -> " + value);
							// Returning here means only the first case-insensitive match is
							// changed.
							prop.Value = value;
							return;
						}
					}

					logEntry.Info("Create " + propName + " = " + value);
					// Reached only when no existing name matched, so a duplicate property is not
					// added.
					oDocCustProps.Add(Name: propName, LinkToContent: false, Type: MsoDocProperties.msoPropertyTypeString, Value: value);
				}
				catch (Exception ex)
				{
					Log.Error("SetCustomProperties({0}) Exception : {1}", propName, ex.Message);
				}
			}
		}
	}
}
