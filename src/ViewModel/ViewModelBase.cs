using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;

namespace WeldaTix.ViewModel
{
    /// <summary>
    /// Base of every view model: change notification, and the DataAnnotations errors of each
    /// property, kept for the views through INotifyDataErrorInfo.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        private readonly Dictionary<string, List<string>> erreurs = new Dictionary<string, List<string>>();

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors => erreurs.Count > 0;

        /// <summary>
        /// An empty name notifies every property.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Runs the property's validation attributes on the value and keeps their messages.
        /// </summary>
        protected void Validate(string propertyName, object value)
        {
            var resultats = new List<ValidationResult>();
            Validator.TryValidateProperty(value, new ValidationContext(this) { MemberName = propertyName }, resultats);

            if (resultats.Count > 0)
                erreurs[propertyName] = resultats.Select(r => r.ErrorMessage).ToList();
            else
                erreurs.Remove(propertyName);

            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        public IEnumerable GetErrors(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
                return erreurs.Values.SelectMany(e => e).ToList();
            return erreurs.TryGetValue(propertyName, out var liste) ? liste : null;
        }
    }
}
