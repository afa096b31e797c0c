/*
 * Shows a DialogViewModel in a window that is owned by a parent window and sized to cover it.
 * CreatePopup copies the parent's position and actual size, and switches to the screen work area
 * when the parent is maximized. The window closes itself when the view model raises OnCloseDialog.
 */
using WeldaTix.ViewModel.PopupDialogs;
using System.Windows;

namespace WeldaTix.View
{
    /// <summary>
    /// Logique d'interaction pour PopupWindow.xaml
    /// </summary>
    public partial class PopupWindow : Window
    {
        public PopupWindow(DialogViewModel dialogViewModel)
        {
            InitializeComponent();
            DataContext = dialogViewModel;
            dialogViewModel.OnCloseDialog += DialogViewModel_OnCloseDialog;
        }

        private void DialogViewModel_OnCloseDialog()
        {
            this.Close();
        }

        public static PopupWindow CreatePopup(DialogViewModel dialogViewModel, Window parentWindow)
        {
            double top = parentWindow.Top;
            double left  = parentWindow.Left;
            double height = parentWindow.ActualHeight;
            double width = parentWindow.ActualWidth;
            var workingArea = SystemParameters.WorkArea;

            // A maximized window's Top and Left still hold its restored position, so the work area
            // gives the bounds that are actually on screen.
            if (parentWindow.WindowState == WindowState.Maximized)
            {
                top = workingArea.Top;
                left = workingArea.Left;
                width = workingArea.Width;
                height = workingArea.Height;
            }


            PopupWindow popupWin = new PopupWindow(dialogViewModel)
            {
                Owner = parentWindow,
                Top = top,
                Left = left,
                Height = height,
                Width = width,
            };
            return popupWin;
        }
    }
}
