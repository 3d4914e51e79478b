// Stand-in for System.Windows.Interactivity.Interaction and BehaviorCollection (Blend SDK, not served): each
// element's behaviors, attached to it as they are added and detached as they are removed.
using System.Collections.ObjectModel;

namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        /// <summary>The element's behaviors; the collection is created on first use.</summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }

    public sealed class BehaviorCollection : Collection<Behavior>
    {
        private readonly DependencyObject m_Owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            m_Owner = owner;
        }

        protected override void InsertItem(int index, Behavior item)
        {
            base.InsertItem(index, item);
            item.Attach(m_Owner);
        }

        protected override void SetItem(int index, Behavior item)
        {
            this[index].Detach();
            base.SetItem(index, item);
            item.Attach(m_Owner);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Detach();
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var behavior in this)
                behavior.Detach();
            base.ClearItems();
        }
    }
}
