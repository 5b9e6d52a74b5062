/*
 * Key event data with an instance index; the key-only constructor gives -1, which close requests
 * treat as every instance of the key.
 */
namespace WOP
{
    public class KeyIndexEventArgs : KeyEventArgs
    {
        public KeyIndexEventArgs(string key)
            : base(key)
        {
            this.Index = -1;
        }
        public KeyIndexEventArgs(string key, int index)
            : base(key)
        {
            this.Index = index;
        }
        public int Index
        {
            get;
            private set;
        }
    }
}
