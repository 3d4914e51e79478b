/*
 * A TreeView that adds a Retracted flag for its style to use, false unless set. The static
 * constructor makes it look up a default style keyed by its own type instead of the base TreeView
 * style.
 */
using System.Windows;

namespace OBVATO.Core.UI;

public  class JCNavigationTreeView : System.Windows.Controls.TreeView
{
    public static readonly DependencyProperty RetractedProperty = DependencyProperty.Register(
        nameof(Retracted),
        typeof(bool),
        typeof(JCNavigationTreeView));


    public bool Retracted
    {
        get => (bool)GetValue(RetractedProperty);
        set => SetValue(RetractedProperty, value);
    }
        
    static JCNavigationTreeView()
    {
        DefaultStyleKeyProperty.OverrideMetadata(
            typeof(JCNavigationTreeView),
            new FrameworkPropertyMetadata(typeof(JCNavigationTreeView))
        );
    }
}
