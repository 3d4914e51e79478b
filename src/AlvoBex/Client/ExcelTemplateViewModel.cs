/*
 * Excel template record with classification links; Copy builds a fresh template from this one.
 */
using OBVATO.Utilities;

namespace AlvoBex.Client
{
    public class ExcelTemplateViewModel : JCBaseModel
    {

        public ExcelTemplateViewModel()
        {
            // Initialized here so Copy can loop over it without a null check.
            Classifications = new ObservableItemCollection<ClassificationItemLinkViewModel>();
        }

        public int Id { get; set; }
                
        public string Name { get; set; }
        
        public string Description { get; set; }
        
        public int DataType { get; set; }
        
        public string FilePath { get; set; }
        
        public int CopyOf { get; set; }

        public ObservableItemCollection<ClassificationItemLinkViewModel> Classifications { get; set; }

        /// <summary>
        /// Copies Name, Description and DataType, sets CopyOf to this Id and copies each
        /// classification link through its own Copy; Id and FilePath stay unset.
        /// </summary>
        public virtual ExcelTemplateViewModel Copy()
        {
            var copy = new ExcelTemplateViewModel();
            copy.Name = Name;
            copy.Description = Description;
            copy.DataType = DataType;
            copy.CopyOf = Id;
            foreach (var cl in Classifications)
            {
                copy.Classifications.Add(cl.Copy());
            }
            return copy;
        }
    }    
}
