/*
 * Code-behind for a string-list editing control that loads its XAML content in the constructor and
 * adds no members of its own.
 */
using System.Windows;
using System.Windows.Controls;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Logique d'interaction pour JCStringListEditControl.xaml
    /// </summary>
    public partial class JCStringListEditControl : JCCoreControl
    {
        #region LIFE CYCLE
        public JCStringListEditControl()
        {
            InitializeComponent();
        }
        #endregion
    }
}
