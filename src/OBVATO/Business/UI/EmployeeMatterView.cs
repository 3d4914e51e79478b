using OBVATO.Business.Model;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// The window of an employee's matter (MatterTypeSystemIds.Employee). It is the matter window of
    /// MatterView, whose sections already follow the matter's type: an employee matter has no
    /// reports and no parameters section.
    /// </summary>
    public class EmployeeMatterView : MatterView
    {
        public EmployeeMatterView(EmployeeMatterModel matter, JCContainerManager containerManager = null)
            : base(matter, containerManager)
        {
            ModelUniqueTag = "EmployeeMatterView";
        }
    }
}
