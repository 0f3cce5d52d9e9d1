// Ixvanix.Common.Constants is named only by this plug-in; it is declared here because
// Ixvanix.Common already holds a class of that name (the compiler warns CS0435 and uses this).
namespace Ixvanix.Common.Constants
{
    public static class Constant
    {
        public static class HttpMethod
        {
            public const string GET = "GET";
            public const string POST = "POST";
        }
    }
}
