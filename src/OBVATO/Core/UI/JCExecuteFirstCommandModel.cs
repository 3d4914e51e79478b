/*
 * Provides a toolbar button whose command walks a JCContainerManager back through its content
 * history to the first content, and is enabled only while that manager reports more than one
 * content in history.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// 
	/// </summary>
	public class JCExecuteFirstCommandModel : JCBaseModel, IJCToolbarItem, IJCExecutableItem
	{
		private JCContainerManager m_ContainerManager;

		public JCExecuteFirstCommandModel(JCContainerManager containerManager)
		{
			m_ContainerManager = containerManager;
			// DoCommand must be set before GetDashboardButtonControl runs, because the button
			// takes the command when it is created.
			DoCommand = new RelayCommand(x => Do(x), x => CanDo(x));

			this.ToolBarItemControl = GetDashboardButtonControl();
		}

		private void Do(object parameter)
		{
			// Steps back until only the first content remains, or until a PreviewPreviousContent
			// handler cancels a step and the same content stays on top.
			while(m_ContainerManager.HasPreviousContent())
			{
				FrameworkElement content = m_ContainerManager.CurrentContent;
				m_ContainerManager.PreviousContent();
				// Without this check a cancelled step would repeat forever, since
				// HasPreviousContent stays true.
				if (m_ContainerManager.CurrentContent == content)
					break;
			}
		}

		private bool CanDo(object parameter)
		{
			return m_ContainerManager.HasPreviousContent();
		}

		public ICommand DoCommand { get; set; }

		public FrameworkElement ToolBarItemControl { get; set; }

		protected virtual FrameworkElement GetDashboardButtonControl()
		{
			return new JCButton
						{
							ToolTip = UIStrings.ToolTipShowTileMenu,
							Command = DoCommand,
							Style = JCCoreControl.ResourceDictionary["TilesButton"] as Style
						};
		}
	}
}
