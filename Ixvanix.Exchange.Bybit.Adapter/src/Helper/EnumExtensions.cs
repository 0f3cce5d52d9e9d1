using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Ixvanix.Exchange.Bybit.Helper
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The [Display(Name)] of an enum member, or the member name when it has none.
        /// </summary>
        public static string DisplayName(this Enum value) =>
            value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DisplayAttribute), false).OfType<DisplayAttribute>().FirstOrDefault()?.Name ?? value.ToString();
    }
}
