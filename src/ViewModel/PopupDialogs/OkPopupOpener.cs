/*
 * Shows an information popup with a single OK button and waits until it is dismissed. The text
 * goes into an OkPopupViewModel and OkPopup view, which are placed in a borderless, transparent
 * modal window covering the main window's size. The window has a dimmed overlay and a fixed-size
 * white card. The view model's close request closes the window, after which the main window is
 * reactivated.
 */
using WeldaTix.Model.Card;
using WeldaTix.View.UserControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WeldaTix.ViewModel.PopupDialogs
{
    public class OkPopupOpener
    {
        public static bool InformPopup(string cardTitle, string cardDescription, string okBtn)
        {
            OkPopupViewModel viewModel = new(new PopupText(cardTitle, cardDescription, okBtn));
            OkPopup okPopup = new() { DataContext = viewModel };

            // Null when no window is active, leaving the popup unowned. It throws when more than
            // one window reports itself active.
            Window? owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);

            var window = new Window
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                ShowInTaskbar = false,
                Background = Brushes.Transparent,
                ResizeMode = ResizeMode.NoResize,
                Owner = owner,
                Width = Application.Current.MainWindow.ActualWidth,
                Height = Application.Current.MainWindow.ActualHeight,

                Content = new Grid
                {
                    Background = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0)),
                    Children =
                    {
                        new Border
                        {
                            // The card is fixed at 540 by 335 whatever the main window's size.
                            Width = 540,
                            Height = 335,
                            Background = Brushes.White,
                            CornerRadius = new CornerRadius(6),
                            Child = okPopup
                        }
                    }
                }
            };

            viewModel.OnRequestClose += (s, e) =>
            {
                window.Close();
            };

            window.Closed += (s, e) =>
            {
                var mainWindow = Application.Current.MainWindow;
                if (mainWindow != null)
                {
                    mainWindow.Activate();
                    mainWindow.Focus();
                }
            };

            // ShowDialog blocks until the popup closes. The method returns true in every case that
            // gets past it, however the popup was closed.
            window.ShowDialog();
            return true;
        }
    }
}
