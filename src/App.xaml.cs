using System;
using System.Globalization;
using System.IO;
using System.Windows;
using Infralution.Localization.Wpf;
using Microsoft.Extensions.DependencyInjection;
using WeldaTix.Model;
using WeldaTix.Model.Card;
using WeldaTix.Model.Utilities;
using WeldaTix.Services;
using WeldaTix.ViewModel;
using WeldaTix.ViewModel.PopupDialogs;

namespace WeldaTix
{
    /// <summary>
    /// Start of the program: culture, data folder, services, then the main window and its view model.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Services of the web API, the active card and the dialogs.
        /// </summary>
        public static IServiceProvider Services { get; private set; }

        /// <summary>
        /// Folder of the program's data files; its path ends with a separator.
        /// </summary>
        public static Uri DataDirectory { get; private set; }

        public TemperatureUnitEnum TemperatureUnit { get; set; } = TemperatureUnitEnum.C;

        public LengthUnitEnum LengthUnit { get; set; } = LengthUnitEnum.M;

        /// <summary>
        /// Name of the UI culture in use, copied by the report threads.
        /// </summary>
        public string CultureCurrent { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            CultureManager.UICulture = CultureInfo.CurrentUICulture;
            CultureCurrent = CultureManager.UICulture.Name;

            Directory.CreateDirectory(Paths.DataDirectory);
            DataDirectory = new Uri(Paths.DataDirectory + Path.DirectorySeparatorChar);

            Services = new ServiceCollection().AddApplicationServices().BuildServiceProvider();

            // The dialogs' service takes the main window when first resolved: the window comes first.
            var window = new MainWindow();
            MainWindow = window;
            var mainViewModel = new MainViewModel(window);
            window.DataContext = mainViewModel;
            window.ContentRendered += (s, args) => AfficherAvisDemarrage(mainViewModel);
            window.Show();
        }

        /// <summary>
        /// Start-up notice, unless the user asked not to see it again.
        /// </summary>
        private static void AfficherAvisDemarrage(MainViewModel mainViewModel)
        {
            if (WeldaTix.Properties.Settings.Default.DoNotShowStartUpPopup)
                return;

            var avis = new StartUpPopViewModel(new PopupText(Languages.Resources.StartUpTitle, Languages.Resources.StartupDesc,
                                                             Languages.Resources.Later, Languages.Resources.TryNow));
            avis.OnRequestGoNow += mainViewModel.OpenCarteActivation;
            Services.GetRequiredService<IUserInteraction>().ShowPopup(avis);
        }
    }
}
