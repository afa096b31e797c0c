using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Resources;
using Infralution.Localization.Wpf;
using WeldaTix.Languages;
using WeldaTix.Model.Searchable;

namespace WeldaTix.ViewModel.UserControls
{
    /// <summary>
    /// Country picker: one item per ISO alpha-2 key of Languages/Countries, named in the UI culture
    /// and sorted by name. The Code is what the card's address stores.
    /// </summary>
    public class CountryComboBoxViewModel : ComboBoxViewModel<Country>
    {
        public CountryComboBoxViewModel()
        {
            LoadCountries();
            CultureManager.UICultureChanged += OnLanguageChanged;
        }

        private void OnLanguageChanged(object sender, EventArgs e)
        {
            // The names are read again and the chosen country is kept by its code.
            string code = SelectedItem?.Code;
            LoadCountries();
            if (code != null)
                SetSelectedItem(code);
        }

        private void LoadCountries()
        {
            // Keys from the neutral resources; each name through GetString, so a partial translation
            // falls back key by key.
            ResourceSet neutral = Countries.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, false);
            var countries = neutral.Cast<DictionaryEntry>()
                .Select(e => (string)e.Key)
                .Select(code => new Country
                {
                    Code = code,
                    Value = Countries.ResourceManager.GetString(code, Countries.Culture) ?? code,
                    Icon = null,
                    HasIcon = false
                })
                .OrderBy(c => c.Value, StringComparer.CurrentCulture);

            RefreshItems(countries.ToList());
        }
    }
}
