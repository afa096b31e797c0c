/*
 * Runs work on the WPF application's UI dispatcher, blocking the caller until it finishes;
 * Application.Current must exist.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace WeldaTix.Model.Utilities
{
    public class DispatcherAccess : IDispatcherAccess
    {
        public void Invoke(Action action)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                action();
            });
        }

        public void RefreshUI()
        {
            // An empty action queued at Render priority returns only after pending work at that
            // priority or above has run, letting the screen repaint.
            Application.Current.Dispatcher.Invoke(() => { }, DispatcherPriority.Render);
        }
    }
}
