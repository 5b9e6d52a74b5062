/*
 * Opens, tracks and closes windows described by keyed WindowDefinition entries, on request from
 * routed DialogCommands or from events of the operation manager. Open windows are held only
 * through weak references: one map for single-instance keys, one list per key for
 * multiple-instance keys, plus a hash-code-to-key map through which command and close handlers
 * find a window's key. Opening records the window there and reports it to the manager; its Closed
 * event removes it and reports the dialog result and data context. OnLoaded must capture the owner
 * window before anything opens; closing that owner, or detaching, disposes the behavior.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Markup;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.ComponentModel;
using System.Windows.Data;

namespace WOP
{
    /// <summary>
    /// Provides dialog handling capabilities.
    /// </summary>
    [ContentProperty("WindowDefinitions")]
    [Description("Represents blend behavior which provides dialog handlig capabilities.")]
    public class OpenWindowsBehavior : Behavior<FrameworkElement>
    {
        #region attributes
        /// <summary>
        /// Single-instance windows by key; while a key is present its window counts as open and a
        /// second open of that key is refused.
        /// </summary>
        private readonly Dictionary<string, WeakReference> m_singleWindows;
        /// <summary>
        /// Multiple-instance windows by key in opening order; a window's position in its list is
        /// the index reported to the manager, and the key is removed when its list empties.
        /// </summary>
        private readonly Dictionary<string, IList<WeakReference>> m_multiWindows;
        /// <summary>
        /// Maps each open window's GetHashCode to its definition key, so command and Closed
        /// handlers, which only get the window, can find its entries.
        /// </summary>
        private readonly Dictionary<int, string> m_windowHashCodes;
        /// <summary>
        /// Hash codes of windows shown with ShowDialog; only these get DialogResult set by
        /// CloseTrue and CloseFalse.
        /// </summary>
        private readonly List<int> m_windowShowAsDialogs;
        /// <summary>
        /// Owner for every opened window, set in OnLoaded and cleared on dispose; held weakly, so
        /// it does not by itself keep the owner alive.
        /// </summary>
        private WeakReference m_wrParentWindow;
        /// <summary>
        /// Index that OnOpenWindowRequest gave the window it showed modelessly, for the manager's
        /// show request; -1 for a single-instance key.
        /// </summary>
        private int m_shownIndex;
        /// <summary>
        /// Each binding is created once so the same instances can be added to, and later removed
        /// from, the element and every propagating window.
        /// </summary>
        private readonly CommandBinding m_showCommandBindings;
        private readonly CommandBinding m_showDialogCommandBindings;
        private readonly CommandBinding m_closeCommandBindings;
        private readonly CommandBinding m_closeCommandTrueBindings;
        private readonly CommandBinding m_closeCommandFalseBindings;
        private readonly CommandBinding m_postCommandBindings;
        #endregion

        #region constructor
        public OpenWindowsBehavior()
        {
            m_singleWindows = new Dictionary<string, WeakReference>();
            m_multiWindows = new Dictionary<string, IList<WeakReference>>();
            m_windowHashCodes = new Dictionary<int, string>();
            m_windowShowAsDialogs = new List<int>();

            m_showCommandBindings = new CommandBinding(DialogCommands.Show, this.OnShowCommand);
            m_showDialogCommandBindings = new CommandBinding(DialogCommands.ShowDialog, this.OnShowDialogCommand);
            // Close, CloseTrue and CloseFalse share one handler; the bool? is the DialogResult
            // applied when the command closes the window it came from.
            m_closeCommandBindings = new CommandBinding(DialogCommands.Close, (sender, e) => OnCloseCommand(sender, e, null));
            m_closeCommandTrueBindings = new CommandBinding(DialogCommands.CloseTrue, (sender, e) => OnCloseCommand(sender, e, true));
            m_closeCommandFalseBindings = new CommandBinding(DialogCommands.CloseFalse, (sender, e) => OnCloseCommand(sender, e, false));
            m_postCommandBindings = new CommandBinding(DialogCommands.Post, this.OnPostCommand);


            // Each behavior gets its own collection because the property's registered default is
            // null; the handler below enforces unique keys.
            WindowDefinitions = new FreezableCollection<WindowDefinition>();
            ((INotifyCollectionChanged)WindowDefinitions).CollectionChanged += this.OnWindowDefinitionsChanged;

            // Property-changed callbacks do not run for a dependency property's default value, so
            // the default manager is subscribed here.
            RegisterWindowsOperationManager(WindowsOperationManager as IWindowHandler, null);
        }
        #endregion

        #region WindowDefinitions Dependency Property
        public static readonly DependencyProperty WindowDefinitionsProperty = DependencyProperty.Register("WindowDefinitions",
          typeof(FreezableCollection<WindowDefinition>), typeof(OpenWindowsBehavior), new UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets windows definitions collection.
        /// </summary>
        [Description("Gets or sets windows definitions collection.")]
        [Category("WOP")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public FreezableCollection<WindowDefinition> WindowDefinitions
        {
            get { return (FreezableCollection<WindowDefinition>)GetValue(WindowDefinitionsProperty); }
            set { SetValue(WindowDefinitionsProperty, value); }
        }


        /// <summary>
        /// Runs after an Add or Replace, when the new item is already in the collection, so a key
        /// counted more than once is a duplicate: a second definition with key "Edit" makes the
        /// count 2 and throws. Remove, Move and Reset are not checked.
        /// </summary>
        private void OnWindowDefinitionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ICollection<WindowDefinition> col = (ICollection<WindowDefinition>)sender;
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                if (e.NewItems.OfType<WindowDefinition>().Any(item => col.Count(def => def.Key == item.Key) > 1))
                {
                    throw new ArgumentException("Duplicate key in windows definitions of OpenWindowsBehavior. Check you windows definitions.");
                }
            }
        }
        #endregion

        #region WindowsOperationManager Dependency Property
        /// <summary>
        /// Every behavior starts with WindowsOperationManager.Default; the change callback moves
        /// the event subscriptions from the old manager to the new one.
        /// </summary>
        public static readonly DependencyProperty WindowsOperationManagerProperty = DependencyProperty.Register("WindowsOperationManager",
          typeof(IWindowOperationManager), typeof(OpenWindowsBehavior), new UIPropertyMetadata(WOP.WindowsOperationManager.Default, OnWindowsOperationManagerChanged));

        /// <summary>
        /// Gets or sets windows operation manager. Set this property if you need provide non default instance of the operation manager.
        /// </summary>
        [Description("Gets or sets windows operation manager. Set this property if you need provide non default instance of the operation manager.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("WOP")]
        public IWindowOperationManager WindowsOperationManager
        {
            get { return (IWindowOperationManager)GetValue(WindowsOperationManagerProperty); }
            set { SetValue(WindowsOperationManagerProperty, value); }
        }

        private static void OnWindowsOperationManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OpenWindowsBehavior behavior = (OpenWindowsBehavior)d;
            behavior.RegisterWindowsOperationManager(e.NewValue as IWindowHandler, e.OldValue as IWindowHandler);
        }

        /// <summary>
        /// Unsubscribes the seven request handlers from oldValue and subscribes them to newValue;
        /// either may be null, and a manager that is not an IWindowHandler arrives here as null and
        /// is skipped.
        /// </summary>
        private void RegisterWindowsOperationManager(IWindowHandler newValue, IWindowHandler oldValue)
        {
            if (oldValue != null)
            {
                oldValue.CloseRequest -= OnManagerCloseRequest;
                oldValue.ShowDialogRequest -= OnManagerShowDialogRequest;
                oldValue.ShowRequest -= OnManagerShowRequest;

                oldValue.IsOpenRequest -= OnManagerIsOpenRequest;
                oldValue.CountRequest -= OnManagerCountRequest;
                oldValue.DataContextRequest -= OnManagerDataContextRequest;
                oldValue.KeyAndIndexRequest -= OnManagerKeyAndIndexRequest;
            }
            if (newValue != null)
            {
                newValue.CloseRequest += OnManagerCloseRequest;
                newValue.ShowDialogRequest += OnManagerShowDialogRequest;
                newValue.ShowRequest += OnManagerShowRequest;

                newValue.IsOpenRequest += OnManagerIsOpenRequest;
                newValue.CountRequest += OnManagerCountRequest;
                newValue.DataContextRequest += OnManagerDataContextRequest;
                newValue.KeyAndIndexRequest += OnManagerKeyAndIndexRequest;
            }
        }
        #endregion

        #region DefaultType Dependency Property
        public static readonly DependencyProperty DefaultTypeProperty = DependencyProperty.Register("DefaultType",
          typeof(Type), typeof(OpenWindowsBehavior), new UIPropertyMetadata(typeof(Window)));

        /// <summary>
        /// Gets or sets default window type. If no type is specified in a window definition this type will be used. The default value is System.Windows.Window 
        /// </summary>
        [Description("Gets or sets default window type. If no type is specified in a window definition this type will be used. The default value is System.Windows.Window")]
        [Category("WOP")]
        public Type DefaultType
        {
            get { return (Type)GetValue(DefaultTypeProperty); }
            set { SetValue(DefaultTypeProperty, value); }
        }

        #endregion

        #region Operation Manager Events
        /// <summary>
        /// Answers which key and instance index belong to a window hash code. An unknown hash code
        /// leaves e untouched; a single-instance key sets only Key, leaving Index as the caller set
        /// it. For a multiple-instance key the list is projected in place, collected references
        /// becoming null, so positions still match: with three instances and the hash of the third,
        /// Index becomes 2.
        /// </summary>
        private void OnManagerKeyAndIndexRequest(object sender, WindowByHashCodeEvntArgs e)
        {
            if (m_windowHashCodes.ContainsKey(e.Hashcode) == false)
                return;

            e.Key = m_windowHashCodes[e.Hashcode];

            if (m_multiWindows.ContainsKey(e.Key))
            {
                Window[] windows = m_multiWindows[e.Key].Select(reference => reference.Target as Window).ToArray();
                for (int i = 0; i < windows.Length; i++)
                {
                    if (windows[i] != null && windows[i].GetHashCode() == e.Hashcode)
                    {
                        e.Index = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// DataContext starts as null, so an unknown key, a collected window or an out-of-range
        /// index all answer null; the index is ignored for a single-instance key.
        /// </summary>
        private void OnManagerDataContextRequest(object sender, DataContextRequestEventArgs e)
        {
            e.DataContext = null;
            if (m_singleWindows.ContainsKey(e.Key))
            {
                WeakReference reference = m_singleWindows[e.Key];
                Window window = reference.Target as Window;
                e.DataContext = window == null ? null : window.DataContext;
            }
            else if (m_multiWindows.ContainsKey(e.Key))
            {
                IList<WeakReference> windows = m_multiWindows[e.Key];
                if (e.Index > -1 && e.Index < windows.Count)
                {
                    Window window = windows[e.Index].Target as Window;
                    if (window != null)
                    {
                        e.DataContext = window.DataContext;
                    }
                }
            }
        }

        /// <summary>
        /// A single-instance key counts 1, a multiple-instance key counts its list entries, and an
        /// unknown key counts 0.
        /// </summary>
        private void OnManagerCountRequest(object sender, CountRequestEventArgs e)
        {
            int count = 0;
            if (m_singleWindows.ContainsKey(e.Key))
            {
                count = 1;
            }
            if (m_multiWindows.ContainsKey(e.Key))
            {
                count = m_multiWindows[e.Key].Count;
            }
            e.Count = count;
        }

        private void OnManagerIsOpenRequest(object sender, IsOpenEventArgs e)
        {
            // A single-instance key has no index. For a multiple-instance key the index must be
            // in the list: IsOpen(key) asks with index 0, which is there while any instance is
            // open, and a negative index also means any instance.
            e.IsOpen = m_singleWindows.ContainsKey(e.Key)
                || (m_multiWindows.ContainsKey(e.Key) && e.Index < m_multiWindows[e.Key].Count);
        }

        private void OnManagerShowRequest(object sender, ShowOperationEventArgs e)
        {
            // Stays -1 when nothing opens.
            m_shownIndex = -1;
            this.OnOpenWindowRequest(e.Key, false, e.DataContext);
            e.Index = m_shownIndex;
        }

        /// <summary>
        /// Blocks in ShowDialog until the window closes, then passes its result back; Result is
        /// also null when the key is undefined or its single instance is already open.
        /// </summary>
        private void OnManagerShowDialogRequest(object sender, ShowOperationEventArgs e)
        {
            e.Result = this.OnOpenWindowRequest(e.Key, true, e.DataContext);
        }

        /// <summary>
        /// An Index of -1 closes every instance of a multiple-instance key; a single-instance key
        /// closes regardless of Index.
        /// </summary>
        private void OnManagerCloseRequest(object sender, KeyIndexEventArgs e)
        {
            this.OnCloseWindowRequest(e.Key, e.Index);
        }

        #endregion

        #region Command Bindings
        /// <summary>
        /// Adds the six shared bindings to target, which is either the associated element or a
        /// window whose definition propagates commands.
        /// </summary>
        private void RegisterCommandBindings(FrameworkElement target)
        {
            target.CommandBindings.Add(m_showCommandBindings);
            target.CommandBindings.Add(m_showDialogCommandBindings);
            target.CommandBindings.Add(m_closeCommandBindings);
            target.CommandBindings.Add(m_closeCommandTrueBindings);
            target.CommandBindings.Add(m_closeCommandFalseBindings);
            target.CommandBindings.Add(m_postCommandBindings);
        }
        /// <summary>
        /// Removes the shared binding instances from target; OnWindowClosed calls it for every
        /// window, whether or not its definition added them.
        /// </summary>
        private void UnRegisterCommandBindings(FrameworkElement target)
        {
            target.CommandBindings.Remove(m_showCommandBindings);
            target.CommandBindings.Remove(m_showDialogCommandBindings);
            target.CommandBindings.Remove(m_closeCommandBindings);
            target.CommandBindings.Remove(m_closeCommandTrueBindings);
            target.CommandBindings.Remove(m_closeCommandFalseBindings);
            target.CommandBindings.Remove(m_postCommandBindings);
        }

        /// <summary>
        /// Closing the owner window disposes the behavior.
        /// </summary>
        private void OnParentWindowClosed(object sender, EventArgs e)
        {
            this.Dispose(true);
        }

        /// <summary>
        /// The parameter picks the target in this order: a string key closes all instances of that
        /// key, a key-and-index parameter closes one instance, a position parameter closes the
        /// first or last, and anything else closes the window containing the command source.
        /// dialogResult is used only in that last case.
        /// </summary>
        private void OnCloseCommand(object sender, ExecutedRoutedEventArgs e, bool? dialogResult)
        {

            string key = e.Parameter as string;
            if (key != null)
            {
                this.OnCloseWindowRequest(key, -1);
                return;
            }

            CloseWindowByKeyAndIndexParameter parameterKeyAndIndex = e.Parameter as CloseWindowByKeyAndIndexParameter;
            if (parameterKeyAndIndex != null)
            {
                this.OnCloseWindowRequest(parameterKeyAndIndex.Key, parameterKeyAndIndex.Index);
                return;
            }

            CloseWindowByPositionParameter parameterByPosition = e.Parameter as CloseWindowByPositionParameter;
            if (parameterByPosition != null)
            {
                this.OnCloseWindowRequest(parameterByPosition.Key, parameterByPosition.InListPosition);
                return;
            }
            Window source = Window.GetWindow(e.OriginalSource as DependencyObject);

            if (source != null)
            {
                // DialogResult is set only on windows this behavior showed modally, since WPF
                // throws when it is set on a window not shown with ShowDialog; plain Close passes
                // null and leaves it unset.
                if (m_windowShowAsDialogs.Contains(source.GetHashCode()) && dialogResult.HasValue)
                {
                    source.DialogResult = dialogResult;
                }
                source.Close();
            }
        }

        /// <summary>
        /// Translates a position into an index: for a key with three instances, AtBeginig closes
        /// index 0 and AtEnd closes index 2. A single-instance key closes its window whatever the
        /// position.
        /// </summary>
        private void OnCloseWindowRequest(string key, CloseWindowByPositionParameter.InListPositionEnum inListPosition)
        {
            if (m_singleWindows.ContainsKey(key))
            {
                this.OnCloseWindowRequest(key, -1);
            }
            if (m_multiWindows.ContainsKey(key))
            {
                if (inListPosition == CloseWindowByPositionParameter.InListPositionEnum.AtBeginig)
                {
                    this.OnCloseWindowRequest(key, 0);
                }
                else
                    this.OnCloseWindowRequest(key, m_multiWindows[key].Count - 1);
            }
        }

        /// <summary>
        /// Only a string key parameter opens a window, and with no data context, so the
        /// definition's DataContext or DataContextType supplies one; the dialog result is dropped.
        /// </summary>
        private void OnShowDialogCommand(object sender, ExecutedRoutedEventArgs e)
        {
            string key = e.Parameter as string;
            if (key != null)
            {
                this.OnOpenWindowRequest(key, true, null);
            }
        }

        /// <summary>
        /// Modeless counterpart of OnShowDialogCommand; other parameter types are ignored.
        /// </summary>
        private void OnShowCommand(object sender, ExecutedRoutedEventArgs e)
        {
            string key = e.Parameter as string;
            if (key != null)
            {
                this.OnOpenWindowRequest(key, false, null);
            }
        }
        /// <summary>
        /// sender is the element whose CommandBindings handled Post, so Post is expected to reach a
        /// window opened here with PropagateCommands set, whose hash code is in m_windowHashCodes.
        /// The index stays -1 for a single-instance key and is the window's list position
        /// otherwise.
        /// </summary>
        private void OnPostCommand(object sender, ExecutedRoutedEventArgs e)
        {
            Window window = (Window)sender;
            int index = -1;
            int hashCode = window.GetHashCode();
            string key = m_windowHashCodes[hashCode];

            WindowDefinition def = this.WindowDefinitions.First(item => item.Key == key);

            if (def.MultipleInstances)
            {
                IList<WeakReference> instances = m_multiWindows[key];
                WeakReference reference = instances.FirstOrDefault(windowReference => ReferenceEquals(windowReference.Target, window));
                if (reference != null)
                {
                    index = m_multiWindows[key].IndexOf(reference);
                }
            }
            this.OnWindowPostRequest(key, index, window.DataContext);
        }

        /// <summary>
        /// Reports only when the manager implements IWindowHandler; a manager without it receives
        /// no shown, closed or post callbacks.
        /// </summary>
        private void CallShowCallback(string key, int index)
        {
            IWindowHandler operationManager = WindowsOperationManager as IWindowHandler;
            if (operationManager != null)
            {
                operationManager.ReportShown(key, index);
            }
        }

        /// <summary>
        /// Passes the window's DialogResult and DataContext as they stand after closing.
        /// </summary>
        private void CallClosedCallback(string key, int index, bool? result, object dataContext)
        {
            IWindowHandler operationManager = WindowsOperationManager as IWindowHandler;
            if (operationManager != null)
            {
                operationManager.ReportClosed(key, index, result, dataContext);
            }
        }
        #endregion

        #region Windows operations

        /// <summary>
        /// A collected window is skipped; Close on a live one raises Closed, and OnWindowClosed
        /// then removes it from the maps.
        /// </summary>
        private void CloseWindowByWeakReference(WeakReference windowReference)
        {
            Window window = windowReference.Target as Window;
            if (window != null)
            {
                window.Close();
            }
        }
        /// <summary>
        /// Overridable hook for Post; by default it forwards the key, index and data context to the
        /// manager.
        /// </summary>
        protected virtual void OnWindowPostRequest(string key, int index, object dataContext)
        {
            IWindowHandler operationManager = WindowsOperationManager as IWindowHandler;
            if (operationManager != null)
            {
                operationManager.ReportPost(key, index, dataContext);
            }
        }

        /// <summary>
        /// Returns null without opening when the key has no definition or its single-instance
        /// window is already open, so each single-instance key has at most one window. Otherwise
        /// the window is created, configured, registered in the maps and reported before it is
        /// shown; a modal call returns ShowDialog's result once the window closes, a modeless one
        /// returns null.
        /// </summary>
        protected virtual bool? OnOpenWindowRequest(string key, bool modal, object dataContext)
        {
            int index = -1;

            WindowDefinition def = this.WindowDefinitions.FirstOrDefault(item => item.Key == key);

            if (def == null || m_singleWindows.ContainsKey(key))
                return null;

            // A definition without Type uses DefaultType, System.Windows.Window unless changed.
            Window window = this.OnCreateWindow(def.Type ?? this.DefaultType);

            window.WindowStartupLocation = def.WindowStartupLocation;
            // m_wrParentWindow is set in OnLoaded; every opened window is owned by the window
            // found there.
            window.Owner = m_wrParentWindow.Target as Window;
            // Subscribed before showing so every opened window passes through OnWindowClosed for
            // cleanup and the closed report.
            window.Closed += OnWindowClosed;

            // Data context precedence: the passed object, then the definition's DataContext, then
            // a new instance of DataContextType, which needs a public parameterless constructor.
            window.DataContext = dataContext ?? def.DataContext;
            if (window.DataContext == null && def.DataContextType != null)
            {
                window.DataContext = Activator.CreateInstance(def.DataContextType);
            }

            if (def.Title != null)
            {
                window.Title = def.Title;
            }

            if (def.PropagateCommands)
            {
                this.RegisterCommandBindings(window);
            }
            // Top and Left are applied only for manual placement; otherwise WindowStartupLocation
            // decides the position.
            if (def.WindowStartupLocation == WindowStartupLocation.Manual)
            {
                if (def.Top.HasValue)
                {
                    window.Top = def.Top.Value;
                }
                if (def.Left.HasValue)
                {
                    window.Left = def.Left.Value;
                }
            }

            if (def.MultipleInstances)
            {
                if (!m_multiWindows.ContainsKey(key))
                {
                    m_multiWindows.Add(key, new List<WeakReference>());
                }
                m_multiWindows[key].Add(new WeakReference(window));
                // The new window's index is its list position: with two instances open, the third
                // gets index 2.
                index = m_multiWindows[key].Count - 1;
            }
            else
            {
                m_singleWindows.Add(key, new WeakReference(window));
            }

            int hashCode = window.GetHashCode();

            // Registered before Show or ShowDialog, because command and Closed handlers raised
            // while the window is up look the key up by this hash code.
            m_windowHashCodes.Add(hashCode, key);
            // Reported before showing, since ShowDialog does not return until the window closes.
            CallShowCallback(key, index);
            if (modal)
            {
                // Recorded so close commands may set DialogResult on this window.
                m_windowShowAsDialogs.Add(hashCode);
                return window.ShowDialog();
            }
            window.Show();
            // Set after Show, so a window opened while this one shows does not overwrite it.
            m_shownIndex = index;
            return null;
        }

        /// <summary>
        /// For a single-instance key the index is ignored. For a multiple-instance key a
        /// non-negative index closes that instance if it exists and does nothing when out of range,
        /// and a negative index closes all of them.
        /// </summary>
        protected virtual void OnCloseWindowRequest(string key, int index)
        {
            if (m_singleWindows.ContainsKey(key))
            {
                this.CloseWindowByWeakReference(m_singleWindows[key]);
            }
            else if (m_multiWindows.ContainsKey(key))
            {
                if (index > -1)
                {
                    if (m_multiWindows[key].Count > index)
                    {
                        this.CloseWindowByWeakReference(m_multiWindows[key][index]);
                    }
                }
                else
                {
                    // Iterates a copy, because each Close runs OnWindowClosed, which removes the
                    // reference from the live list.
                    foreach (WeakReference windowReference in m_multiWindows[key].ToArray())
                    {
                        this.CloseWindowByWeakReference(windowReference);
                    }
                }
            }
        }

        /// <summary>
        /// Undoes what OnOpenWindowRequest registered for the window, then reports the close. The
        /// index is taken before removal, so later instances shift down: closing index 1 of three
        /// makes the former index 2 become 1. An emptied list removes the key, so IsOpen and Count
        /// then treat the key as closed.
        /// </summary>
        protected virtual void OnWindowClosed(object sender, EventArgs e)
        {
            int index = -1;
            Window window = (Window)sender;
            window.Closed -= OnWindowClosed;
            this.UnRegisterCommandBindings(window);
            int hashCode = window.GetHashCode();
            string key = m_windowHashCodes[hashCode];

            var def = this.WindowDefinitions.First(item => item.Key == key);

            if (def.MultipleInstances)
            {
                IList<WeakReference> instances = m_multiWindows[key];
                WeakReference reference = instances.FirstOrDefault(windowReference => ReferenceEquals(windowReference.Target, window));
                if (reference != null)
                {
                    index = m_multiWindows[key].IndexOf(reference);
                    m_multiWindows[key].Remove(reference);
                }
                if (m_multiWindows[key].Count == 0)
                {
                    m_multiWindows.Remove(key);
                }
            }
            else
            {
                m_singleWindows.Remove(key);
            }
            if (m_windowShowAsDialogs.Contains(hashCode))
            {
                m_windowShowAsDialogs.Remove(hashCode);
            }
            m_windowHashCodes.Remove(hashCode);
            // A modeless window reports a null DialogResult, since only modal windows get it set
            // here.
            CallClosedCallback(key, index, window.DialogResult, window.DataContext);
        }

        /// <summary>
        /// Overridable factory; the type needs a public parameterless constructor and must derive
        /// from Window, or the cast throws.
        /// </summary>
        protected virtual Window OnCreateWindow(Type type)
        {
            return (Window)Activator.CreateInstance(type);
        }
        #endregion

        #region Overrides
        protected override void OnAttached()
        {
            base.OnAttached();
            // Subscribes again after a detach released the manager; removing first keeps one
            // subscription when the constructor's is still in place.
            RegisterWindowsOperationManager(WindowsOperationManager as IWindowHandler, WindowsOperationManager as IWindowHandler);
            // If the element is not loaded yet, owner lookup waits for Loaded; otherwise it runs
            // now with null event args.
            if (!this.AssociatedObject.IsLoaded)
            {
                this.AssociatedObject.Loaded += OnLoaded;
            }
            else
            {
                OnLoaded(this.AssociatedObject, null);
            }
        }

        protected virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribed first so a later Loaded, for example after the element is reloaded,
            // does not register the owner and bindings again.
            this.AssociatedObject.Loaded -= OnLoaded;

            // Owner resolution order: the element itself if it is a Window, then the window
            // containing it, then the application's main window.
            Window source = (this.AssociatedObject as Window) ?? Window.GetWindow(this.AssociatedObject) ?? Application.Current.MainWindow;

            source.Closed += OnParentWindowClosed;
            m_wrParentWindow = new WeakReference(source);

            // Commands raised from within the associated element route up to these bindings.
            this.RegisterCommandBindings(this.AssociatedObject);
        }

        /// <summary>
        /// Detaching disposes, releasing bindings, manager subscriptions and the owner reference.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.Dispose(true);
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Same cleanup as Dispose(true), which also runs from OnDetaching and when the owner
        /// closes, so it can run more than once.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }
        public virtual void Dispose(bool disposing)
        {
            // Read before m_wrParentWindow is cleared; a collected or never-loaded owner gives
            // null and its unsubscription is skipped.
            Window window = m_wrParentWindow != null && m_wrParentWindow.IsAlive ? m_wrParentWindow.Target as Window : null;

            this.UnRegisterCommandBindings(this.AssociatedObject);
            BindingOperations.ClearAllBindings(this);
            // After the bindings are cleared, so that the manager they leave is the one released.
            RegisterWindowsOperationManager(null, WindowsOperationManager as IWindowHandler);
            if (window != null)
            {
                window.Closed -= this.OnParentWindowClosed;
            }
            m_wrParentWindow = null;
        }
        #endregion
    }
}
