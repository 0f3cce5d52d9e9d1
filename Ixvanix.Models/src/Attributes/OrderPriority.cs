/*
 * A class-level attribute that carries one integer priority. The priority defaults to 1000 when
 * none is given, is set once in the constructor and is exposed read-only.
 */
using System;

namespace Ixvanix.Models.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class OrderPriority : Attribute
    {
        public OrderPriority(int priority = 1000)
        {
            SetPriority(priority);
        }

        int _priority;

        public int Priority
        {
            get
            {
                return _priority;
            }
        }

        void SetPriority(int priority)
        {
            _priority = priority;
        }
    }
}
