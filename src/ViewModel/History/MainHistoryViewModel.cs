/*
 * Runs a dialog that shows the analysis history by wrapping an AnalysisHistoryViewModel. The
 * constructor builds that child from the passed card manager and user interaction plus two
 * services taken from the global App.Services container. LoadHistory only forwards to the child.
 * Close resets the child's hover, display items and loading token before the dialog itself closes.
 * A handler on the static culture-change event refreshes the localized strings held in the fields.
 */
using WeldaTix.Model.Analysis;
using WeldaTix.Services;
using Infralution.Localization.Wpf;
using System;
using System.Windows.Input;
using WeldaTix.ViewModel.PopupDialogs;
using WeldaTix.ViewModel;
using Microsoft.Extensions.DependencyInjection;
using WeldaTix;
using WeldaTix.Model.Utilities;
using System.Threading.Tasks;
using LanguageResources=WeldaTix.Languages.Resources;
using WeldaTix.Services.ImageLoader;

namespace WeldaTix.ViewModel.History
{
    public class MainHistoryViewModel: DialogViewModel
    {


        private AnalysisHistoryViewModel analysisHistoryViewModel;

        public AnalysisHistoryViewModel AnalysisHistoryViewModel
        {
            get { return analysisHistoryViewModel; }
            set
            {
                analysisHistoryViewModel = value;
                OnPropertyChanged(nameof(AnalysisHistoryViewModel));
            }
        }

        private string cancel;
        private string continueAction;

        private string cardRegisteredTitle;
        private string cardRegisteredDescription;

        public ICommand CloseCommand { get; }

        public MainHistoryViewModel(ICardStoreManager cardStore, IActiveCardManager activeCardManager, IUserInteraction userInteraction)
        {          
           // These two dependencies come from the application-wide container rather than the
           // constructor; GetRequiredService throws if either is not registered.
           var analysisHistoryService= App.Services.GetRequiredService<IAnalisisHistoryService>();
           var imgLoader= App.Services.GetRequiredService<IImageLoader>();
           this.AnalysisHistoryViewModel =
                 new AnalysisHistoryViewModel(activeCardManager, analysisHistoryService, imgLoader,userInteraction);

            CloseCommand = new RelayCommand(Close);
            // The static event keeps a reference to this instance for as long as the subscription
            // lasts; the string fields are filled only when this event fires.
            CultureManager.UICultureChanged += OnLanguageChanged;
        }

        private void OnLanguageChanged(object sender, EventArgs e)
        {
            UpdateResourceStrings();
        }

        private void UpdateResourceStrings()
        {
            cancel = LanguageResources.Cancel;
            continueAction = LanguageResources.Continue;

            cardRegisteredTitle = LanguageResources.CardRegisteredTitle;
            cardRegisteredDescription = LanguageResources.CardRegisteredDescription;

        }

        /// <summary>
        /// The child's state is reset first, so a reopened dialog starts with no hovered item, no
        /// leftover items and no pending load.
        /// </summary>
        public void Close()
        {                  
            ClearAnalysisHistoryViewModelStats();
            CloseDialog();
        }

        private void ClearAnalysisHistoryViewModelStats()
        {
            this.AnalysisHistoryViewModel.HoveredItem = null;
            this.AnalysisHistoryViewModel.DisplayItems?.Clear();
           
            // Cancel comes before Dispose so a load still running sees the cancellation; the
            // null-conditional calls skip this when no load was started.
            this.AnalysisHistoryViewModel.LoadingCts?.Cancel();
            this.AnalysisHistoryViewModel.LoadingCts?.Dispose();
            // Clearing the reference keeps the disposed source from being cancelled or disposed
            // again on a later close.
            this.AnalysisHistoryViewModel.LoadingCts = null;
        }
        public async Task LoadHistory() {

            await this.AnalysisHistoryViewModel.LoadHistory();
        }
    }
} 
