/*
 * Represents one classification item as a menu entry: its command raises SelectedSystemId with the
 * item, and its icon style comes from a shared resource dictionary.
 */
using System;
using System.Windows;
using System.Windows.Input;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;


namespace OBVATO.Business.UI
{
    public class MatterTypeMenuItemView
    {
        private ICommand m_SelectTypeCommand;

        public MatterTypeMenuItemView(ClassificationItem matterType)
        {
            MatterType = matterType;
        }
        public ClassificationItem MatterType { get; private set; }
        public ICommand SelectTypeCommand
        {
            get
            {
                if (m_SelectTypeCommand == null)
                {
                    // Built on first read and reused afterward; the handler ignores the command
                    // parameter and does nothing when no listener is attached.
                    m_SelectTypeCommand = new RelayCommand(x =>
                    {
                        if (SelectedSystemId != null)
                        {
                            SelectedSystemId(this, MatterType);
                        }
                    });
                }
                return m_SelectTypeCommand;
            }
        }
        public Style MatterIconStyle
        {
            get
            {
                // The as cast yields null when the MatterIcon entry is not a Style.
                return Singleton<JCCoreResource>.Instance.Dictionary["MatterIcon"] as Style;
            }
        }
        public event EventHandler<ClassificationItem> SelectedSystemId;
    }
}
