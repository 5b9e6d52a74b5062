/*
 * Close-command parameter that closes the first (AtBeginig, index 0) or the last open instance of
 * a key.
 */
namespace WOP
{
    public class CloseWindowByPositionParameter
    {
        public string Key { get; set; }

        public InListPositionEnum InListPosition { get; set; }

        public CloseWindowByPositionParameter()
        {
        }

        public enum InListPositionEnum
        {
            AtBeginig, AtEnd
        }
    }
}
