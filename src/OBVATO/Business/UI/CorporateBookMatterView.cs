using OBVATO.Business.Model;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// The window of a corporate book (minute book) matter. It is the matter window of MatterView,
    /// whose sections already follow the matter's type: its reports section offers the minute
    /// book registers and share reports of the corporation the book is kept for.
    /// </summary>
    public class CorporateBookMatterView : MatterView
    {
        public CorporateBookMatterView(MatterModel matter, JCContainerManager containerManager = null)
            : base(matter, containerManager)
        {
            ModelUniqueTag = "CorporateBookMatterView";
        }
    }
}
