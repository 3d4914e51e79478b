/*
 * Declares a control that adds nothing to its base beyond a parameterless constructor.
 */
using System.Windows;
using OBVATO.Core.Base;
using OBVATO.Utilities.BusinessObjects;

namespace OBVATO.Core.UI
{
    public class JCBusinessObjectContainerControl : JCCoreControl
    {
        public JCBusinessObjectContainerControl()
            :base() { }

    }
}
