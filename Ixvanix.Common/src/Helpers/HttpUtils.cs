/*
 * Query-string helpers: one rebuilds a query with its keys in ascending order, and the other
 * appends a query to a URI with the right joiner.
 */
using System.Linq;
using System.Web;

namespace Ixvanix.Common.Helpers;

public static class HttpUtils
{
    public static string SortQueryParamsAscending(string query)
    {
        var parsedQueryData = HttpUtility.ParseQueryString(query);
        // "b=2&a=1" becomes "a=1&b=2". Values are written as the parser decoded them, and a
        // repeated key comes out once with its values joined by commas.
        var res = parsedQueryData
            .AllKeys
            .OrderBy(r => r)
            .Aggregate(string.Empty, (current, key) =>
                current + (key + "=" + parsedQueryData[key] + "&"));

        return res.TrimEnd('&');
    }

    public static string AddQuery(string uri, string query)
    {
        if (uri != null && query != null)
        {
            // Uses "?" when the URI has no query yet, otherwise "&". A null URI or query leaves
            // the URI unchanged.
            uri += uri.Contains("?") ? "&" : "?";
            uri += query;
        }

        return uri;
    }
}
