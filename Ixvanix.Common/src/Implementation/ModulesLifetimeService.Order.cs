using System;
using System.Reflection;
using Ixvanix.Models.Attributes;

namespace Ixvanix.Common.Implementation
{
    public partial class ModulesLifetimeService
    {
        /// <summary>
        /// The type's OrderPriority; a type without one gets the attribute's default priority.
        /// </summary>
        private static int GetOrder(Type type) => (type.GetCustomAttribute<OrderPriority>() ?? new OrderPriority()).Priority;
    }
}
