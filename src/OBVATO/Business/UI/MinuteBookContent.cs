/*
 * Holds one document row for the contents list: the document, its classification item, and the
 * name, date and group label copied from them.
 */
using System;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.UI
{
    public class MinuteBookContent
    {
        public MinuteBookContent(JaltetroDoc doc, ClassificationItem classificationItem)
        {
            Doc = doc;
            EffectiveDate = doc.UserDefinedDate;
            Name = doc.Name;
            Item = classificationItem;
            // GroupName stays null unless the item has a positive Id and a non-null Value, so such
            // rows share one group.
            if (Item.Id > 0 && Item.Value != null)
            {
                GroupName = Item.Value.ToString();
            }
        }

        public JaltetroDoc Doc { get; set; }
        public ClassificationItem Item { get; set; }
        public string Name { get; set; }
        public DateTime? EffectiveDate { get; set; }
        public String GroupName { get; set; }
        public System.Windows.Style IconStyle { get; set; } 
    }
}
