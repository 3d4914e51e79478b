using System;
using System.Windows.Input;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// A command that runs the given action; it can execute when its predicate, if any, says so.
	/// WPF asks it again whenever the CommandManager suggests a requery.
	/// </summary>
	public class RelayCommand : ICommand
	{
		private readonly Action<object> m_Execute;
		private readonly Predicate<object> m_CanExecute;

		public RelayCommand(Action<object> execute) : this(execute, null)
		{
		}

		public RelayCommand(Action<object> execute, Predicate<object> canExecute)
		{
			if (execute == null)
				throw new ArgumentNullException("execute");

			m_Execute = execute;
			m_CanExecute = canExecute;
		}

		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public bool CanExecute(object parameter)
		{
			return m_CanExecute == null || m_CanExecute(parameter);
		}

		public void Execute(object parameter)
		{
			m_Execute(parameter);
		}

		/// <summary>
		/// Where a command is offered (a list of items); callers give it as the feature of a
		/// NamedRelayCommand, which then checks no permission.
		/// </summary>
		public static class RoutedCommandLocation
		{
			public const int ItemList = 0;
		}
	}
}
