/*
 * An Expander that adds three dependency properties, Label, Toolbar and AlwaysVisibleContent, each
 * wrapped by a CLR property that only calls GetValue and SetValue. The class has no logic of its
 * own, so any display of these values has to come from a style or template applied to the control.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
  public class JCFormSectionControl : Expander
  {

    #region Dependency properties
    /// <summary>
    /// These are registered without metadata, so each defaults to null and a change invalidates no
    /// layout by itself.
    /// </summary>
    public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(JCFormSectionControl));
    public static readonly DependencyProperty ToolbarProperty = DependencyProperty.Register("Toolbar", typeof(FrameworkElement), typeof(JCFormSectionControl));
    public static readonly DependencyProperty AlwaysVisibleContentProperty = DependencyProperty.Register("AlwaysVisibleContent", typeof(FrameworkElement), typeof(JCFormSectionControl));
    #endregion

    public JCFormSectionControl()
    {
    }

    #region public Attribute
    public string Label
    {
      get
      {
        return (string)GetValue(LabelProperty);
      }
      set
      {
        SetValue(LabelProperty, value);
      }
    }
    public FrameworkElement Toolbar
    {
      get
      {
        return (FrameworkElement)GetValue(ToolbarProperty);
      }
      set
      {
        SetValue(ToolbarProperty, value);
      }
    }
    public FrameworkElement AlwaysVisibleContent
    {
      get
      {
        return (FrameworkElement)GetValue(AlwaysVisibleContentProperty);
      }
      set
      {
        SetValue(AlwaysVisibleContentProperty, value);
      }
    }
    #endregion
  }
}
