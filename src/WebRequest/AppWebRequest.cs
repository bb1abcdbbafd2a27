/*
 * Performs one HTTP request and hands the result back through the Completed event instead of
 * returning it. A caller sets the URL, the method and Parameters, then calls MakeRequest. A GET
 * appends Parameters as a query string and HTML-decodes the body, while any other method posts
 * only the "query" parameter as form data. Cookies from a GET answered with 200 or 201 are kept
 * and attached to the next request from the same instance. A failure, whether a bad status or a
 * thrown exception, arrives as Error with HtmlPage set to an empty string.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System;
using System.Net.Http.Headers;

namespace XMusicsLyrics.WebRequest
{
    /// <summary>
    /// Carries one MakeRequest outcome to Completed subscribers; on success Error stays null.
    /// </summary>
    public class AppWebRequestEventArgs : EventArgs
    {
        public string HtmlPage { get; set; }

        /// <summary>
        /// Either built from the response's reason phrase or the caught exception itself; whenever
        /// it is set, HtmlPage is empty.
        /// </summary>
        public Exception Error { get; set; }
    }

    public class AppWebRequest
    {
        #region Private members
        /// <summary>
        /// Stays null until a GET gets 200 or 201, and each such response replaces it rather than
        /// adding to it.
        /// </summary>
        private CookieContainer _mobjCookieContainer;
        private HttpMethod _mobjMethod;
        /// <summary>
        /// DictToString's output is appended straight onto this value with no '?' added, so any
        /// separator has to be part of the stored URL.
        /// </summary>
        private string _mstrUrl;
        #endregion

        #region Constructor
        /// <summary>
        /// A null or empty URL leaves _mstrUrl null until SetUrl is called; the method starts as
        /// GET.
        /// </summary>
        public AppWebRequest(string strUrl = null)
        {
            if (!string.IsNullOrEmpty(strUrl))
                _mstrUrl = strUrl;


            InitializeObjectRequest();
            _mobjMethod = HttpMethod.Get;
        }
        #endregion

        #region Properties
        public string Encoding { get; set; }

        /// <summary>
        /// When true, a GET waits 500 ms after its response before Completed is raised; the POST
        /// branch ignores it.
        /// </summary>
        public bool WaitBetweenRequest { get; set; }

        /// <summary>
        /// For GET every pair goes into the query string; otherwise only the "query" key is read,
        /// and a missing key throws, which the catch reports as Error.
        /// </summary>
        public Dictionary<string, string> Parameters { get; set; }
        #endregion

        #region Event handling and etc
        // Set up delegate type and completed delegate event
        public delegate void CompletedEventHandler(object sender, AppWebRequestEventArgs args);
        public event CompletedEventHandler Completed;
        #endregion

        #region Web request & response
        
        /// <summary>
        /// An existing dictionary is cleared in place, so other holders of it see it emptied; a new
        /// one is created only when it is null.
        /// </summary>
        public void InitializeObjectRequest()
        {
            if (Parameters != null)
            {
                Parameters.Clear();
                return;
            }

            Parameters = new Dictionary<string, string>();
        }

        /// <summary>
        /// Async void: a failed network call is caught here and reported through Completed with its
        /// Error set.
        /// </summary>
        public async void MakeRequest()
        {
            AppWebRequestEventArgs objArgs = new AppWebRequestEventArgs();
            try
            {
                // A new handler and client are created and disposed on every call, so the only
                // carried state is the cookie container.
                using (var handler = new HttpClientHandler())
                {
                    if (_mobjCookieContainer != null)
                    {
                        handler.CookieContainer = _mobjCookieContainer;
                    }
                    handler.MaxAutomaticRedirections = 3;
                    handler.AllowAutoRedirect = true;
                    using (var httpClient = new HttpClient(handler))
                    {
                        httpClient.DefaultRequestHeaders
                            .Add("User-Agent", "Mozilla/5.0 (Windows NT 10.0) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/42.0.2311.135 Safari/537.36 Edge/14.14393");
                        httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        // Any method other than GET, such as PUT, takes the form-post branch.
                        if (_mobjMethod == HttpMethod.Get)
                        {
                            // Parameters {"q": "a b"} appends "q=a+b".
                            var uri = new System.Uri(_mstrUrl + DictToString(Parameters));
                            var request = new HttpRequestMessage(_mobjMethod, uri);
                            var response = await httpClient.SendAsync(request);
                            // Only 200 and 201 count as success here, while the POST branch
                            // accepts any 2xx.
                            if (response.StatusCode == System.Net.HttpStatusCode.OK || response.StatusCode == System.Net.HttpStatusCode.Created)
                            {
                                // Cookies from earlier responses are dropped; only those set by
                                // this response are kept.
                                _mobjCookieContainer = response.ReadCookies();
                                var html = await response.Content.ReadAsStringAsync();
                                // Entities such as "&amp;" become "&"; POST bodies are passed
                                // through undecoded.
                                objArgs.HtmlPage = WebUtility.HtmlDecode(html);
                            }
                            else
                            {
                                objArgs.HtmlPage = "";
                                objArgs.Error = new Exception(response.ReasonPhrase);
                            }
                            //COMMENTS: CHeck and wait some milliseconds
                            if (WaitBetweenRequest)
                            {
                                await Task.Delay(500);
                            }
                        }
                        else
                        {
                            var uri = new System.Uri(_mstrUrl);
                            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));

                            var data = new Dictionary<string, string>()
                                {
                                    {"query", Parameters["query"]}
                                };
                            var content = new FormUrlEncodedContent(data);
                            var response = await httpClient.PostAsync(uri, content);

                            if (response.IsSuccessStatusCode)
                            {
                                var responseContent = await response.Content.ReadAsStringAsync();
                                objArgs.HtmlPage = responseContent;
                            }
                            else
                            {
                                objArgs.HtmlPage = "";
                                objArgs.Error = new Exception(response.ReasonPhrase);
                            }
                        }

                    }
                }
            }
            catch (Exception e)
            {
                objArgs.HtmlPage = "";
                objArgs.Error = e;
            }
            // Also reached after the catch, so the event fires once per call either way; with no
            // subscribers the result is lost.
            Completed?.Invoke(this, objArgs);
        }

        /// <summary>
        /// Builds "key=value&amp;key=value"; null or empty input gives an empty string.
        /// </summary>
        private static string DictToString(Dictionary<string, string> arrDict)
        {
            if (arrDict == null)
                return string.Empty;
            if (arrDict.Count == 0)
                return string.Empty;

            var strRes = new StringBuilder();
            foreach (var item in arrDict)
            {
                // Values are URL-encoded, spaces becoming '+'; keys are sent as they are.
                strRes.Append(item.Key + "=" + WebUtility.UrlEncode(item.Value) + "&");
            }
            // Drops the trailing '&' left by the loop.
            strRes.Remove(strRes.Length - 1, 1);
            // Values already have '+' for spaces, so this only affects unencoded keys: {"a b":
            // "c"} gives "a+b=c".
            strRes = strRes.Replace(' ', '+');
            return strRes.ToString();
        }

        #endregion
       
        public void SetUrl(string url)
        {
            _mstrUrl = url;
        }

        public void SetMethod(HttpMethod method)
        {
            _mobjMethod = method;
        }
    }
}
