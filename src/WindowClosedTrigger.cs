/*
 * Fires its actions when the windows operation manager reports a closed window that matches an
 * optional key and dialog result. The trigger keeps one subscription to the Closed event of
 * whichever manager its property holds. It moves that subscription when the property changes and
 * drops it on detach. Each match invokes the actions with an ActionParameters built from this
 * trigger's manager and the closed window's key, index and data context.
 */
namespace WOP
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Interactivity;

    [Description("Represent interactivity trigger which is activated when window is closed. Allows to specify the window key and dialog result.")]
    public class WindowClosedTrigger : TriggerBase<DependencyObject>
    {
        public static readonly DependencyProperty KeyProperty =
           DependencyProperty.Register("Key", typeof(string), typeof(WindowClosedTrigger), new UIPropertyMetadata(null));

        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.Register("DialogResult", typeof(bool?), typeof(WindowClosedTrigger), new PropertyMetadata(null));

        /// <summary>
        /// The default value is the single shared Default manager, so every trigger left
        /// unconfigured listens to the same instance.
        /// </summary>
        public static readonly DependencyProperty WindowsOperationManagerProperty =
            DependencyProperty.Register("WindowsOperationManager", typeof(IWindowOperationManager), typeof(WindowClosedTrigger),
            new UIPropertyMetadata(WOP.WindowsOperationManager.Default, 
                OnWindowsOperationManagerChanged
                ));


        public WindowClosedTrigger()
        {
            // This subscribes to the manager current at construction time, normally Default. Later
            // assignments move the subscription through OnWindowsOperationManagerChanged. Detaching
            // unsubscribes, so the manager's event does not keep the trigger alive.
            RegisterWindowsOperationManager(WindowsOperationManager, null);
        }

        [Category("WOP")]
        [Description("Gets or sets unique window key which is normally defined by the window definition.")]        
        public string Key
        {
            get { return (string) GetValue(KeyProperty); }
            set { SetValue(KeyProperty, value); }
        }

        [Category("WOP")]
        [Description("Gets or sets the expected dialog result to activate the trigger. The default value is null.")]
        public bool? DialogResult
        {
            get { return (bool?)GetValue(DialogResultProperty); }
            set { SetValue(DialogResultProperty, value); }
        }

        [Category("WOP")]
        [Description("Gets or sets the WindowsOperationManager object. Set this property if you need specify non-default operation manager.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IWindowOperationManager WindowsOperationManager
        {
            get { return (IWindowOperationManager)GetValue(WindowsOperationManagerProperty); }
            set { SetValue(WindowsOperationManagerProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // Removing first keeps one subscription when the constructor's is still in place.
            RegisterWindowsOperationManager(WindowsOperationManager, WindowsOperationManager);
        }

        protected override void OnDetaching()
        {
            // Unsubscribing here stops the manager from invoking actions on a detached trigger.
            RegisterWindowsOperationManager(null, WindowsOperationManager);
            base.OnDetaching();
        }

        private static void OnWindowsOperationManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The property-changed callback moves the handler from the old manager to the new one;
            // assigning null only unsubscribes.
            WindowClosedTrigger wct = (WindowClosedTrigger)d;
            wct.RegisterWindowsOperationManager(
                e.NewValue as IWindowOperationManager,
                e.OldValue as IWindowOperationManager);
        }

        /// <summary>
        /// Removes before adding. Removing a handler that was never added to a field-like event,
        /// such as the default manager's Closed, does nothing, so callers may pass the same manager
        /// for both arguments.
        /// </summary>
        private void RegisterWindowsOperationManager(IWindowOperationManager newValue, IWindowOperationManager oldValue)
        {
            if (oldValue != null)
            {
                oldValue.Closed -= OnWindowClosed;
            }

            if (newValue != null)
            {
                newValue.Closed += OnWindowClosed;
            }
        }

        private void OnWindowClosed(object sender, WindowCloseEventArgs e)
        {
            // A blank Key matches every window; otherwise the keys must be equal by ordinal,
            // case-sensitive comparison.
            if (!string.IsNullOrWhiteSpace(Key) && Key != e.Key)
            {
                return;
            }

            // A null DialogResult accepts any result; otherwise the results must be equal. For
            // example, with DialogResult set to true, a window closed with false or null is
            // ignored.
            if (DialogResult.HasValue && (e.Result != DialogResult))
            {
                return;
            }

            // The manager passed to the actions is this trigger's own, not the event sender.
            InvokeActions(new ActionParameters(this.WindowsOperationManager, e.Key, e.Index, e.DataContext));
        }
    }
}
