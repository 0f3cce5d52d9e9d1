/*
 * Three requirement levels, with values zero to two: Disabled, Optional, Required.
 */
namespace QualaFen.Views
{
    internal enum RequirementLevel
    {
        Disabled = 0,
        Optional = 1,
        Required = 2,
    }
}
