/*
 * Lists compression choices for web sockets; None, being zero, is the default.
 */
namespace Ixvanix.Models.Enums
{
    public enum WebSocketCompressionMode
    {
        None,
        Gzip,
        Deflate,
        Standard,
    }
}
