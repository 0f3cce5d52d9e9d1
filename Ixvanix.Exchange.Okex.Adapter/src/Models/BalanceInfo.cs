using Newtonsoft.Json;
using System.Collections.Generic;

// ReSharper disable MissingBlankLines
// ReSharper disable SuggestVarOrType_BuiltInTypes
// ReSharper disable JoinDeclarationAndInitializer
// ReSharper disable RedundantExplicitArrayCreation
// ReSharper disable SuggestVarOrType_Elsewhere
// ReSharper disable ConvertTypeCheckToNullCheck
// ReSharper disable ParameterHidesMember
// ReSharper disable EmptyConstructor
#pragma warning disable CS8618

namespace Ixvanix.Exchange.Okex.Models;

/// <summary>
/// Account balance summary. Every number is kept as the string the server sent.
/// </summary>
class BalanceInfo
{
    //Constructor
    public BalanceInfo() { }


    //Property
    [JsonProperty("adjEq")] public string AdjEq { get; set; }

    /// <summary>
    /// The list holds a breakdown for each currency.
    /// </summary>
    [JsonProperty("details")] public List<Detail> Details { get; set; }

    [JsonProperty("imr")] public string Imr { get; set; }

    [JsonProperty("isoEq")] public string IsoEq { get; set; }

    [JsonProperty("mgnRatio")] public string MgnRatio { get; set; }

    [JsonProperty("mmr")] public string Mmr { get; set; }

    [JsonProperty("notionalUsd")] public string NotionalUsd { get; set; }

    [JsonProperty("ordFroz")] public string OrdFroz { get; set; }

    [JsonProperty("totalEq")] public string TotalEq { get; set; }

    /// <summary>
    /// Update time as sent by the server.
    /// </summary>
    [JsonProperty("uTime")] public string UTime { get; set; }
}
