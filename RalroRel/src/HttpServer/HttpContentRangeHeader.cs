/*
 * Range header type that is always named "Content-Range".
 */
namespace RalroRel.HttpServer
{
	public class HttpContentRangeHeader : HttpRangeHeader
	{
		public HttpContentRangeHeader(long from, long to, long size) : base(from, to, size)
		{
			this.Name = "Content-Range";
		}
	}
}
