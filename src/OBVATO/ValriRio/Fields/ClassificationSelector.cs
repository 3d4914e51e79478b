/*
 * Builds a comma-separated text from the classification items linked to an object, keeping only
 * the items of the definition that the field option names. The constructor captures the links
 * once, and GetValue filters them by the prefixed key in
 * JDFieldOption.SelectedClassificationDefinition before passing the joined values to
 * info.GetResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.Filter;
using OBVATO.Core.DataObjects;
using OBVATO.Core.AccessControl;
using JDocNS = OBVATO.Core.DataObjects.JurisDocuments;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects.EntityDefinition;
using OBVATO.ValriRio.FieldOptions;
using OBVATO.Classes;

namespace OBVATO.ValriRio.Fields
{
    public class ClassificationSelector : IFieldFormatter
    {
        #region Constructors

        /// <summary>
        /// A null sequence becomes an empty list, and ToList copies the items, so GetValue never
        /// meets a null list.
        /// </summary>
        public ClassificationSelector(IEnumerable<ClassificationItemLink> cis)
        {
            if (cis != null)
                m_ClassificationItems = cis.ToList();
            else
                m_ClassificationItems = new List<ClassificationItemLink>();
        }

        #endregion



        #region Properties

        private List<ClassificationItemLink> m_ClassificationItems { get; set; }

        #endregion

        #region Methods

        public string GetValue(JDFieldOption info)
        {
            string result = "";
            if (m_ClassificationItems != null && m_ClassificationItems.Any() && !string.IsNullOrEmpty(info.SelectedClassificationDefinition))
            {
                IEnumerable<ClassificationItem> ci = null;
                // With "|#", the text after the prefix is compared with each item's
                // ClassificationDefId in string form. Any prefix other than the two tested here
                // leaves ci null, so the result stays empty.
                if (info.SelectedClassificationDefinition.StartsWith("|#"))
                {
                    string guid = info.SelectedClassificationDefinition.Substring(2);
                    ci = m_ClassificationItems.Select(x => x.ClassificationItem).Where(x => x.ClassificationDefId.ToString() == guid);
                }
                else if (info.SelectedClassificationDefinition.StartsWith("$#"))
                {
                    string sysid = info.SelectedClassificationDefinition.Substring(2);
                    // Items with no definition, or with a SystemId of zero or less, never match,
                    // so a "$#0" key yields nothing.
                    ci = m_ClassificationItems.Select(x => x.ClassificationItem).Where(x => x.Definition != null && x.Definition.SystemId > 0 && x.Definition.SystemId.ToString() == sysid);
                }

                if (ci != null && ci.Any())
                {
                    // Values are sorted as strings before joining, so items valued "B" and "A"
                    // give "A, B".
                    result = string.Join(", ", ci.Select(x => x.Value.ToString()).OrderBy(x => x));
                }
            }

            return info.GetResult(result);
        }

        #endregion
    }
}
