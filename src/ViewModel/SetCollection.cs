    /*
     * An observable collection that silently refuses duplicates, so each value appears at most
     * once.
     */
    using System;
    using System.Linq;
    using System.Collections.ObjectModel;

    namespace WeldaTix.ViewModel
    {
        [Serializable]
        public class SetCollection<T> : ObservableCollection<T>
        {
            protected override void InsertItem(int index, T item)
            {
                if (this.Contains(item))
                {
                    return;
                }

                base.InsertItem(index, item);
            }

            /// <summary>
            /// Replacing a slot is refused when the item already sits at another index; writing it
            /// back to its own index is allowed.
            /// </summary>
            protected override void SetItem(int index, T item)
            {
                int i = this.IndexOf(item);
                if (i >= 0 && i != index)
                {
                    return;
                }

                base.SetItem(index, item);
            }
        }
    }
