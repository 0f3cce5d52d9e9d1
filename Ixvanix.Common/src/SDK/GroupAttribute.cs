using System;

namespace Ixvanix.Common.SDK
{
    /// <summary>
    /// Defines the Group for class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class GroupAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupAttribute" /> class.
        /// </summary>
        /// <param name="groupName">The group name.</param>
        public GroupAttribute(string groupName)
        {
            // Only one group per class, since AllowMultiple is false.
            SetName(groupName);
        }

        /// <summary>
        /// Gets the group name.
        /// </summary>
        /// <value>
        /// The group name.
        /// </value>
        public string Name { get; private set; }

        /// <summary>
        /// Sets the group name.
        /// </summary>
        /// <param name="name">The name.</param>
        private void SetName(string name)
        {
            Name = name;
        }
    }
}
