namespace WOP.Example
{
    /// <summary>
    /// Data context of the "Edit" window, created by its WindowDefinition.
    /// </summary>
    public class EditModel
    {
        public string Text { get; set; }
    }
}
