namespace Ixvanix.App.Models
{
    /// <summary>
    /// A stored child-window location, keyed by the window's name (InitializeDatabaseHandler).
    /// </summary>
    public class ChildWindowLocationInfo
    {
        public string Name { get; set; }
    }
}
