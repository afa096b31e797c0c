/*
 * Shows the contest-analysis popup modally and reports the reason entered. It builds an
 * AnalysisRejectionViewModel and its view, then hosts them in a borderless, transparent window the
 * size of the main window. That window has a dimmed overlay and a fixed-size white card. The view
 * model closes the window through OnRequestClose, and the main window is reactivated once the
 * popup is gone.
 */
using WeldaTix.Languages;
using WeldaTix.Model;
using WeldaTix.Model.AI;
using WeldaTix.Model.Card;
using WeldaTix.Model.Utilities;
using WeldaTix.View.UserControls;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WeldaTix.ViewModel.PopupDialogs;

internal static class OkCancelPopupOpener
{
    public static async Task<Result<string>> OpenRejectionReasonPopup(IAnalysisProvider analysisProvider, IUserInteraction userInteraction, Guid historyId, PopupText bodyText)
    {
        AnalysisRejectionViewModel viewModel = new AnalysisRejectionViewModel(analysisProvider, userInteraction, bodyText, historyId);

        AnalysisRejectionView rejectionView = new()
        {
            DataContext = viewModel
        };

        // SingleOrDefault gives null when no window is active, leaving the popup without an owner.
        // It throws when more than one window reports itself active.
        Window? owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);

        // The overlay brush uses alpha 128 of 255, roughly half-transparent black over the whole
        // main-window area.
        var window = new Window
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            WindowStyle = WindowStyle.None,
            ResizeMode = ResizeMode.NoResize,
            AllowsTransparency = true,
            ShowInTaskbar = false,
            Background = Brushes.Transparent,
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
                        Width = 575,
                        Height = 460,
                        Background = Brushes.White,
                        CornerRadius = new CornerRadius(6),
                        Child = rejectionView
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

        // Blocks until the window closes, whether by confirm, cancel or any other means.
        window.ShowDialog();

        // True only after a successful send. Any other close returns Fail("Canceled"). The
        // returned reason is the untrimmed text, not the trimmed one that was sent.
        if (viewModel.Response)
        {
            return Result<string>.Success(viewModel.Reason);
        }

        return Result<string>.Fail("Canceled");
    }
}
