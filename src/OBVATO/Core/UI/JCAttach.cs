using System.Windows;
using System.Windows.Input;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Custom class to attach to control properties like Input Bindings.
	/// </summary>
	public class JCAttach
	{
		/// <summary>
		/// InputBindings Property
		/// </summary>
		public static readonly DependencyProperty InputBindingsProperty =
			DependencyProperty.RegisterAttached("InputBindings",
												typeof (InputBindingCollection),
												typeof (JCAttach),
												new FrameworkPropertyMetadata(
													new InputBindingCollection(),
													new PropertyChangedCallback(
														(sender, e) =>
														{
															// Only UIElements carry InputBindings; anything else
															// is ignored.
															var uiElement = sender as UIElement;
															if (uiElement == null) return;
															// Replaces rather than merges: bindings already on
															// the element are dropped before the new collection
															// is copied in.
															uiElement.InputBindings.Clear();
															uiElement.InputBindings.AddRange(
																(InputBindingCollection) e.NewValue);
														})));

		/// <summary>
		/// Gets the input bindings.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <returns>Input binding collection.</returns>
		public static InputBindingCollection GetInputBindings(UIElement element)
		{
			return (InputBindingCollection) element.GetValue(InputBindingsProperty);
		}

		/// <summary>
		/// Sets the input bindings.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="inputBindings">The input bindings.</param>
		public static void SetInputBindings(UIElement element, InputBindingCollection inputBindings)
		{
			element.SetValue(InputBindingsProperty, inputBindings);
		}
	}
}
