/*
 * Holds the status bar text, which starts from a localized welcome string. A message can be shown
 * temporarily: AfficherMessageTemporaire sets the text and starts a dispatcher timer whose tick
 * puts the default back and stops that timer, so each call reverts exactly once.
 * RestaurerMessageDefautText1 puts the default back at once.
 */
using System;
using System.Text;

namespace WeldaTix.ViewModel
{
    class StatusBarViewModel : ViewModelBase
    {
        #region *********************************************************  VARIABLE MEMBRE  ********************************************************* 

        private MainViewModel mainViewModel;

        private string text1;
        /// <summary>
        /// Looked up from the resource manager on every read, so it follows the current UI culture.
        /// </summary>
        private string messageDefaut { get { return this.MainViewModel.RmReleve.GetString("BienvenueDansLeStudio"); } }
        #endregion

        #region *********************************************************  PROPRIETE  *********************************************************  
        public MainViewModel MainViewModel { get => mainViewModel; }
        public string Text1
        {
            get
            {
                return text1;
            }
            set
            {
                text1 = value;
                OnPropertyChanged("Text1");
            }
        }

        #endregion

        #region *********************************************************  CONSTRUCTEUR  ********************************************************* 
        public StatusBarViewModel(MainViewModel mainViewModel)
        {
            this.mainViewModel = mainViewModel;
            // Assigned to the field directly, so no notification is raised during construction.
            text1 = messageDefaut;
        }



        #endregion

        #region *********************************************************  METHODE  ********************************************************* 

        public void AfficherMessageTemporaire(string message, int secondes)
        {
            Text1 = message;
            // This DispatcherTimer constructor starts the timer immediately. The instance is not
            // stored; the tick handler receives it as sender. Overlapping calls are not
            // coordinated: show A for 5 s, then B for 5 s at 2 s, and the default returns at 5 s,
            // cutting B short.
            new System.Windows.Threading.DispatcherTimer(TimeSpan.FromSeconds(secondes),
                                                            System.Windows.Threading.DispatcherPriority.Background,
                                                            RestaurerMessageDefautText1,
                                                            System.Windows.Application.Current.Dispatcher);

        }

        private void RestaurerMessageDefautText1(object sender, EventArgs e)
        {
            // Stopping after the first tick turns the repeating timer into a one-shot revert.
            Text1 = messageDefaut;
            (sender as System.Windows.Threading.DispatcherTimer).Stop();
        }

        /// <summary>
        /// An immediate restore that leaves any pending timers running; they will still reset the
        /// text when they fire.
        /// </summary>
        public void RestaurerMessageDefautText1()
        {
            Text1 = messageDefaut;
        }


        #endregion

    }
}
