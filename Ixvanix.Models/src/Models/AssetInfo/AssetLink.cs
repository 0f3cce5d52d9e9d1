/*
 * A serializable pair of a link address and its AssetLinkType, with public setters for both.
 */
using System;
using Ixvanix.Models.Enums;

namespace Ixvanix.Models.Models.AssetInfo
{
    [Serializable]
    public class AssetLink
    {
        public AssetLink()
        {
            
        }

        public String Url { get; set; }

        public AssetLinkType Type { get; set; }
    }
}
