/*
 * Runs each request as a coroutine on this component. POST sends the query as a UTF-8
 * form-urlencoded body, and any other method appends it to the url after "?". Once the WWW
 * finishes, the callback gets one WeldarenResult with the parsed status, the body and the error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Weldaren
{
    public delegate void AsyncRequestCallback(WeldarenResult result);

    /// <summary>
    /// Sends WeldarenApi's requests through WWW and calls back with the HTTP status and the body;
    /// a request that gets no answer calls back with HTTP_STATUS_CODE_CLIENTERROR and the error.
    /// </summary>
    public class RequestManager : MonoBehaviour
    {
        public void AsyncWebRequest(string url, string query, string method, AsyncRequestCallback onReceive)
        {
            StartCoroutine(_request(url, query, method, onReceive));
        }

        private IEnumerator _request(string url, string query, string method, AsyncRequestCallback onReceive)
        {
            WWW www;
            if (method == "POST")
            {
                Dictionary<string, string> headers = new Dictionary<string, string>()
                {
                    {"Content-Type", "application/x-www-form-urlencoded"}
                };
                www = new WWW(url, Encoding.UTF8.GetBytes(query), headers);
            }
            else
            {
                www = new WWW(url + "?" + query);
            }
            yield return www;

            // The code is the second word of the STATUS line, so "HTTP/1.1 404 Not Found" gives
            // 404. Without that header it stays the client-error value, and a second word that is
            // not a number leaves 0.
            int code = WeldarenApi.HTTP_STATUS_CODE_CLIENTERROR;
            string status;
            if (www.responseHeaders.TryGetValue("STATUS", out status))
            {
                string[] parts = status.Split(' ');
                if (parts.Length > 1) int.TryParse(parts[1], out code);
            }
            Exception error = www.error != null ? new Exception(www.error) : null;
            // The body is replaced by an empty string only when there is an error and no status
            // was parsed.
            onReceive(new WeldarenResult(code, www.error == null || code != WeldarenApi.HTTP_STATUS_CODE_CLIENTERROR ? www.text : string.Empty, error));
            www.Dispose();
        }
    }
}
