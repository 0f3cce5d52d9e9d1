namespace Ixvanix.Models.Enums
{
    /// <summary>
    /// Kinds of e-mail the notification service sends; the HTML one also names its template.
    /// </summary>
    public enum EmailType
    {
        TriggeredAlert,
        TriggeredAlertHtml,
    }
}
