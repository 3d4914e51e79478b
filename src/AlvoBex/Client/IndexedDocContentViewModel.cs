/*
 * Indexed summary of a content item, with GetFieldCode building a field code from its kind and
 * name.
 */
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Utilities.Extensions;
using System;

namespace AlvoBex.Client
{
    public class IndexedDocContentViewModel
    {
        public IndexedDocContentViewModel()
        {

        }
        public int Id { get; set; }
        public string Description { get; set; }
        public ContentType ElemType { get; set; }
        public bool IsInactive { get; set; }
        public string Library { get; set; }
        public string LicenceCode { get; set; }
        public string Name { get; set; }
        public string TutorialUrl { get; set; }

        /// <summary>
        /// The prefix is BDO, BTX or BGR for Doc, Text and Group and empty for any other kind, then
        /// an underscore, then the name after RemoveDiatrics with each space turned into an
        /// underscore. For a Text item whose name comes out of RemoveDiatrics as Client Letter, the
        /// result is BTX_Client_Letter; a Paper item with that name gives _Client_Letter.
        /// </summary>
        public string GetFieldCode()
        {
            string fieldCode = "";
            switch (ElemType)
            {
                case ContentType.Doc:
                    fieldCode = "BDO";
                    break;
                case ContentType.Text:
                    fieldCode = "BTX";
                    break;
                case ContentType.Group:
                    fieldCode = "BGR";
                    break;
                default:
                    break;
            }
            fieldCode = fieldCode + "_" + this.Name.RemoveDiatrics().Replace(" ", "_");
            return fieldCode;
        }
    }
}
