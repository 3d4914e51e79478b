using OBVATO.Core.DataObjects;
using OBVATO.SYRANOR;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// One annexe of an incorporation: its kind and the PDF file sent with the articles. A file
    /// that is named must exist, as its content is read when the annexes are sent.
    /// </summary>
    public class IncorporationAnnexeModel : ValidableObjectModel
    {
        public IncorporationAnnexeModel(JCCRACAnnexe annexe)
        {
            Annexe = annexe;
        }

        public JCCRACAnnexe Annexe { get; private set; }

        public SYRANORAnnexe AnnexeType
        {
            get { return Annexe.AnnexeType; }
        }

        public string File
        {
            get { return Annexe.File; }
            set
            {
                if (Annexe.File != value)
                {
                    Annexe.File = value;
                    NotifyPropertyChanged("File");
                }
            }
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register("File", ValidateFile);
        }

        private void ValidateFile(ValidationResult result)
        {
            if (!string.IsNullOrEmpty(File) && !System.IO.File.Exists(File))
                result.ErrorMessage = ModelStrings.ErrorFileNotFound;
        }
    }
}
