/*
 * Model for a matter's answered form: it wraps a MatterForm and exposes its ids and settings, the
 * linked form definition and a tree of answer items. Answers move between that tree and a
 * FormFieldData keyed by dotted codes, in both directions. ApplyFormFieldData copies values in,
 * while GetFormFieldData writes them out and collects note lines. Both walk the tree recursively,
 * building each child's code from its parent's code. GetServiceDocuments gathers the items that
 * carry service documents, and validity combines the model's own rules with those of the item
 * collection.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using System;
using System.Collections.Generic;
using System.Linq;


namespace OBVATO.Business.Model
{
    public class MatterFormModel : BusinessObjectModel
    {
        private FormModel m_Form;
        private MatterFormItemLinkCollectionModel m_Items;

        public MatterFormModel(MatterForm matterForm)
            : base(matterForm)
        {
        }

        public int FormId
        {
            get { return MatterForm.FormId; }
            set
            {
                if (MatterForm.FormId != value)
                {
                    MatterForm.FormId = value;
                    // Drops the cached form model so the next read of Form builds it from the
                    // matching MatterForm.Form.
                    m_Form = null;
                    NotifyPropertyChanged("FormId");
                }
            }
        }

        public int MatterId
        {
            get { return MatterForm.MatterId; }
            set
            {
                if (MatterForm.MatterId != value)
                {
                    MatterForm.MatterId = value;
                    NotifyPropertyChanged("MatterId");
                }
            }
        }

        public string NavTitle
        {
            get { return MatterForm.NavTitle; }
            set
            {
                if (MatterForm.NavTitle != value)
                {
                    MatterForm.NavTitle = value;
                    NotifyPropertyChanged("NavTitle");
                }
            }
        }

        public string GUIDId
        {
            get { return MatterForm.GUIDId; }
            set
            {
                if (MatterForm.GUIDId != value)
                {
                    MatterForm.GUIDId = value;
                    NotifyPropertyChanged("GUIDId");
                }
            }
        }

        public string WebHooksUrl
        {
            get { return MatterForm.WebHooksUrl; }
            set
            {
                if (MatterForm.WebHooksUrl != value)
                {
                    MatterForm.WebHooksUrl = value;
                    NotifyPropertyChanged("WebHooksUrl");
                }
            }
        }

        public FormModel Form
        {
            get
            {
                // While MatterForm.Form is null this returns null and retries on every read; once
                // built, the model is kept until FormId changes.
                if (m_Form == null && MatterForm.Form != null)
                { m_Form = new FormModel(MatterForm.Form); }
                return m_Form;
            }
        }

        public MatterFormItemLinkCollectionModel Items
        {
            get
            {
                if (m_Items == null)
                { m_Items = new MatterFormItemLinkCollectionModel(MatterForm.Items); }
                return m_Items;
            }
        }

        public override Boolean IsValid()
        {
            Boolean valid = base.IsValid();
            // Items.IsValid runs even when the base check has already failed, so both sets of
            // errors are worked out.
            if (!Items.IsValid())
            { valid = false; }
            return valid;
        }

        protected override void FillErrorMsg(List<string> errors, Int32 errorLevel = 0)
        {
            String prefix = "      • ";

            base.FillErrorMsg(errors, errorLevel);

            // Item errors follow the model's own errors in the list; the collection builds them
            // from its name, the bullet prefix and the same error level.
            errors.Add(Items.GetCollectionErrorMsg(this.Items.Name,
                                                 prefix,
                                                 errorLevel));
        }

        internal MatterForm MatterForm { get { return Data as MatterForm; } }

        /// <summary>
        /// Applique les données du FormFieldData aux bonnes réponses du formulaire
        /// </summary>
        public void ApplyFormFieldData(FormFieldData fieldData)
        {
            // Starts at the root items with an empty parent code, so root codes are used without a
            // prefix.
            ApplyFormFieldData(Items, fieldData, "");
        }

        /// <summary>
        /// Walks the answer tree depth first, looking up each item's codes in fieldData and storing
        /// any non-null value on the item. The code built last for an item becomes the parent code
        /// of its children.
        /// </summary>
        private void ApplyFormFieldData(IEnumerable<MatterFormItemLinkCollectionItemModel> matterFormItemLinks, FormFieldData fieldData, string parentCode)
        {

            foreach (MatterFormItemLinkCollectionItemModel matterFormItemLink in matterFormItemLinks)
            {
                string code = parentCode;
                FormItemLinkCollectionItemModel formItemLink = matterFormItemLink.FormItemLink;

                if (formItemLink != null)
                {
                    foreach (string itemCode in formItemLink.Codes)
                    {
                        if (string.IsNullOrEmpty(itemCode))
                        {
                            continue;
                        }
                        // A code containing a dot is taken as a full path, while a plain code is
                        // appended to the parent's path. With parent Client, Name gives
                        // Client.Name, but Address.City stays Address.City.
                        if (itemCode.Contains('.'))
                        {
                            code = itemCode;
                        }
                        else
                        {
                            code = string.IsNullOrEmpty(parentCode) ? "" : parentCode + ".";
                            code += itemCode;
                        }

                        string codeVerif = code;

                        // Only a root multiple-choice item reads its value from the .UniqueId
                        // sub-field, e.g. Colour.UniqueId; its children still receive the code
                        // without the suffix.
                        if (string.IsNullOrEmpty(parentCode) && formItemLink.Type == FormItemTypes.MultiChoice)
                        {
                            codeVerif = code + ".UniqueId";
                        }

                        object result = fieldData.GetFieldValue(codeVerif);

                        if (result != null)
                        {
                            // File items take the value as a list of service documents, and a
                            // value of any other type becomes null there. Dates keep their
                            // DateTime type, and anything else is stored as text. When an item has
                            // several codes, each value found overwrites the one before.
                            if (formItemLink.Type == FormItemTypes.File)
                            {
                                // si le type est un fichier de service 
                                matterFormItemLink.ServiceDocs = result as List<FormDocumentData>;
                            }
                            else if (result is DateTime)
                            {
                                matterFormItemLink.DateAnswer = (DateTime)result;
                            }
                            else matterFormItemLink.Answer = result.ToString();
                        }
                    }
                }

                // Children receive the last code built in the loop, or the parent's code when the
                // item has no form link or no non-empty code.
                if (matterFormItemLink.Childrens != null && matterFormItemLink.Childrens.Any())
                {
                    ApplyFormFieldData(matterFormItemLink.Childrens, fieldData, code);
                }
            }
        }

        /// <summary>
        /// Get all the documents of a Form for the service order
        /// </summary>
        public IEnumerable<MatterFormItemLinkCollectionItemModel> GetServiceDocuments()
        {

            List<MatterFormItemLinkCollectionItemModel> serviceDocuments = new List<MatterFormItemLinkCollectionItemModel>();
            if (Items != null)
            {
                // Order is depth first: an item is added before the items found beneath it.
                foreach (MatterFormItemLinkCollectionItemModel item in Items)
                {
                    if (item.ServiceDocs != null)
                    {
                        serviceDocuments.Add(item);
                    }

                    // Descendants are collected even when the item itself has no documents.
                    IEnumerable<MatterFormItemLinkCollectionItemModel> childDocs = GetServiceDocuments(item);
                    if (childDocs != null && childDocs.Any())
                    {
                        serviceDocuments.AddRange(childDocs);
                    }
                }
            }

            return serviceDocuments;
        }


        /// <summary>
        /// Gets the service documents.
        /// </summary>
        /// <param name="item">The item.</param>
        private IEnumerable<MatterFormItemLinkCollectionItemModel> GetServiceDocuments(MatterFormItemLinkCollectionItemModel item)
        {
            // Returns only the descendants of item, never item itself, and an empty list for a
            // leaf.
            List<MatterFormItemLinkCollectionItemModel> serviceDocuments = new List<MatterFormItemLinkCollectionItemModel>();
            if (item.Childrens != null && item.Childrens.Count > 0)
            {
                foreach (MatterFormItemLinkCollectionItemModel childItem in item.Childrens)
                {
                    if (childItem.ServiceDocs != null)
                    {
                        serviceDocuments.Add(childItem);
                    }

                    IEnumerable<MatterFormItemLinkCollectionItemModel> childDocs = GetServiceDocuments(childItem);
                    if (childDocs != null && childDocs.Any())
                    {
                        serviceDocuments.AddRange(childDocs);
                    }
                }
            }

            return serviceDocuments;
        }

        /// <summary>
        /// Génère le FormFieldData
        /// </summary>
        public FormFieldData GetFormFieldData()
        {
            FormFieldData result = new FormFieldData();
            // Fills a fresh FormFieldData from the whole tree, starting with an empty parent code.
            GetFormFieldData(Items, result, "");
            return result;
        }

        private void GetFormFieldData(IEnumerable<MatterFormItemLinkCollectionItemModel> matterItemLinks, FormFieldData fieldData, string parentCode)
        {
            // Siblings are visited by the rank of their form link. Items without a form link sort
            // first as -1, but they are then skipped.
            foreach (MatterFormItemLinkCollectionItemModel matterItemLink in matterItemLinks.OrderBy(x => x.FormItemLink != null ? x.FormItemLink.Rank : -1))
            {
                string code = parentCode;
                FormItemLinkCollectionItemModel formItemLink = matterItemLink.FormItemLink;

                // Items lacking a form link, its Link or the FormItem behind it are skipped along
                // with their children.
                if (formItemLink == null || formItemLink.Link == null)
                {
                    continue;
                }

                FormItem formItem = formItemLink.Link.FormItem;

                if (formItem == null)
                {
                    continue;
                }

                if (!string.IsNullOrEmpty(formItemLink.Code))
                {
                    foreach (string itemCode in formItemLink.Codes)
                    {
                        if (string.IsNullOrEmpty(itemCode))
                        {
                            continue;
                        }
                        // Unlike ApplyFormFieldData, every code is prefixed with the parent code
                        // here, even one that contains a dot.
                        code = string.IsNullOrEmpty(parentCode) ? "" : parentCode + ".";
                        code += itemCode;

                        string codeMustChange = code;

                        if (string.IsNullOrEmpty(parentCode) && formItemLink.Type == FormItemTypes.MultiChoice)
                        {
                            codeMustChange = code + ".UniqueId";
                        }
                        // Only items with a non-empty answer are written, and the value set is the
                        // item's Link, not the answer text.
                        if (!String.IsNullOrEmpty(matterItemLink.Answer))
                        {
                            fieldData.SetFieldValue(codeMustChange, matterItemLink.Link);
                        }
                    }
                }
                else
                {
                    // if the FormIem is a Note
                    if (formItemLink.IsNoteTransfer && !matterItemLink.AnswerIsEmpty())
                    {
                        fieldData.Notes.Add(string.Format("{0} : {1}", formItem.Label.Value, matterItemLink.FormatAnswer()));
                    }
                }

                if (matterItemLink.Childrens != null && matterItemLink.Childrens.Any())
                {
                    // When any child is marked for note transfer, the group is framed. A blank
                    // line goes before it if notes already exist, the label is added as a heading
                    // for a multiple choice, and a blank line goes after it if any notes exist.
                    // With notes [A : x] and a multiple choice Colour whose child gives Red : yes,
                    // the list becomes A : x, blank, Colour, Red : yes, blank.
                    bool anyNote = matterItemLink.Childrens.Any(x => x.FormItemLink != null && x.FormItemLink.IsNoteTransfer);

                    if (anyNote)
                    {
                        if (fieldData.Notes.Any())
                        {
                            fieldData.Notes.Add(string.Empty);
                        }

                        if (formItem.ItemType == FormItemTypes.MultiChoice)
                        {
                            fieldData.Notes.Add(formItem.Label.Value);
                        }
                    }

                    // Children get the code built for this item, or the parent's code if the item
                    // has no code.
                    GetFormFieldData(matterItemLink.Childrens, fieldData, code);

                    if (anyNote && fieldData.Notes.Any())
                    {
                        fieldData.Notes.Add(string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Formats the matter.
        /// </summary>
        /// <param name="matter">The matter.</param>
        /// <param name="isRepititive">if set to <c>true</c> [is repititive].</param>
        public string FormatMatterDescription(FormMatterModel matter, Boolean isRepititive = false)
        {
            // Formatting is left to BTFormData, using the matter taken from the given model.
            return BTFormData.FormatMatterDescription(matter.GetMatter(), isRepititive);
        }

        /// <summary>
        /// Récupère le item correspondant au code
        /// </summary>
        private MatterFormItemLinkCollectionItemModel GetLinkFromCode(string code, IEnumerable<MatterFormItemLinkCollectionItemModel> matterFormItemLinks)
        {
            MatterFormItemLinkCollectionItemModel wantedLink = null;

            foreach (MatterFormItemLinkCollectionItemModel matterFormItemLink in matterFormItemLinks)
            {
                FormItemLinkCollectionItemModel formItemLink = matterFormItemLink.FormItemLink;

                if (formItemLink != null)
                {
                    // A direct match at this level wins at once over any match deeper down.
                    if (formItemLink.Codes.Any(x => x.Equals(code, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        return matterFormItemLink;
                    }
                    else if (matterFormItemLink.Childrens != null && matterFormItemLink.Childrens.Any())
                    {
                        // For a dotted code whose first segment names this item, the rest is
                        // looked up among its children, e.g. Client.Name finds child Name under
                        // Client. If that fails, the search moves on to the next sibling without
                        // trying the full code below this item.
                        int iPoint = code.IndexOf('.');
                        if (iPoint != -1)
                        {
                            string prefix = code.Substring(0, iPoint);
                            if (formItemLink.Codes.Any(x => x.Equals(prefix, StringComparison.InvariantCultureIgnoreCase))
                                && code.Length > iPoint + 1)
                            {
                                wantedLink = GetLinkFromCode(code.Substring(iPoint + 1), matterFormItemLink.Childrens);

                                if (wantedLink != null)
                                {
                                    break;
                                }
                                else
                                {
                                    continue;
                                }

                            }
                        }

                        // Otherwise the full code is searched for among the children, so an item
                        // can be found by its own code at any depth.
                        wantedLink = GetLinkFromCode(code, matterFormItemLink.Childrens);
                        if (wantedLink != null)
                        {
                            break;
                        }
                    }
                }
            }
            return wantedLink;
        }
    }
}
