/*
 * Internal row description holding a name, a path string and a WPF value converter.
 */
using System.Windows.Data;

namespace WeldaTix.ViewModel
{
    internal struct ligneTableau
    {
        public string Nom;
        public string Path;
        public IValueConverter Converter;
    }
}
