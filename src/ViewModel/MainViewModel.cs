using System.Reflection;
using System.Resources;

namespace WeldaTix.ViewModel
{
    /// <summary>
    /// Root view model of the main window: resources, shared palette, and the screens' view models.
    /// </summary>
    internal class MainViewModel : ViewModelBase
    {
        public ResourceManager RmReleve { get; }
        public ResourceManager RmRapport { get; }
        public ResourceManager RmRubban { get; }
        public MainWindow MainWindow { get; }
        public StatusBarViewModel StatusBarViewModel { get; }

        public MainViewModel(MainWindow mainWindow)
        {
            RmReleve = new ResourceManager("WeldaTix.Ressources.StringsReleve", Assembly.GetExecutingAssembly());
            RmRapport = new ResourceManager("WeldaTix.Ressources.StringsRapport", Assembly.GetExecutingAssembly());
            RmRubban = new ResourceManager("WeldaTix.Ressources.StringsRubban", Assembly.GetExecutingAssembly());
            MainWindow = mainWindow;
            StatusBarViewModel = new StatusBarViewModel(this);
        }
    }
}
