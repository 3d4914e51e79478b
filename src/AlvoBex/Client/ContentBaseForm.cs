/*
 * Data shapes for document content. ContentBaseForm describes one content element with its ordered
 * parts and classifications, and ContentPartForm ranks a part. The remaining small forms carry a
 * file name, one text value bound to an object, and a word-merge request with codes, references
 * and string pairs.
 */
using System.Collections.Generic;
using OBVATO.Core.DocGenerator.DataObjects;

namespace AlvoBex.Client
{
    public class ContentBaseForm
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public ContentType ElemType { get; set; }

        public string Library { get; set; }

        public string Version { get; set; }

        public string TutorialHelpId { get; set; }

        public bool IsInactive { get; set; }

        public IEnumerable<ContentPartForm> Parts { get; set; }

        public IEnumerable<ClassificationItemLinkForm> Classifications { get; set; }

        public string Path { get; set; }

        public bool IsRepeat { get; set; }

        public string Text { get; set; }

        public string Subject { get; set; }

        public int PaperId { get; set; }

        public bool NoConfirmation { get; set; }

        public string LicenseCode { get; set; }

        public bool IsUserImported { get; set; }

        /// <summary>
        /// CopyOf is an int, so an unset value is 0; ExcelTemplateForm has the same field.
        /// </summary>
        public int CopyOf { get; set; }
    }

    public class ContentPartForm
    {
        public int Id { get; set; }

        public int ContentId { get; set; }

        /// <summary>
        /// Rank orders parts within Parts; nothing here sorts the list.
        /// </summary>
        public int Rank { get; set; }
    }

    public class DownloadBlocForm
    {
        public string FileName { get; set; }
    }

    public class ObjectTextValueForm
    {
        public int ContentTextId { get; set; }
        public int ObjectClassId { get; set; }
        /// <summary>
        /// ObjectClassId together with ObjectId identifies the object the text value belongs to.
        /// </summary>
        public int ObjectId { get; set; }
        public string Value { get; set; }
    }

    public class FusionWordForm
    {
        public IEnumerable<string> Codes { get; set; }
        public IEnumerable<FusionWordRef> Refs { get; set; }
        public IEnumerable<System.Tuple<string, string>> Accords { get; set; }
        public string TextToFuse { get; set; }
    }

    public class FusionWordRef
    {
        public string GroupCode { get; set; }
        public int ClassId { get; set; }
        public int Id { get; set; }
        public int[] MetaDataIndexes { get; set; }
    }
}
