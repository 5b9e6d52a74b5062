namespace WOP
{
    public class IsOpenEventArgs : KeyEventArgs
    {
        public IsOpenEventArgs(string key)
            : base(key)
        {
            // IsOpen stays false unless a handler sets it, so an unhandled query reads as closed.
            this.IsOpen = false;
        }
        public IsOpenEventArgs(string key, int index)
            : base(key)
        {
            this.IsOpen = false;
            // The handler answers for the instance at Index of a multiple-instance key.
            this.Index = index;
        }
        public bool IsOpen
        {
            get;
            set;
        }
        public int Index
        {
            get;
            private set;
        }
    }
}
