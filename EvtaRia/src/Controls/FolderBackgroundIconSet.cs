namespace EvtaRia.Controls
{
    /// <summary>The icon sets FolderBackground can tile.</summary>
    public enum FolderBackgroundIconSet
    {
        FileManager,
        RssReader,
        SecureNotes,
        ImagePlaceholder,
        Trading,
        Monitoring,
    }
}
