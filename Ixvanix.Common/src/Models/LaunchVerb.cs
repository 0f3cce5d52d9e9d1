using System;

namespace Ixvanix.Common.Models
{
    /// <summary>
    /// Base of the command-line verbs the app is launched with; its attribute is inherited, so each verb class is
    /// found by it.
    /// </summary>
    [LaunchVerb]
    public abstract class LaunchVerb
    {
    }

    /// <summary>
    /// Marks the classes the command line is parsed into.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class LaunchVerbAttribute : Attribute
    {
    }
}
