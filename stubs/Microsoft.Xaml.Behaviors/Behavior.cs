// Stand-in for the Microsoft.Xaml.Behaviors library, written from the program's calls (the behaviours
// of ViewModel/Behaviors derive from Behavior<T>): behaviours attached to an element.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>An object that hooks itself to one element (behaviour, trigger, action).</summary>
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }

        void Attach(DependencyObject dependencyObject);

        void Detach();
    }

    /// <summary>
    /// Base of behaviours. A Freezable, so that bindings set on a behaviour's own properties in XAML see
    /// the DataContext of the element it is attached to.
    /// </summary>
    public abstract class Behavior : Freezable, IAttachedObject
    {
        private DependencyObject associatedObject;

        protected DependencyObject AssociatedObject => associatedObject;

        DependencyObject IAttachedObject.AssociatedObject => associatedObject;

        public void Attach(DependencyObject dependencyObject)
        {
            associatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            associatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>A behaviour for elements of type T: OnAttached runs once AssociatedObject is the element.</summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>
    /// Collection of attached objects of one element: each item added is attached to the element, each item
    /// removed is detached.
    /// </summary>
    public abstract class AttachableCollection<T> : FreezableCollection<T> where T : DependencyObject, IAttachedObject
    {
        private readonly List<T> attaches = new List<T>();
        private DependencyObject associatedObject;

        protected AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += (s, e) => Synchroniser();
        }

        public DependencyObject AssociatedObject => associatedObject;

        public void Attach(DependencyObject dependencyObject)
        {
            associatedObject = dependencyObject;
            Synchroniser();
        }

        public void Detach()
        {
            associatedObject = null;
            Synchroniser();
        }

        private void Synchroniser()
        {
            foreach (T item in attaches.Where(item => associatedObject == null || !Contains(item)).ToList())
            {
                item.Detach();
                attaches.Remove(item);
            }
            if (associatedObject == null)
            {
                return;
            }
            foreach (T item in this.Where(item => !attaches.Contains(item)).ToList())
            {
                attaches.Add(item);
                item.Attach(associatedObject);
            }
        }
    }

    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }
    }
}
