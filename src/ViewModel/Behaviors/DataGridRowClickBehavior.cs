/*
 * Runs a command with the selected item of a DataGrid when the left mouse button is released over
 * the grid. Setting the attached Command wires the MouseLeftButtonUp handler, which reads the
 * command back from the grid at click time, so a replaced command needs no rewiring.
 */
using System.Windows;
using System.Windows.Controls;
using  System.Windows.Input;


namespace WeldaTix.ViewModel.Behaviors
{
    // Comportement permettant d'éxécuter une commande lorsque MouseUp est levé dans une DataGrid
    public static class DataGridRowClickBehavior
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached(
                "Command",
                typeof(ICommand),
                typeof(DataGridRowClickBehavior),
                new PropertyMetadata(null, OnCommandChanged));

        public static ICommand GetCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(CommandProperty);
        }

        public static void SetCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(CommandProperty, value);
        }

        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DataGrid dataGrid)
            {
                // Removing before adding keeps a single handler when Command is set more than
                // once; a null command leaves the handler in place, where it does nothing.
                dataGrid.MouseLeftButtonUp -= DataGrid_MouseLeftButtonUp;
                dataGrid.MouseLeftButtonUp += DataGrid_MouseLeftButtonUp;
            }
        }

        private static void DataGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is DataGrid dataGrid)
            {
                // The item passed is SelectedItem, whatever part of the grid received the release;
                // with no selection nothing runs.
                if (dataGrid.SelectedItem == null)
                    return;

                ICommand command = GetCommand(dataGrid);
                // CanExecute is asked with the same item that Execute then receives.
                if (command != null && command.CanExecute(dataGrid.SelectedItem))
                {
                    command.Execute(dataGrid.SelectedItem);
                }
            }
        }
    }
}
