// Stand-in for the Microsoft.Xaml.Behaviors library, written from the program's calls (XAML sets
// Interaction.Behaviors, and Interaction.Triggers for commands run on an event): the attached lists.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// The Behaviors and Triggers lists of an element, used in XAML as
    /// &lt;b:Interaction.Behaviors&gt;&lt;local:SomeBehavior/&gt;&lt;/b:Interaction.Behaviors&gt;. The list is
    /// made, stored on the element and attached to it on first read; XAML then adds to it.
    /// </summary>
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorListProperty = DependencyProperty.RegisterAttached(
            "BehaviorList", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        private static readonly DependencyProperty TriggerListProperty = DependencyProperty.RegisterAttached(
            "TriggerList", typeof(TriggerCollection), typeof(Interaction), new PropertyMetadata(null));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            BehaviorCollection behaviors = (BehaviorCollection)obj.GetValue(BehaviorListProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorListProperty, behaviors);
                behaviors.Attach(obj);
            }
            return behaviors;
        }

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            TriggerCollection triggers = (TriggerCollection)obj.GetValue(TriggerListProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection();
                obj.SetValue(TriggerListProperty, triggers);
                triggers.Attach(obj);
            }
            return triggers;
        }
    }
}
