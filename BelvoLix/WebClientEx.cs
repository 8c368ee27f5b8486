/*
 * Extends WebClient so that requests skip the proxy, use a configurable timeout (100 seconds
 * unless a constructor is given one) and can carry a fixed User-Agent and Referer. AsGoogle,
 * AsBing and AsSylevik each set a flag that stays on for the instance's lifetime, and
 * GetWebRequest reads these flags on every request. If more than one flag is set, only the first
 * in the order Google, Bing, Sylevik applies. Apart from downloads, the class can send a HEAD
 * request to a URL and turn the status code into a yes-or-no availability answer.
 */
using System;
using System.Net;
using System.Text;

namespace BelvoLix
{
    public class WebClientEx : WebClient
    {
        private TimeSpan timeout;
        private bool _asGoogle;
        private bool _asBing;
        private bool _asSylevik;

        public WebClientEx()
        {
            this.timeout = TimeSpan.FromSeconds(100);
            this.Proxy = null; // dont use a proxy!
        }

        /// <summary>
        /// OK, Accepted, Found and Moved count as available; every other code gives false,
        /// including the NotFound fallback used when the request fails.
        /// </summary>
        public bool IsUrlAvailable(string url)
        {
            HttpStatusCode status = this.GetRespoonseStatus(url, HttpStatusCode.NotFound);

            switch (status)
            {
                case HttpStatusCode.Accepted:
                    return true;
                case HttpStatusCode.Ambiguous:
                    return false;
                case HttpStatusCode.Found:
                    return true;
                case HttpStatusCode.MethodNotAllowed:
                    return false;
                case HttpStatusCode.Moved:
                    return true;
                case HttpStatusCode.NotFound:
                    return false;
                case HttpStatusCode.OK:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// GetResponse throws WebException for error statuses, and the empty catch swallows it, so
        /// a 404, a timeout or a bad URL all return defaultValue.
        /// </summary>
        public HttpStatusCode GetRespoonseStatus(string url, HttpStatusCode defaultValue = HttpStatusCode.NotFound)
        {
            HttpStatusCode result = defaultValue;
            try
            {
                var request = WebRequest.Create(url);
                request.Proxy = null; // dont use a proxy!
                request.Method = "HEAD";

                using (var response = request.GetResponse() as HttpWebResponse)
                {
                    if (response != null)
                    {
                        result = response.StatusCode;
                        response.Close();
                    }
                }
            }
            catch
            {
            }

            return result;
        }

        public WebClientEx(Encoding encoding)
        {
            this.timeout = TimeSpan.FromSeconds(100);
            this.Encoding = encoding;
            this.Proxy = null; // dont use a proxy!
        }

        /// <summary>
        /// Encoding is not set here, so WebClient's default encoding stays in effect.
        /// </summary>
        public WebClientEx(TimeSpan timeOut)
        {
            this.timeout = timeOut;
            Proxy = null; // dont use a proxy!
        }

        public WebClientEx(Encoding encoding, TimeSpan timeout, bool dontUseProxy = true)
        {
            this.Encoding = encoding;
            this.timeout = timeout;
            if (dontUseProxy)
                this.Proxy = null; // dont use a proxy!
        }

        /// <summary>
        /// Returns this so it can be chained, e.g. new
        /// WebClientEx().AsGoogle().DownloadString(url).
        /// </summary>
        public WebClientEx AsGoogle()
        {
            _asGoogle = true;
            return this;
        }

        public WebClientEx AsBing()
        {
            _asBing = true;
            return this;
        }

        public WebClientEx AsSylevik()
        {
            _asSylevik = true;
            return this;
        }

        protected override WebRequest GetWebRequest(Uri uri)
        {
            WebRequest result = base.GetWebRequest(uri);
            result.Proxy = null; // dont use a proxy!
            // The milliseconds are clamped before the int cast, so TimeSpan.FromDays(30) gives
            // 2,592,000,000 ms, which becomes 2,147,483,647 instead of overflowing to a negative
            // value.
            result.Timeout = (int)Math.Min((double)int.MaxValue, this.timeout.TotalMilliseconds);
            // The cast to HttpWebRequest throws for non-HTTP requests such as file URIs; the empty
            // catch then returns the request without the extra headers.
            try
            {
                if (_asGoogle)
                {
                    ((HttpWebRequest)result).UserAgent = "Mozilla/5.0 (Windows; U; Windows NT 6.0; en-US; rv:1.9.1.7) Gecko/20091221 Firefox/3.5.7";
                    ((HttpWebRequest)result).Referer = "https://maps.google.com/";
                }
                else if (_asBing)
                {
                    ((HttpWebRequest)result).UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:7.0.1) Gecko/20100101 Firefox/7.0.1";
                    ((HttpWebRequest)result).Referer = "https://www.bing.com/maps/";
                }
                else if (_asSylevik)
                {
                    ((HttpWebRequest)result).UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:7.0.1) Gecko/20100101 Firefox/7.0.1";
                    ((HttpWebRequest)result).Referer = "https://reseller.shop.example/";
                }
            }
            catch { }
            return result;
        }
    }
}
