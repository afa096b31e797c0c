/*
 * Copies the text typed in any editable ComboBox into its attached SearchText property, which
 * binds two-way by default so a view model can react to it. The static constructor registers a
 * Loaded class handler for all ComboBox instances. On load the template is applied so
 * PART_EditableTextBox can be found, and that text box's TextChanged handler writes its text onto
 * the ComboBox reached through TemplatedParent.
 */
using System.Windows;
using System.Windows.Controls;

namespace WeldaTix.ViewModel.Behaviors
{
    public static class ComboBoxAutoCompleteBehavior
    {
        public static readonly DependencyProperty SearchTextProperty =
            DependencyProperty.RegisterAttached("SearchText", typeof(string), typeof(ComboBoxAutoCompleteBehavior),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static void SetSearchText(DependencyObject element, string value)
        {
            element.SetValue(SearchTextProperty, value);
        }

        public static string GetSearchText(DependencyObject element)
        {
            return (string)element.GetValue(SearchTextProperty);
        }

        /// <summary>
        /// The class handler runs for every ComboBox once this type is initialised, not only for
        /// those that set SearchText.
        /// </summary>
        static ComboBoxAutoCompleteBehavior()
        {
            EventManager.RegisterClassHandler(typeof(ComboBox), FrameworkElement.LoadedEvent, new RoutedEventHandler(OnLoaded));
        }

        private static void OnLoaded(object sender, RoutedEventArgs e)
        {
            // A non-editable ComboBox has no text box to follow, so it is skipped.
            if (sender is not ComboBox comboBox || !comboBox.IsEditable)
                return;

            // ApplyTemplate makes sure the template parts exist before FindName looks them up.
            comboBox.ApplyTemplate();

            if (comboBox.Template.FindName("PART_EditableTextBox", comboBox) is TextBox textBox)
            {
                textBox.TextChanged += OnTextChanged;
            }
        }

        private static void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is not TextBox textBox)
                return;

            // The inner text box's TemplatedParent is the ComboBox whose template created it.
            if (textBox.TemplatedParent is not ComboBox comboBox)
                return;

            SetSearchText(comboBox, textBox.Text);
        }
    }
}
