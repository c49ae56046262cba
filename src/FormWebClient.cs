/*
 * Extends WebClient so that every request it builds gets a timeout, 5000 ms unless changed. When
 * form fields were passed to the constructor, the request also becomes a POST whose URL-encoded
 * UTF-8 body is written before the request is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;

public class FormWebClient : WebClient
{
    private int timeout;
    private Dictionary<string, string> postParams;
    public FormWebClient(Dictionary<string, string> postParams = null)
    {
        timeout = 5000;
        this.postParams = postParams;
    }

    public int Timeout
    {
        get { return timeout; }
        set { timeout = value; }
    }

    protected override WebRequest GetWebRequest(Uri address)
    {
        WebRequest request = base.GetWebRequest(address);
        // Compares the exact runtime type, so only a plain HttpWebRequest receives the timeout.
        if (request.GetType() == typeof(HttpWebRequest))
        {
            ((HttpWebRequest)request).Timeout = timeout;
        }
        // A null dictionary leaves the request as WebClient built it; an empty one still sends a
        // POST with an empty body.
        if (postParams != null)
        {
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded; charset=utf-8";
            StringBuilder message = new StringBuilder();
            // Example: {a:"1", b:"x y"} becomes "a=1&b=x+y"; the flag keeps the '&' off the first
            // pair.
            bool first = true;

            foreach (KeyValuePair<string, string> element in postParams)
            {
                if (first)
                {
                    first = false;
                    // Keys and values are URL encoded, so "&", "=" or
                    // spaces in them do not change the parsed form.
                    message.Append(string.Format("{0}={1}", WebUtility.UrlEncode(element.Key), WebUtility.UrlEncode(element.Value)));
                }
                else
                {
                    message.Append(string.Format("&{0}={1}", WebUtility.UrlEncode(element.Key), WebUtility.UrlEncode(element.Value)));
                }
            }
            byte[] postData = Encoding.UTF8.GetBytes(message.ToString());
            // The length is the UTF-8 byte count, and it is set before the request stream is
            // opened.
            request.ContentLength = postData.Length;
            var requestStream = request.GetRequestStream();
            requestStream.Write(postData, 0, postData.Length);
            requestStream.Close();
        }
        return request;
    }
}
