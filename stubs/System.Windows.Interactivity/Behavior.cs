// Stand-in for System.Windows.Interactivity.Behavior and Behavior<T> (Blend SDK, not served): a piece of
// behaviour attached to one element. Attach sets AssociatedObject and calls OnAttached; Detach calls
// OnDetaching and clears it.
using System;
using System.Windows;

namespace System.Windows.Interactivity
{
    public abstract class Behavior : DependencyObject
    {
        private DependencyObject m_AssociatedObject;

        internal Behavior(Type associatedType)
        {
            AssociatedType = associatedType;
        }

        /// <summary>The type of element this behavior can be attached to.</summary>
        protected Type AssociatedType { get; private set; }

        protected DependencyObject AssociatedObject
        {
            get { return m_AssociatedObject; }
        }

        public void Attach(DependencyObject dependencyObject)
        {
            if (ReferenceEquals(dependencyObject, m_AssociatedObject))
                return;
            if (m_AssociatedObject != null)
                throw new InvalidOperationException("The behavior is already attached to another element.");
            if (dependencyObject != null && !AssociatedType.IsInstanceOfType(dependencyObject))
                throw new InvalidOperationException("The behavior can only be attached to a " + AssociatedType.Name + ".");
            m_AssociatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            if (m_AssociatedObject == null)
                return;
            OnDetaching();
            m_AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T))
        {
        }

        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }
}
