/*
 * Base event data carrying the window definition key that a request or report concerns.
 */
using System;

namespace WOP
{
    public class KeyEventArgs : EventArgs
    {
        public KeyEventArgs(string key)
        {
            this.Key = key;
        }

        public string Key
        {
            get;
            private set;
        }
    }
}
