using OBVATO.Core.DataObjects;
using OBVATO.SYRANOR;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// One establishment of a Quebec incorporation; the REQBaseEtablishment validates itself.
    /// </summary>
    public class IncorporationQuebecEstablishmentModel : JCBaseModel, IValidationManager
    {
        public IncorporationQuebecEstablishmentModel(REQBaseEtablishment establishment)
        {
            Establishment = establishment;
        }

        public REQBaseEtablishment Establishment { get; private set; }

        /// <summary>
        /// Whether this is the principal establishment (one at most with a declaration).
        /// </summary>
        public bool IsPrincipal
        {
            get { return Establishment.IsPrincipal; }
            set
            {
                if (Establishment.IsPrincipal != value)
                {
                    Establishment.IsPrincipal = value;
                    NotifyPropertyChanged("IsPrincipal");
                }
            }
        }

        public ValidationManager ValidationManager
        {
            get { return Establishment.ValidationManager; }
        }

        public bool IsValid()
        {
            return Establishment.IsValid();
        }
    }
}
