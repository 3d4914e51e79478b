/*
 * Abstract base for document handling in the add-in. Derived classes supply Open, Save, SaveAs and
 * Load, and may override Print and SendAndSave, which do nothing here. The constructor stores the
 * add-in information and sets InitialFileType to an empty string.
 */
namespace OBVATO.Office.Addin
{    
    public abstract class DocumentManagement
    {
        protected AddinInformations AddinInfo{get;set;}
        
        public abstract void Open();
        public abstract void Save();
        public abstract void SaveAs();        
        public string InitialFileType { get; set; }

        public DocumentManagement(AddinInformations ai)
        {
            this.AddinInfo = ai;
            this.InitialFileType = string.Empty;
        }

        public virtual void Print() 
        {

        }

        public virtual void SendAndSave(bool notify = false)
        {

        }

        public abstract bool Load(string filename);
        
        public void SaveAs(string initialFilename, string initialPath = null)
        {
        }
    }
}
