using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace OBVATO.Core.UI
{
	public class NamedRelayCommand : RelayCommand
	{
		/// <summary>
		/// Uses no extra predicate, feature 0, which skips the permission check, and action 1.
		/// </summary>
		public NamedRelayCommand(string name, Action<object> execute) : this(name, execute, null, 0, 1)
		{
		}

		public NamedRelayCommand(string name, Action<object> execute, Predicate<object> canExecute, int featureId = 0, int actionId = 1) : base(execute, x => CanExecuteFeature(x, canExecute, featureId, actionId))
		{
			this.Name = name;
		}

		/// <summary>
		/// The form callers use with the feature named the required right and the action the access
		/// attribute.
		/// </summary>
		public NamedRelayCommand(string name, Action<object> execute, int requiredRight, int accessAttribute) : this(name, execute, null, requiredRight, accessAttribute)
		{
		}

		/// <summary>
		/// Wraps an existing command; no feature permission is checked.
		/// </summary>
		public NamedRelayCommand(string name, ICommand command) : base(command.Execute, command.CanExecute)
		{
			this.Name = name;
		}

		/// <summary>
		/// The name of the command.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// The name of the associated resource that contains the command's icon.
		/// </summary>
		public string IconResourceKey { get; set; }

		// Other names callers give the feature and action arguments: none of them names a
		// feature, so the command checks no permission (feature 0) and the action stays 1.
		public const int ToLoginAccessMode = 0;
		public const int ToAccessMode = 1;
		public static class Types { public const int CloseWindow = 0; }
		public static class ActionPlacement { public const int Right = 1; }
		public static class IconType { public const int Document = 0; }
		public static class TextFlags { public const int Visible = 1; }
		public static class NamedRelayCommandVisibility { public const int Default = 0; }
		public static class NamedRelayCommandEnableMode { public const int Default = 1; }

		/// <summary>
		/// The permission check runs before the caller's predicate, so a denied feature disables
		/// the command whatever the predicate returns.
		/// </summary>
		static bool CanExecuteFeature(object parameter, Predicate<object> canExecute, int featureId, int actionId)
		{
			if (featureId != 0 && !Singleton<PermissionManager>.Instance.HasAccess(featureId, actionId, Singleton<Contexts>.Instance.CurrentContext))
			{
				return false;
			}

			return canExecute == null || canExecute(parameter);
		}
	}

	/// <summary>
	/// List of commands appropriate for building a menu or toolbar. Use IconResourceKey to specify a resource name for the associated icon.
	/// </summary>
	public class CommandList : List<ICommand>
	{
		public CommandList(string iconResourceKey)
		{
			IconResourceKey = iconResourceKey;
		}

		public object IconResourceKey { get; set; }
	}
}
