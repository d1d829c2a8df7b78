/*
 * Sends HTTP requests through Unity's WWW class and passes each result to a callback when it
 * finishes. GET and both POST variants create the request, keep it in the www field for
 * getProgress, and start WaitForRequest on CoroutineManager. WaitForRequest polls until the
 * request is done, then turns the response headers into a status code and a content type for the
 * callback.
 */
using System;
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using Warlanders.Util;

namespace Warlanders.Networking
{
    public class HttpClient : MonoBehaviour
    {
        /// <summary>
        /// The callback receives the parsed status, the response text and the content type, which
        /// defaults to application/json.
        /// </summary>
        public delegate void RequestComplete(HttpStatusCode httpStatus, string responseData, string contentType);

		protected bool reqCanceled = false;
        /// <summary>
        /// Holds only the most recently started request, so getProgress reports on that one when
        /// requests overlap.
        /// </summary>
        protected WWW www;

        public virtual WWW GET(string url, Dictionary<string, string> headers, RequestComplete onRequestComplete)
        {
            www = new WWW(url, null, headers);
            CoroutineManager.StartRoutine(WaitForRequest(www, onRequestComplete));

            return www;
        }

        public virtual WWW POST(string url, Dictionary<string, string> post, RequestComplete onRequestComplete)
        {
            WWWForm form = new WWWForm();
			// Every pair becomes a form field, and only the key is logged.
			foreach (KeyValuePair<string, string> var in post)
			{
                form.AddField(var.Key, var.Value);
                Debug.Log("post_arg " + var.Key);

            }

            www = new WWW(url, form);
            CoroutineManager.StartRoutine(WaitForRequest(www, onRequestComplete));

            return www;
        }

        public virtual WWW POST(string url, Dictionary<string, string> headers, string dataStr, RequestComplete onRequestComplete)
        {
            // The body is encoded as UTF-8.
            byte[] data = Encoding.UTF8.GetBytes(dataStr);

            www = new WWW(url, data, headers);
            CoroutineManager.StartRoutine(WaitForRequest(www, onRequestComplete));

            return www;
        }

        private IEnumerator WaitForRequest(WWW www, RequestComplete onRequestComplete)
        {
            // Yielding the WWW object resumes the coroutine when the request finishes; the loop
            // also exits once reqCanceled is set.
            while (!reqCanceled && !www.isDone)
            {
                yield return www;
            }

            // A canceled request is disposed and reported as 409 Conflict with empty text and no
            // content type.
            if (reqCanceled)
            {
                www.Dispose();
                www = null;
                GC.Collect();
                if(onRequestComplete != null) onRequestComplete(HttpStatusCode.Conflict, string.Empty, null);
            }
            else if (www.error == null)
            {
                // A successful request reports the status parsed from the headers, or 200 when
                // there is no status line.
                if (onRequestComplete != null) onRequestComplete(GetStatus(www), www.text, GetContentType(www));
            }
            else
            {
                // A failure with no response reports 417, which callers read as a receive failure.
                HttpStatusCode errorStatus = www.responseHeaders.ContainsKey("STATUS") ? GetStatus(www) : HttpStatusCode.ExpectationFailed;
                if (onRequestComplete != null) onRequestComplete(errorStatus, www.text, GetContentType(www));
            }
        }

        public float getProgress()
        {
            return www != null ? www.progress : 0;
        }

        public void cancel()
        {
        }

        private string GetContentType(WWW www)
        {
            if (!www.responseHeaders.ContainsKey("CONTENT-TYPE"))
            {
                // A missing header falls back to JSON.
                return "application/json";
            }
            return www.responseHeaders["CONTENT-TYPE"];
        }

        private HttpStatusCode GetStatus(WWW www)
        {
            if (!www.responseHeaders.ContainsKey("STATUS"))
            {
                return HttpStatusCode.OK;
            }
            // The second space-separated token of the status line is the numeric code: "HTTP/1.1
            // 404 Not Found" yields "404", which Enum.Parse maps to NotFound.
            string statusLine = www.responseHeaders["STATUS"].Split(' ')[1];
            return (HttpStatusCode)Enum.Parse(typeof(HttpStatusCode), statusLine);
        }
    }
}
