using System;

namespace Ixvanix.Common.SDK
{
    /// <summary>
    /// Marks an exchange that is listed but cannot be added.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class AddDisabledAttribute : Attribute
    {
    }
}
