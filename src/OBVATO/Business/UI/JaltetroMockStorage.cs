using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System.Windows;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// A JaltetroPhysicalStorage with no mapping, so deletes go to the "_Corbeille" folder.
    /// </summary>
    public class JaltetroMockStorage : JaltetroPhysicalStorage
    {
        public JaltetroMockStorage(string name, BusinessObject parent, string basePath) : base(name, parent, basePath,null)
        {
        }
    }
}
