namespace WOP
{
    using System;
    using System.Windows.Threading;

    /// <summary>
    /// Represents windows operation manager which provides services to open-close windows etc.
    /// Also see <see cref="IWindowHandler"/> for more details about service side implementation.
    /// </summary>
    public sealed class WindowsOperationManager : IWindowHandler, IWindowOperationManager
    {
        /// <summary>
        /// This is created once by the static constructor and shared by every trigger that does not
        /// set its own manager.
        /// </summary>
        private static readonly WindowsOperationManager m_default_instance;     

        /// <summary>
        /// Each request is stored as a plain delegate field behind explicit IWindowHandler events,
        /// so only code holding the IWindowHandler view can subscribe. If several handlers
        /// subscribe, all run on the same args, and the last one to write a value wins.
        /// </summary>
        private EventHandler<ShowOperationEventArgs> m_showRequestHandler;
        private EventHandler<ShowOperationEventArgs> m_showDialogRequestHandler;
        private EventHandler<KeyIndexEventArgs> m_closeRequestHandler;
        private EventHandler<IsOpenEventArgs> m_isOpenRequestHandler;        
        private EventHandler<DataContextRequestEventArgs> m_dataContextRequestHandler;
        private EventHandler<CountRequestEventArgs> m_countRequestHandler;
        private EventHandler<WindowByHashCodeEvntArgs> m_keyAndIndexRequestHandler;        

        #region Default

        static WindowsOperationManager()
        {
            m_default_instance = new WindowsOperationManager();
        }

        /// <summary>
        /// Gets the default implementation of IWindowOperationManager.
        /// </summary>
        public static IWindowOperationManager Default
        {
            get { return m_default_instance; }
        }

        #endregion

        #region IWindowHandler handling

        event EventHandler<ShowOperationEventArgs> IWindowHandler.ShowRequest
        {
            add { m_showRequestHandler += value; }
            remove { m_showRequestHandler -= value; }
        }

        event EventHandler<ShowOperationEventArgs> IWindowHandler.ShowDialogRequest
        {
            add { m_showDialogRequestHandler += value; }
            remove { m_showDialogRequestHandler -= value; }
        }

        event EventHandler<KeyIndexEventArgs> IWindowHandler.CloseRequest
        {
            add { m_closeRequestHandler += value; }
            remove { m_closeRequestHandler -= value; }
        }

        event EventHandler<IsOpenEventArgs> IWindowHandler.IsOpenRequest
        {
            add { m_isOpenRequestHandler += value; }
            remove { m_isOpenRequestHandler -= value; }
        }

        event EventHandler<CountRequestEventArgs> IWindowHandler.CountRequest
        {
            add { m_countRequestHandler += value; }
            remove { m_countRequestHandler -= value; }
        }

        event EventHandler<DataContextRequestEventArgs> IWindowHandler.DataContextRequest
        {
            add { m_dataContextRequestHandler += value; }
            remove { m_dataContextRequestHandler -= value; }
        }

        event EventHandler<WindowByHashCodeEvntArgs> IWindowHandler.KeyAndIndexRequest
        {
            add { m_keyAndIndexRequestHandler += value; }
            remove { m_keyAndIndexRequestHandler -= value; }
        }

        /// <summary>
        /// Handlers call these methods to report window events. The manager rebroadcasts them as
        /// its public Shown, Closed and Post events.
        /// </summary>
        void IWindowHandler.ReportShown(string key, int index)
        {
            OnBeforeShown(key, index);
        }

        void IWindowHandler.ReportClosed(string key, int index, bool? result, object dataContext)
        {
            OnClosed(key, index, result, dataContext);
        }

        void IWindowHandler.ReportPost(string key, int index, object dataContext)
        {
            OnPost(key, index, dataContext);
        }

        #endregion

        #region IWindowOperationManager members        

        /// <summary>
        /// Raised when window is shown.
        /// </summary>
        public event EventHandler<KeyIndexEventArgs> Shown;

        /// <summary>
        /// Raised when window is closed.
        /// </summary>
        public event EventHandler<WindowCloseEventArgs> Closed;

        /// <summary>
        /// Rasided when a window post signal.
        /// </summary>
        public event EventHandler<KeyIndexDataContextEventArgs> Post;

        /// <summary>
        /// Shows non-modal window by key.
        /// </summary>
        /// <param name="key">Window key.</param>
        /// <returns>The window index.</returns>
        public int Show(string key)
        {
            // -1 is returned when no handler is subscribed, and otherwise whatever Index the
            // handler leaves.
            int index = -1;
            if (m_showRequestHandler != null)
            {
                ShowOperationEventArgs args = new ShowOperationEventArgs(key);
                m_showRequestHandler(this, args);
                index = args.Index;
            }

            return index;
        }

        /// <summary>
        /// Shows non-modal window by key using specific data context.
        /// </summary>
        /// <param name="key">Window key.</param>
        /// <returns>The window index.</returns>
        public int Show(string key, object dataContext)
        {
            // This overload's args start with Index 0, not -1. When a handler is attached but does
            // not set Index, the result is 0.
            int index = -1;
            if (m_showRequestHandler != null)
            {
                ShowOperationEventArgs args = new ShowOperationEventArgs(key, dataContext);
                m_showRequestHandler(this, args);
                index = args.Index;
            }

            return index;
        }


        /// <summary>
        /// Shows modal window by key.
        /// </summary>
        /// <param name="key">Window key.</param>
        /// <returns>The dialog result.</returns>
        public bool? ShowDialog(string key)
        {
            // The args are created even when there is no handler, so the result is null in that
            // case, the same as a dialog closed without a result.
            ShowOperationEventArgs e = new ShowOperationEventArgs(key);
            if (m_showDialogRequestHandler != null)
            {
                m_showDialogRequestHandler(this, e);
            }
            return e.Result;
        }

        /// <summary>
        /// Shows modal window by key and parameter.
        /// </summary>
        /// <param name="key">Window key.</param>
        /// <param name="dataContext">Data context to use to show window.</param>
        /// <returns>The dialog result.</returns>
        public bool? ShowDialog(string key, object dataContext)
        {
            ShowOperationEventArgs e = new ShowOperationEventArgs(key, dataContext);
            if (m_showDialogRequestHandler != null)
            {
                m_showDialogRequestHandler(this, e);
            }
            return e.Result; 
        }

        /// <summary>
        /// Closes window identified by key passed. If multiple windows having the same key are open closes last window.
        /// </summary>
        /// <param name="key">Window key.</param>
        public void Close(string key)
        {
            if (m_closeRequestHandler != null)
            {
                m_closeRequestHandler(this, new KeyIndexEventArgs(key));
            }
        }

        /// <summary>
        /// Closes window by key and index.
        /// </summary>
        /// <param name="key">Window key.</param>
        /// <param name="index">Window index.</param>
        public void Close(string key, int index)
        {
            if (m_closeRequestHandler != null)
            {
                m_closeRequestHandler(this, new KeyIndexEventArgs(key, index));
            }
        }

        /// <summary>
        /// Gets the flag which determines if specifed window is open or closed.
        /// </summary>
        /// <param name="key">Window key.</param>
        /// <returns>The flag which determines if specifed window is open or closed.</returns>
        public bool IsOpen(string key)
        {
            IsOpenEventArgs args = new IsOpenEventArgs(key);
            if (m_isOpenRequestHandler != null)
            {
                m_isOpenRequestHandler(this, args);
            }
            // With no handler this is false, so an unhandled query reports every window as closed.
            return args.IsOpen;
        }

        /// <summary>
        /// Gets the flag which determines if specifed window is open or closed.
        /// </summary>
        /// <param name="key">Window key.</param>
        /// <param name="index">Window index.</param>
        /// <returns>The flag which determines if specifed window is open or closed.</returns>
        public bool IsOpen(string key, int index)
        {
            IsOpenEventArgs args = new IsOpenEventArgs(key, index);
            if (m_isOpenRequestHandler != null)
            {
                m_isOpenRequestHandler(this, args);
            }
            return args.IsOpen;
        }

        /// <summary>
        /// Gets the count of open windows with give key.
        /// </summary>
        /// <param name="key">Window key.</param>
        /// <returns>The count of open windows with give key.</returns>
        public int GetCount(string key)
        {
            CountRequestEventArgs args = new CountRequestEventArgs(key);
            if (m_countRequestHandler != null)
            {
                m_countRequestHandler(this, args);
            }
            // With no handler the count is the args' default.
            return args.Count;
        }

        /// <summary>
        /// Gets the data context for the window identified by key passed.
        /// </summary>
        /// <param name="key">Window key.</param>
        /// <returns>The window data context object.</returns>
        public object GetDataContext(string key)
        {
            DataContextRequestEventArgs args = new DataContextRequestEventArgs(key);
            if (m_dataContextRequestHandler != null)
            {
                m_dataContextRequestHandler(this, args);
            }
            // Null when no handler answers. SetFromWindowDataContextAction relies on this to fall
            // back to its own target.
            return args.DataContext;
        }

        /// <summary>
        /// Gets the data context for the window identified by key and index passed.
        /// </summary>
        /// <param name="key">Window key.</param>
        /// <param name="index">Window index.</param>
        /// <returns>The window data context object.</returns>
        public object GetDataContext(string key, int index)
        {
            DataContextRequestEventArgs args = new DataContextRequestEventArgs(key, index);
            if (m_dataContextRequestHandler != null)
            {
                m_dataContextRequestHandler(this, args);
            }
            return args.DataContext;
        }

        /// <summary>
        /// Finds window key and index by the window hashcode.
        /// </summary>
        public bool FindWindowKeyAndIndex(int hashcode, out string key, out int index)
        {
            WindowByHashCodeEvntArgs args = new WindowByHashCodeEvntArgs(hashcode);
            if (m_keyAndIndexRequestHandler != null)
            {
                m_keyAndIndexRequestHandler(this, args);
            }
            key = args.Key;
            index = args.Index;

            // Success is decided only by the key being non-blank, not by the index. A handler that
            // sets a key but leaves Index at -1 still returns true.
            return !string.IsNullOrWhiteSpace(key);
        }

        private void OnBeforeShown(string key, int index)
        {
            // The delegate is copied to a local so an unsubscribe between the null check and the
            // call cannot cause a null call.
            EventHandler<KeyIndexEventArgs> h = Shown;         
            if (h != null)
            {
                h(this, new KeyIndexEventArgs(key, index));
            }
        }

        private void OnClosed(string key, int index, bool? result, object dataContext)
        {
            EventHandler<WindowCloseEventArgs> h = Closed;   
            if(h == null)
            {
                return;
            }

            h(this, new WindowCloseEventArgs(key, index, result, dataContext));
        }

        private void OnPost(string key, int index, object dataContext)
        {
            EventHandler<KeyIndexDataContextEventArgs> h = Post;
            if (h == null)
            {
                return;
            }

            // Note the argument order: key, then dataContext, then index, unlike ReportPost.
            h(this, new KeyIndexDataContextEventArgs(key, dataContext, index));
        }
        #endregion
    }
}
