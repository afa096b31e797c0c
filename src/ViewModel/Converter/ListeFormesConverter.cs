namespace WeldaTix.ViewModel.Converter
{
    using WeldaTix.ViewModel.Releve.FormesViewModel;
    using System;
    using System.Collections.ObjectModel;
    using System.Windows.Data;
    using System.Globalization;

    /// <summary>
    /// Converter ajoutant les formes de la liste des formes à celle des histogramme uniquement si elles n'y sont pas présente pour les
    /// histogrammes.
    /// </summary>
    internal class ListeFormesConverter : IMultiValueConverter
    {
        /// <summary>
        /// values[0] is the full shape list and values[1] holds the shapes already shown in
        /// histograms.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // On récupère les valeurs.
            ObservableCollection<FormeViewModel> listeFormes = values[0] as ObservableCollection<FormeViewModel>;
            ObservableCollection<FormeViewModel> listeFormesHistogrammes = values[1] as ObservableCollection<FormeViewModel>;

            // With no shape list, null is returned.
            if (listeFormes != null)
            {
                // With no histogram list, the full shape list is returned unfiltered, including
                // shapes that are neither surfaces nor polylines.
                if (listeFormesHistogrammes != null)
                {
                    // Nouvelle liste (retournée).
                    ObservableCollection<FormeViewModel> nouvelleListe = new ObservableCollection<FormeViewModel>();

                    // Only surfaces and polylines can be offered. Other shape types never appear
                    // in the new list.
                    foreach (FormeViewModel item in listeFormes)
                    {
                        // Pour chaque élément de la liste.
                        if (item is SurfaceViewModel || item is PolylineViewModel)
                        {
                            // Contains relies on the shapes' equality, so a shape is skipped when
                            // it equals an entry of the histogram list.
                            if (!listeFormesHistogrammes.Contains(item))
                            { // On ajoute dans la liste à retourner si elle n'est pas dans la liste des formes dans les histogrammes.
                                nouvelleListe.Add(item);
                            }
                        }

                    }

                    // On retourne la nouvelle liste de formes.
                    return nouvelleListe;
                }
                // On retourne la list de formes.
                return listeFormes;
            }

            // On retourne null par défaut.
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
