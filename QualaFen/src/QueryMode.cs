/// <summary>Status of a <see cref="Filter"/>; every status but Disabled keeps the filter active.</summary>
internal enum QueryMode { Active, Disabled }
