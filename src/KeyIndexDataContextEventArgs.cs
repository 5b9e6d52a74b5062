/*
 * Read-only event data pairing a window key with a data context and an instance index. Without an
 * index argument the index is -1, the value the behavior uses for single-instance windows.
 */
namespace WOP
{
    public class KeyIndexDataContextEventArgs : KeyEventArgs
    {
        public KeyIndexDataContextEventArgs(string key, object datacontext)
            : base(key)
        {
            this.Index = -1;
            this.DataContext = datacontext;
        }
        public KeyIndexDataContextEventArgs(string key, object datacontext, int index)
            : base(key)
        {
            this.Index = index;
            this.DataContext = datacontext;
        }
        public int Index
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
