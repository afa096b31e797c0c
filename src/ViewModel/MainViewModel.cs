using System;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Extensions.DependencyInjection;
using WeldaTix.ApplicationLayer.UseCases;
using WeldaTix.Model.Images;
using WeldaTix.Model.Utilities;
using WeldaTix.Services;
using WeldaTix.View.CardView;
using WeldaTix.ViewModel.Card;
using WeldaTix.ViewModel.History;
using WeldaTix.ViewModel.Releve.ImagesViewModel;
using WeldaTix.ViewModel.Souscription;

namespace WeldaTix.ViewModel
{
    /// <summary>
    /// Root view model of the main window: resources, shared palette, the reading and report
    /// screens, and the account screens.
    /// </summary>
    internal class MainViewModel : ViewModelBase
    {
        #region *********************************************************  VARIABLE MEMBRE  *********************************************************

        private readonly ICardStoreManager cardStoreManager;
        private readonly IActiveCardManager activeCardManager;
        private readonly IUserInteraction userInteraction;
        private readonly IOTPVerificationUseCase otpVerificationUseCase;

        private MainSouscriptionViewModel mainSouscriptionViewModel;
        private MainHistoryViewModel mainHistoryViewModel;

        #endregion

        #region *********************************************************  PROPRIETE  *********************************************************

        public ResourceManager RmReleve { get; }
        public ResourceManager RmRapport { get; }
        public ResourceManager RmRubban { get; }
        public Palette Palette { get; }
        public MainWindow MainWindow { get; }
        public StatusBarViewModel StatusBarViewModel { get; }
        public RelViewModel RelViewModel { get; }
        public RapViewModel RapViewModel { get; }

        public ICommand OuvrirCarteActivationCommand { get; }
        public ICommand OuvrirSouscriptionCommand { get; }
        public ICommand OuvrirHistoriqueCommand { get; }

        #endregion

        #region *********************************************************  CONSTRUCTEUR  *********************************************************

        /// <summary>
        /// The window's named elements must exist: every sub view model hooks them in its constructor.
        /// </summary>
        public MainViewModel(MainWindow mainWindow)
        {
            RmReleve = new ResourceManager("WeldaTix.Ressources.StringsReleve", Assembly.GetExecutingAssembly());
            RmRapport = new ResourceManager("WeldaTix.Ressources.StringsRapport", Assembly.GetExecutingAssembly());
            RmRubban = new ResourceManager("WeldaTix.Ressources.StringsRubban", Assembly.GetExecutingAssembly());
            Palette = new Palette();
            MainWindow = mainWindow;
            StatusBarViewModel = new StatusBarViewModel(this);

            cardStoreManager = App.Services.GetRequiredService<ICardStoreManager>();
            activeCardManager = App.Services.GetRequiredService<IActiveCardManager>();
            userInteraction = App.Services.GetRequiredService<IUserInteraction>();
            otpVerificationUseCase = App.Services.GetRequiredService<IOTPVerificationUseCase>();

            RelViewModel = new RelViewModel(this);
            // Assigned only once built: the templates view model skips its work while this is null.
            RapViewModel = new RapViewModel(this, cardStoreManager, activeCardManager, userInteraction);
            OnPropertyChanged(nameof(RapViewModel));
            RapViewModel.RessourceTabViewModel.OuvrirCarteActivation += OpenCarteActivation;
            MainWindow.Rubban.Ribbon.SelectionChanged += ChangementOngletRuban;

            OuvrirCarteActivationCommand = new RelayCommand(OpenCarteActivation);
            OuvrirSouscriptionCommand = new RelayCommand(OuvrirSouscription);
            OuvrirHistoriqueCommand = new RelayCommand(OuvrirHistorique);
        }

        #endregion

        #region *********************************************************  METHODE  *********************************************************

        /// <summary>
        /// Name of the Word templates' folder for the current culture.
        /// </summary>
        public string GetCurrentInvariantCulture()
        {
            return RmRapport.GetString("localisationTemplate");
        }

        /// <summary>
        /// Shows the reading screen and its ribbon tab; the report stays laid out, hidden.
        /// </summary>
        public void DoOuvrirModeReleveCommand()
        {
            MainWindow.Releve.Visibility = Visibility.Visible;
            MainWindow.Rapport.Visibility = Visibility.Hidden;
            MainWindow.Rubban.Ribbon.SelectedIndex = 0;
        }

        /// <summary>
        /// Shows the report screen; the reading stays laid out, hidden.
        /// </summary>
        public void DoOuvrirModeRapportCommand()
        {
            MainWindow.Rapport.Visibility = Visibility.Visible;
            MainWindow.Releve.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The ribbon's tab picks the screen: the reading tab shows Releve, the report tab Rapport.
        /// Selections of the ribbon's inner lists bubble here too and are ignored.
        /// </summary>
        private void ChangementOngletRuban(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource != MainWindow.Rubban.Ribbon)
                return;
            if (MainWindow.Rubban.Ribbon.SelectedItem == MainWindow.Rubban.OngletRapport)
                DoOuvrirModeRapportCommand();
            else if (MainWindow.Rubban.Ribbon.SelectedIndex == 0)
                DoOuvrirModeReleveCommand();
        }

        public void ScreenshotImagesIR(ImageIRViewModel imageIRViewModel)
        {
            imageIRViewModel.ScreenshotImagesIR();
        }

        /// <summary>
        /// Pushes a text set in code to its binding's source.
        /// </summary>
        public void DoUpdateSourceBinding(TextBox champ)
        {
            champ.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
        }

        /// <summary>
        /// Opens a new card wizard over the main window, until it asks to close.
        /// </summary>
        public void OpenCarteActivation()
        {
            var mainCardViewModel = new MainCardViewModel(this, cardStoreManager, activeCardManager, userInteraction, otpVerificationUseCase);
            var window = new Window
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                AllowsTransparency = true,
                ShowInTaskbar = false,
                Background = Brushes.Transparent,
                Owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? MainWindow,
                Width = MainWindow.ActualWidth,
                Height = MainWindow.ActualHeight,
                Content = new Grid
                {
                    Background = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0)),
                    Children = { new MainCardView { DataContext = mainCardViewModel } }
                }
            };
            mainCardViewModel.OnRequestClose += (s, e) => window.Close();
            window.Closed += (s, e) =>
            {
                MainWindow.Activate();
                MainWindow.Focus();
            };
            window.ShowDialog();
        }

        private void OuvrirSouscription()
        {
            mainSouscriptionViewModel ??= new MainSouscriptionViewModel(cardStoreManager, activeCardManager, otpVerificationUseCase, userInteraction);
            userInteraction.ShowPopup(mainSouscriptionViewModel);
        }

        private void OuvrirHistorique()
        {
            mainHistoryViewModel ??= new MainHistoryViewModel(cardStoreManager, activeCardManager, userInteraction);
            // ShowPopup blocks: the load is started before and goes on while the dialog is open.
            _ = mainHistoryViewModel.LoadHistory();
            userInteraction.ShowPopup(mainHistoryViewModel);
        }

        #endregion
    }
}
