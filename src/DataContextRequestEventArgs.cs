/*
 * Request data whose handler fills DataContext from the window at Key and Index, or leaves it
 * null.
 */
namespace WOP
{
    public class DataContextRequestEventArgs : KeyIndexEventArgs
    {
        public DataContextRequestEventArgs(string key) : base(key)
        {

        }
        public DataContextRequestEventArgs(string key, int index) : base(key, index)
        {


        }
        public object DataContext { get; set; }
    }
}
