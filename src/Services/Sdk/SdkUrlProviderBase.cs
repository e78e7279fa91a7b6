/*
 * Tries candidate URLs in the given order with HEAD requests and returns the first one that
 * answers 200 OK, or null when none does or no URL is passed.
 */
using System;
using System.Net;
using System.Threading.Tasks;

namespace PriraRa.Installer.Services.Sdk
{
    public abstract class SdkUrlProviderBase
    {
        protected static async Task<string> FindWorkingSdkWebPathAsync(params string[] urls)
        {
            foreach (var url in urls)
            {
                try
                {
                    var request = (HttpWebRequest)WebRequest.Create(url);
                    request.Method = "HEAD";

                    // A 4xx or 5xx status makes GetResponseAsync throw a WebException, which the
                    // catch logs before moving on; other non-error statuses fall through to the
                    // next URL.
                    using (var response = (HttpWebResponse)await request.GetResponseAsync())
                    {
                        if (response.StatusCode == HttpStatusCode.OK)
                            return url;
                    }
                }
                catch (Exception exception)
                {
                    Logger.Log(exception);
                }
            }

            return null;
        }
    }
}
