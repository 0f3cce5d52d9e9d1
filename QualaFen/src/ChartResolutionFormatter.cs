/// <summary>
/// Converts a chart resolution given in minutes to a display interval. Values under an hour gain an
/// "m" ('15' → '15m'), the listed hour multiples become "H" ('240' → '4H'), anything else passes
/// through unchanged, and null or empty returns null.
/// </summary>
public static class ChartResolutionFormatter
{
    public static string ToChartInterval(string value) => string.IsNullOrEmpty(value) ? null : (value switch
    {
        "1" or "3" or "5" or "15" or "30" => value + "m",
        "60" => "1H",
        "120" => "2H",
        "240" => "4H",
        "360" => "6H",
        "480" => "8H",
        "720" => "12H",
        _ => value
    });
}
