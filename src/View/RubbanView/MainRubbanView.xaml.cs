using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using WeldaTix.Model;
using WeldaTix.ViewModel;
using WeldaTix.ViewModel.Converter;

namespace WeldaTix.View.RubbanView
{
    /// <summary>
    /// Ribbon of the main window: the reading tab, the report tab and the account entries.
    /// </summary>
    public partial class MainRubbanView : UserControl
    {
        /// <summary>
        /// The unit lists show the ribbon strings; the converters read a label back into its unit.
        /// </summary>
        private ResourceManager _rmRubban = new ResourceManager("WeldaTix.Ressources.StringsRubban", Assembly.GetExecutingAssembly());
        private TemperatureUnitEnumConverter temperatureUnitEnumConverter = new TemperatureUnitEnumConverter();
        private DistanceUnitEnumConverter distanceUnitEnumConverter = new DistanceUnitEnumConverter();

        public MainRubbanView()
        {
            InitializeComponent();

            ListeUnitesTemperature.ItemsSource = new[] { _rmRubban.GetString("Celsius"), _rmRubban.GetString("Fahrenheit"), _rmRubban.GetString("Kelvin") };
            ListeUnitesDistance.ItemsSource = new[] { _rmRubban.GetString("Mètre"), _rmRubban.GetString("Foot") };
            // The application's defaults (C, M) are selected before the handlers can reach a view model.
            UniteTemperature.SelectedItem = _rmRubban.GetString("Celsius");
            UniteDistance.SelectedItem = _rmRubban.GetString("Mètre");
        }

        /// <summary>
        /// Sets App.TemperatureUnit from the chosen label, then refreshes the open windows.
        /// </summary>
        private void ChangerUniteTemperature(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ((App)Application.Current).TemperatureUnit = (TemperatureUnitEnum)temperatureUnitEnumConverter.Convert(e.NewValue, typeof(TemperatureUnitEnum), null, CultureInfo.CurrentUICulture);
            (DataContext as MainViewModel)?.RelViewModel.UniteTemperatureMiseAJours();
        }

        /// <summary>
        /// Sets App.LengthUnit from the chosen label, then refreshes the open windows.
        /// </summary>
        private void ChangerUniteDistance(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ((App)Application.Current).LengthUnit = (LengthUnitEnum)distanceUnitEnumConverter.Convert(e.NewValue, typeof(LengthUnitEnum), null, CultureInfo.CurrentUICulture);
            (DataContext as MainViewModel)?.RelViewModel.UniteDistanceMiseAJours();
        }
    }
}
