/*
 * Asks the window handler to identify a window by hash code; the handler fills Key and Index, and
 * a blank Key means no window was found.
 */
namespace WOP
{
    using System;

    public class WindowByHashCodeEvntArgs : EventArgs
    {
        public WindowByHashCodeEvntArgs(int hashcode)
        {
            Index = -1;
            Hashcode = hashcode;
        }

        public int Hashcode
        {
            get;
            private set;
        }

        public string Key
        {
            get;
            set;
        }

        public int Index
        {
            get;
            set;
        }
    }
}
