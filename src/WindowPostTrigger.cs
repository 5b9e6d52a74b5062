/*
 * Fires its actions when the windows operation manager raises Post for a window whose key matches
 * an optional filter. The trigger keeps one subscription to the Post event of the manager held in
 * its property. It moves that subscription when the property changes and removes it on detach.
 * Each match passes an ActionParameters with this trigger's manager and the posting window's key,
 * index and data context.
 */
namespace WOP
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Interactivity;

    [Description("Represent interactivity trigger which is activated when window post data. Allows to specify the window key.")]
    public class WindowPostTrigger : TriggerBase<DependencyObject>
    {
        public static readonly DependencyProperty KeyProperty =
           DependencyProperty.Register("Key", typeof(string), typeof(WindowPostTrigger),
           new UIPropertyMetadata(null));

        /// <summary>
        /// The default is the shared Default manager, so all triggers left unconfigured listen to
        /// one instance.
        /// </summary>
        public static readonly DependencyProperty WindowsOperationManagerProperty =
            DependencyProperty.Register("WindowsOperationManager", typeof(IWindowOperationManager), typeof(WindowPostTrigger),
            new UIPropertyMetadata(WOP.WindowsOperationManager.Default,
                OnWindowsOperationManagerChanged
                ));

        public WindowPostTrigger()
        {
            // Subscribes to the manager current at construction. OnAttached re-registers it
            // without doubling, and OnDetaching removes it, so the manager's event does not hold
            // on to a detached trigger.
            RegisterWindowsOperationManager(WindowsOperationManager, null);
        }

        [Category("WOP")]
        [Description("Gets or sets unique window key which is normally defined by the window definition.")]        
        public string Key
        {
            get { return (string)GetValue(KeyProperty); }
            set { SetValue(KeyProperty, value); }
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
            // Drops the subscription before the base class detaches.
            RegisterWindowsOperationManager(null, WindowsOperationManager);
            base.OnDetaching();
        }

        private static void OnWindowsOperationManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WindowPostTrigger wpt = (WindowPostTrigger)d;
            wpt.RegisterWindowsOperationManager(
                e.NewValue as IWindowOperationManager,
                e.OldValue as IWindowOperationManager);
        }

        /// <summary>
        /// Removes from the old manager before adding to the new one; removing an absent handler
        /// from a field-like event does nothing.
        /// </summary>
        private void RegisterWindowsOperationManager(IWindowOperationManager newValue, IWindowOperationManager oldValue)
        {
            if (oldValue != null)
            {
                oldValue.Post -= OnWindowPost;
            }

            if (newValue != null)
            {
                newValue.Post += OnWindowPost;
            }
        }

        private void OnWindowPost(object sender, KeyIndexDataContextEventArgs e)
        {
            // A blank Key matches every posting window; otherwise the keys must be equal by
            // ordinal, case-sensitive comparison.
            if (!string.IsNullOrWhiteSpace(Key) && Key != e.Key)
            {
                return;
            }

            // There is no dialog-result filter here; any post from a matching window invokes the
            // actions.
            InvokeActions(new ActionParameters(this.WindowsOperationManager, e.Key, e.Index, e.DataContext));
        }
    }
}
