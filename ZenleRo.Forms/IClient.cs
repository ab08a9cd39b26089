/*
 * Supplies an HTTP client handler, returned untyped as object.
 */
namespace ZenleRo.Forms
{
    public interface IClient
    {
        object GetHttpClientHandler();
    }
}
