/*
 * Group names for scheduled jobs and triggers, and the main database name.
 */
namespace Ixvanix.Common
{
    public static class Constants
    {
        public const string JobGroup = "Jobs";

        public const string TriggerGroup = "Triggers";

        public const string ApplicationDatabase = "main";
    }
}
