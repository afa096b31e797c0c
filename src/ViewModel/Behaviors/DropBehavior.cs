/*
 * Makes any UIElement a drop target for files and hands the dropped paths to a command. Setting
 * the attached Command enables AllowDrop and hooks DragOver and Drop. DragOver shows a copy effect
 * only when the data carries file paths, and Drop reads the array of paths and runs the command
 * found on the element at that moment.
 */
using System.Windows;
using System.Windows.Input;

namespace WeldaTix.ViewModel.Behaviors
{
    public static class DropBehavior
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(DropBehavior), new PropertyMetadata(null, OnCommandChanged));

        public static void SetCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(CommandProperty, value);
        }

        public static ICommand GetCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(CommandProperty);
        }

        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not UIElement element)
                return;

            // Without AllowDrop the element receives no drag and drop events.
            element.AllowDrop = true;

            // Removed first, so setting the command again leaves one handler of each.
            element.DragOver -= OnDragOver;
            element.DragOver += OnDragOver;

            element.Drop -= OnDrop;
            element.Drop += OnDrop;
        }

        private static void OnDragOver(object s, DragEventArgs args)
        {
            // Marking the event handled stops it from routing further up, so ancestors do not
            // replace the effect chosen here.
            args.Effects = args.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
            args.Handled = true;
        }

        private static void OnDrop(object s, DragEventArgs args)
        {
            if (args.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // FileDrop data is an array of path strings, one for each dropped item.
                var files = (string[])args.Data.GetData(DataFormats.FileDrop);

                // The sender is the element the handler was attached to, which is where the
                // command was set.
                var command = GetCommand((DependencyObject)s);
                if (command != null && command.CanExecute(files))
                {
                    command.Execute(files);
                }
            }
        }
    }
}
