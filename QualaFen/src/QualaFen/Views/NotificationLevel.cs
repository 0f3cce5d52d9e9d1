/*
 * Four notification severities, from Information at zero up to Error.
 */
namespace QualaFen.Views
{
    internal enum NotificationLevel
    {
        Information = 0,
        Success = 1,
        Warning = 2,
        Error = 3,
    }
}
