/*
 * Describes one kind of published file. Its content, name, description, type, format and active
 * flag live in Attributes, and it persists through DAFileDefinition. The localized name and
 * description are resolved on first read from the NameId and DescriptionId attributes through
 * LocalizableStringManager, then cached in private fields. The setters hand the same fields to
 * SetAttribute by ref. ToString prefers the localized name, so calling it can trigger that lookup.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// How a kind of published file is made (a minute book...): its content (JSON of
    /// FileDefinitonData), kind, format, name and description (plain, and as lists
    /// "file_definition_name" / "file_definition_description"), and whether it is in use.
    /// </summary>
    public class FileDefinition : BusinessObject
    {
        private LocalizableString m_LocalizableName;
        private LocalizableString m_LocalizableDescription;

        public FileDefinition(Context context = null) : base(context)
        {
        }

        public FileDefinition(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public FileDefinition(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAFileDefinition(Context.Storage);
        }

        public override string ToString()
        {
            // Falls back step by step: the localized name's text, then Name, then an empty string.
            // For example, a definition with no NameId and the Name "Minute book" shows "Minute
            // book".
            return LocalizableName?.ToString() ?? Name ?? string.Empty;
        }

        #region Properties

        /// <summary>
        /// The definition itself, as JSON (FileDefinitonData).
        /// </summary>
        public string Content
        {
            get { return Attributes[FileDefinitionAttributes.Content] as string; }
            set { SetAttribute(FileDefinitionAttributes.Content, value); }
        }

        public string Name
        {
            get { return Attributes[FileDefinitionAttributes.Name] as string; }
            set { SetAttribute(FileDefinitionAttributes.Name, value); }
        }

        public string Description
        {
            get { return Attributes[FileDefinitionAttributes.Description] as string; }
            set { SetAttribute(FileDefinitionAttributes.Description, value); }
        }

        public PublishedFileType FileType
        {
            get { return Attributes[FileDefinitionAttributes.FileType].CastTo<PublishedFileType>(); }
            set { SetAttribute(FileDefinitionAttributes.FileType, value); }
        }

        public PublishedFileFormat FileFormat
        {
            get { return Attributes[FileDefinitionAttributes.FileFormat].CastTo<PublishedFileFormat>(); }
            set { SetAttribute(FileDefinitionAttributes.FileFormat, value); }
        }

        public bool IsActive
        {
            get { return Attributes[FileDefinitionAttributes.IsActive].CastTo<bool>(); }
            set { SetAttribute(FileDefinitionAttributes.IsActive, value); }
        }

        /// <summary>
        /// The name in the program's languages (NameId).
        /// </summary>
        public LocalizableString LocalizableName
        {
            get
            {
                // The lookup runs only while the cache is empty and NameId holds a value, using
                // the list key "file_definition_name" and the id converted by Convert.ToInt32.
                // With no NameId, the getter returns null and checks again on the next read.
                if (m_LocalizableName == null && Attributes[FileDefinitionAttributes.NameId] != null)
                    m_LocalizableName = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("file_definition_name", Convert.ToInt32(Attributes[FileDefinitionAttributes.NameId]), Context);
                return m_LocalizableName;
            }
            // The cache field is passed by ref, so SetAttribute can change it together with
            // NameId.
            set { SetAttribute(FileDefinitionAttributes.NameId, value, ref m_LocalizableName); }
        }

        /// <summary>
        /// The description in the program's languages (DescriptionId).
        /// </summary>
        public LocalizableString LocalizableDescription
        {
            get
            {
                // Runs the same lookup as LocalizableName, but with the
                // "file_definition_description" list and DescriptionId; once found, the string is
                // cached and not fetched again.
                if (m_LocalizableDescription == null && Attributes[FileDefinitionAttributes.DescriptionId] != null)
                    m_LocalizableDescription = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("file_definition_description", Convert.ToInt32(Attributes[FileDefinitionAttributes.DescriptionId]), Context);
                return m_LocalizableDescription;
            }
            // As with LocalizableName, the cache field goes by ref, so SetAttribute can change it
            // along with DescriptionId.
            set { SetAttribute(FileDefinitionAttributes.DescriptionId, value, ref m_LocalizableDescription); }
        }

        #endregion
    }
}
