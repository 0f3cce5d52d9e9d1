using System;

namespace Ixvanix.Common.SDK
{
    /// <summary>
    /// Defines the exchange name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public class ExchangeNameAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExchangeNameAttribute"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        public ExchangeNameAttribute(string name)
        {
            // The display name starts out equal to the name and can be set separately afterwards.
            Name = DisplayName = name;
        }

        /// <summary>
        /// Gets name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }
        /// <summary>
        /// Gets display name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string DisplayName { get; set; }
    }
}
