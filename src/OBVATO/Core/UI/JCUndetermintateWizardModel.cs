using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// A wizard whose steps are not known in advance (document generation asks its questions as it
	/// meets them). Start runs the work on a background thread behind a modal window that shows
	/// progress; the work shows a step on the UI thread (SetCurrentStep), waits there
	/// (WaitForNextStep) until the step's command goes on (ContinueNextStep), then runs on.
	/// Closing the window cancels: the waiting step ends and the work stops. A wizard made with
	/// canCancel false can't be closed by the user while its work runs.
	/// </summary>
	public class JCUndetermintateWizardModel : JCBaseModel
	{
		private readonly string m_Title;
		private readonly Style m_Icon;
		private JCEmptyWindow m_Window;
		private DispatcherFrame m_StepFrame;
		private FrameworkElement m_CurrentStep;
		private ICommand m_NextCommand;
		private string m_StepTitle;
		private string m_WizardLabel;
		private bool m_IsDone;
		private readonly bool m_CanCancel;

		public JCUndetermintateWizardModel(string title, Style icon = null, bool canCancel = true)
		{
			m_Title = title;
			m_Icon = icon;
			m_CanCancel = canCancel;
		}

		public string Title
		{
			get { return m_Title; }
		}

		/// <summary>
		/// The text shown above the current step (the question asked).
		/// </summary>
		public string WizardLabel
		{
			get { return m_WizardLabel; }
			set
			{
				if (m_WizardLabel != value)
				{
					m_WizardLabel = value;
					NotifyPropertyChanged(nameof(WizardLabel));
				}
			}
		}

		public string StepTitle
		{
			get { return m_StepTitle; }
			private set
			{
				m_StepTitle = value;
				NotifyPropertyChanged(nameof(StepTitle));
			}
		}

		/// <summary>
		/// The control of the step shown; null while the work runs.
		/// </summary>
		public FrameworkElement CurrentStep
		{
			get { return m_CurrentStep; }
			private set
			{
				m_CurrentStep = value;
				NotifyPropertyChanged(nameof(CurrentStep));
				NotifyPropertyChanged(nameof(IsInStep));
			}
		}

		/// <summary>
		/// The command of the step's Next button.
		/// </summary>
		public ICommand NextCommand
		{
			get { return m_NextCommand; }
			private set
			{
				m_NextCommand = value;
				NotifyPropertyChanged(nameof(NextCommand));
			}
		}

		public bool IsInStep
		{
			get { return m_CurrentStep != null; }
		}

		public bool IsCancelled { get; private set; }

		/// <summary>
		/// What stopped the work, if it failed.
		/// </summary>
		public Exception Error { get; private set; }

		/// <summary>
		/// Runs the work behind the wizard window and returns when it ends: true when it ran to
		/// its end, false when it was cancelled or failed (the failure is shown).
		/// </summary>
		public bool Start(Action work)
		{
			Dispatcher dispatcher = Singleton<JCUIDispatcher>.Instance.Current;
			IsCancelled = false;
			Error = null;
			m_IsDone = false;

			m_Window = new JCEmptyWindow
			{
				Title = m_Title,
				JCIconPath = m_Icon,
				SizeToContent = SizeToContent.WidthAndHeight,
				WindowStartupLocation = WindowStartupLocation.CenterScreen,
				DataContext = this,
				Content = BuildContent()
			};
			m_Window.Closing += Window_Closing;

			JCUIDispatcher.ExecuteTask(() =>
			{
				try
				{
					work();
				}
				catch (OperationCanceledException)
				{
					IsCancelled = true;
				}
				catch (Exception ex)
				{
					Error = ex;
				}
				finally
				{
					dispatcher.BeginInvoke(new Action(() =>
					{
						m_IsDone = true;
						m_Window.Close();
					}));
				}
			});
			m_Window.ShowDialog();
			m_Window = null;

			if (Error != null)
				JCMsgBox.ShowError(Error.Message, m_Title);
			return Error == null && !IsCancelled;
		}

		/// <summary>
		/// Shows a step (on the UI thread): its control, the command of its Next button and its
		/// title.
		/// </summary>
		public void SetCurrentStep(FrameworkElement control, ICommand nextCommand, string title = null)
		{
			StepTitle = title;
			NextCommand = nextCommand;
			CurrentStep = control;
			if (m_Window != null && !string.IsNullOrEmpty(title))
				m_Window.Title = string.IsNullOrEmpty(m_Title) ? title : m_Title + " - " + title;
		}

		/// <summary>
		/// Waits on the UI thread, the window still answering, until the step goes on; throws
		/// OperationCanceledException when the wizard was closed meanwhile, which stops the work.
		/// </summary>
		public void WaitForNextStep()
		{
			if (CurrentStep != null && !IsCancelled)
			{
				m_StepFrame = new DispatcherFrame();
				Dispatcher.PushFrame(m_StepFrame);
				m_StepFrame = null;
			}
			if (IsCancelled)
				throw new OperationCanceledException();
		}

		/// <summary>
		/// Ends the current step: the work waiting in WaitForNextStep runs on.
		/// </summary>
		public void ContinueNextStep()
		{
			CurrentStep = null;
			NextCommand = null;
			if (m_Window != null)
				m_Window.Title = m_Title;
			if (m_StepFrame != null)
				m_StepFrame.Continue = false;
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (!m_IsDone && !m_CanCancel)
			{
				// The work may not be cancelled: the window stays until it ends.
				e.Cancel = true;
			}
			else if (!m_IsDone)
			{
				// Closed by the user: the work is cancelled at its next step.
				IsCancelled = true;
				ContinueNextStep();
			}
		}

		private FrameworkElement BuildContent()
		{
			var panel = new DockPanel { Margin = new Thickness(10), MinWidth = 400, LastChildFill = true };

			var label = new TextBlock { Margin = new Thickness(0, 0, 0, 8), TextWrapping = TextWrapping.Wrap };
			label.SetBinding(TextBlock.TextProperty, new Binding(nameof(WizardLabel)));
			DockPanel.SetDock(label, Dock.Top);
			panel.Children.Add(label);

			var next = new Button { Content = UIStrings.ActionVerbContinue, IsDefault = true, MinWidth = 80, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
			next.SetBinding(Button.CommandProperty, new Binding(nameof(NextCommand)));
			next.SetBinding(UIElement.VisibilityProperty, new Binding(nameof(IsInStep)) { Converter = new BooleanToVisibilityConverter() });
			DockPanel.SetDock(next, Dock.Bottom);
			panel.Children.Add(next);

			var progress = new ProgressBar { IsIndeterminate = true, Height = 16 };
			progress.SetBinding(UIElement.VisibilityProperty, new Binding(nameof(IsInStep)) { Converter = new JCInverseBooleanToVisibilityConverter() });
			DockPanel.SetDock(progress, Dock.Top);
			panel.Children.Add(progress);

			var step = new ContentControl();
			step.SetBinding(ContentControl.ContentProperty, new Binding(nameof(CurrentStep)));
			panel.Children.Add(step);

			return panel;
		}
	}
}
