/*
 * Request data whose handler fills Count with the open instances of Key.
 */
namespace WOP
{
    public class CountRequestEventArgs : KeyEventArgs
    {
        public CountRequestEventArgs(string key) : base(key)
        {

        }
        public int Count { get; set; }
    }
}
