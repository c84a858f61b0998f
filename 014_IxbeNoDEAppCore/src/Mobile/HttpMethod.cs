/*
 * Lists two HTTP request methods: Get has value 0 and Post has 1.
 */
namespace IxbeNo.DE.App.Core.Mobile
{
    public enum HttpMethod
    {
        Get,
        Post
    }
}
