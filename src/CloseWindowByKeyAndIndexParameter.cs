/*
 * Close-command parameter naming a window key and an instance index; an Index of -1, the
 * parameterless default, closes every instance of that key.
 */
namespace WOP
{
    public sealed class CloseWindowByKeyAndIndexParameter
    {
        public CloseWindowByKeyAndIndexParameter(string key, int index)
        {
            this.Key = key;
            this.Index = index;
        }

        public CloseWindowByKeyAndIndexParameter()
        {
            this.Key = null;
            this.Index = -1;
        }

        public string Key { get; set; }
        public int Index { get; set; }
    }
}
