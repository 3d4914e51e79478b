using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
	/// <summary>
	///     A base class for controls as we need them to have IsReadOnly as an extended property.
	/// </summary>
	public class JCCoreControl : ContentControl
	{
		public JCCoreControl()
		{
		}

		/// <summary>
		/// Subclasses may return their own dictionary. The default is the shared global one.
		/// </summary>
		protected virtual ResourceDictionary GetResourceDictionary()
		{
			return ResourceDictionary;
		}

		#region Helper Methods

		/// <summary>
		///     Composes the unique tags of this control and its visual parent controls, so the cursor can be moved to
		///     that same control across program runs. Controls without a unique tag are skipped.
		/// </summary>
		/// <returns>The unique tags, starting with this control.</returns>
		public IList<String> GetControlUniqueTagHierarchy()
		{
			List<string> ret = new List<String>();
			// The walk starts at this control, so tags run from this control outward. For example,
			// this control tagged A, a parent with no tag and a grandparent tagged C give [A, C].
			IList<Control> hierarchy = GetControlHierarchy();
			foreach (var ctrl in hierarchy)
			{
				var ctrlTag = ctrl.GetControlUniqueTag();
				if (!String.IsNullOrEmpty(ctrlTag))
				{
					ret.Add(ctrlTag);
				}
			}
			return ret;
		}

		public IList<Control> GetControlHierarchy()
		{
			List<Control> hierarchy = new List<Control>();
			Control ctrl = this;
			// The loop stops at the first ancestor with no Control visual parent. The list always
			// holds at least this control.
			while (ctrl != null)
			{
				hierarchy.Add(ctrl);
				ctrl = ctrl.GetVisualParent<Control>();
			}
			return hierarchy;
		}
		#endregion

		/// <summary>
		///     Gets the global resource dictionary for the OBVATO controls
		/// </summary>
		public static ResourceDictionary ResourceDictionary
		{
			get { return Singleton<JCCoreResource>.Instance.Dictionary; }
		}

		#region IsReadOnly Propert and Events 

		/// <summary>
		/// Registered as attached with Inherits, so setting IsReadOnly on a container reaches its
		/// descendants. This fires on each JCCoreControl whose inherited value changes.
		/// </summary>
		private static void IsReadOnlyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as JCCoreControl;
			// IsReadOnly is attached, so any element can carry it. Only JCCoreControl instances
			// get the virtual callback.
			control?.OnIsReadOnlyPropertyChanged(d, e);
		}

		protected virtual void OnIsReadOnlyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		/// <summary>
		///     Gets or sets value of IsReadOnly property of JCCoreControl.
		/// </summary>
		public bool IsReadOnly
		{
			get { return (bool)GetValue(IsReadOnlyProperty); }
			set { SetValue(IsReadOnlyProperty, value); }
		}

		/// <summary>
		///     Identifies the IsReadOnly dependency property.
		/// </summary>
		public static readonly DependencyProperty IsReadOnlyProperty =
			DependencyProperty.RegisterAttached("IsReadOnly",
				typeof(bool),
				typeof(JCCoreControl),
				new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits, IsReadOnlyPropertyChanged));
		
		#endregion
		

	}
}
