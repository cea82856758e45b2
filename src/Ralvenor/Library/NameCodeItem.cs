namespace Ralvenor.Library
{
    /// <summary>
    /// A pick-list entry: the text shown and the code it stands for.
    /// </summary>
    public class NameCodeItem
    {
        public string Name { get; set; }
        public string Code { get; set; }
    }
}
