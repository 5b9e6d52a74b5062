/*
 * Describes a closed window to Closed subscribers: its key, optional index, dialog result and data
 * context, all fixed at construction.
 */
namespace WOP
{
    public class WindowCloseEventArgs : KeyIndexEventArgs
    {
        public WindowCloseEventArgs(string key)
            : base(key)
        {
            // Overloads without a result leave Result null, which a WindowClosedTrigger with
            // DialogResult set never matches. DataContext stays null unless one of the two
            // data-context overloads is used.
            Result = null;
        }

        public WindowCloseEventArgs(string key, int index)
            : base(key, index)
        {
            Result = null;
        }

        public WindowCloseEventArgs(string key, bool? result)
            : base(key)
        {
            Result = result;
        }

        public WindowCloseEventArgs(string key, int index, bool? result)
            : base(key, index)
        {
            Result = result;
        }

        public WindowCloseEventArgs(string key, bool? result, object dataContext)
            : base(key)
        {
            Result = result;
            DataContext = dataContext;
        }

        public WindowCloseEventArgs(string key, int index, bool? result, object dataContext)
           : base(key, index)
        {
            Result = result;
            DataContext = dataContext;
        }

        public bool? Result
        {
            get;
            private set;
        }

        public object DataContext
        {
            get;
            private set;
        }
    }
}
