/*
 * Turns a response's Set-Cookie headers into a new CookieContainer scoped to the request URI, so
 * AppWebRequest can send them back on its next call.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;

namespace XMusicsLyrics.WebRequest
{
    public static class HttpExtensions
    {
        public static CookieContainer ReadCookies(this HttpResponseMessage response)
        {
            var uri = response.RequestMessage.RequestUri;
            var cookieContainer = new CookieContainer();
            // Without Set-Cookie the container is empty, and it still replaces the caller's stored
            // cookies.
            if (response.Headers.TryGetValues("set-cookie", out IEnumerable<string> cookies))
            {
                foreach (var cookie in cookies)
                {
                    cookieContainer.SetCookies(uri, cookie);
                }
            }
            return cookieContainer;
        }
    }
}
