/*
 * Generic selector model over searchable items: it holds a replaceable list and the current item,
 * and raises SelectedItemChanged on real changes. SetSelectedItem selects an item by code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeldaTix.Model.Searchable;
using WeldaTix.ViewModel;

namespace WeldaTix.ViewModel.UserControls
{
    /// <summary>
    /// Base viewmodel for a combobox-like selector over T.
    /// Emits SelectedItemChanged when the selection changes.
    /// </summary>
    public class ComboBoxViewModel<T> : ViewModelBase where T : ISearchable
    {
        public List<T> AllItems { get; } = new List<T>();

        private T _selectedItem = default!;
        public T SelectedItem
        {
            get => _selectedItem;
            set
            {
                // Setting an equal item does nothing and raises no event.
                if (EqualityComparer<T>.Default.Equals(_selectedItem, value))
                    return;

                _selectedItem = value;

                OnPropertyChanged(nameof(SelectedItem));
                OnPropertyChanged(nameof(HasIcon));

                SelectedItemChanged?.Invoke();
            }
        }

        public bool HasIcon => SelectedItem?.HasIcon == true;

        public event Action? SelectedItemChanged;

        /// <summary>
        /// Replaces the items and refreshes the list
        /// </summary>
        protected void RefreshItems(IEnumerable<T> items)
        {
            // Keeps the same list instance and leaves SelectedItem as it was.
            AllItems.Clear();
            AllItems.AddRange(items);

            OnPropertyChanged(nameof(AllItems));  // keep binding
        }

        public virtual void SetSelectedItem(string code)
        {
            // Matches codes ignoring case, so "fr" finds "FR". An unknown code leaves the
            // selection unchanged.
            var found = AllItems.FirstOrDefault(c =>
                string.Equals(c.Code, code, StringComparison.OrdinalIgnoreCase));

            if (found is not null)
                SelectedItem = found; // will raise SelectedItemChanged
        }
    }
}
