/*
 * Makes a button open and close its own ContextMenu when clicked, placing it just below the button
 * with the right edges lined up. The click handler is registered with handledEventsToo set to
 * true, so clicks that are already marked handled still toggle the menu. The handler is removed
 * again on detaching.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace OBVATO.Core.UI
{
    public class OpenMenuOnClickBehavior: Behavior<Button>
    { 

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(AssociatedObject_Click), true);
        }

        void AssociatedObject_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button != null && button.ContextMenu != null)
            {
                button.ContextMenu.PlacementTarget = button;
                button.ContextMenu.Placement = PlacementMode.Custom;
                button.ContextMenu.CustomPopupPlacementCallback = PopupPlacementCallback;

                // Toggles the menu, so a second click closes a menu that is already open.
                button.ContextMenu.IsOpen = !button.ContextMenu.IsOpen;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // A new delegate over the same instance method compares equal to the one added, so
            // this removes the earlier registration.
            AssociatedObject.RemoveHandler(ButtonBase.ClickEvent, new RoutedEventHandler(AssociatedObject_Click));
        }
        

        public static CustomPopupPlacementCallback PopupPlacementCallback
        {
            get
            {
                return new CustomPopupPlacementCallback(PlacePopup);
            }
        }

        public static CustomPopupPlacement[] PlacePopup(Size popupSize, Size targetSize, Point offset)
        {
            // Offsets are measured from the target's top-left corner. A 200-wide popup under an
            // 80-wide, 30-high button gets (-120, 30): its right edge lines up with the button's
            // right edge and its top edge sits at the button's bottom.
            double horizontalOffset = -popupSize.Width + targetSize.Width;
            double verticalOffset = targetSize.Height;

            CustomPopupPlacement placement1 = new CustomPopupPlacement(new Point(horizontalOffset, verticalOffset), PopupPrimaryAxis.Vertical);
            // Both placements use the same point and differ only in primary axis, which WPF uses
            // to decide how to shift the popup when it does not fit on screen.
            CustomPopupPlacement placement2 = new CustomPopupPlacement(new Point(horizontalOffset, verticalOffset), PopupPrimaryAxis.Horizontal);
  
            return new CustomPopupPlacement[2] { placement1, placement2 };
        }
    }
}
