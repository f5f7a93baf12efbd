/*
 * Carries one request's outcome: an HTTP or client status code, the response text, and any
 * exception caught.
 */
using System;

namespace Weldaren
{
    public class WeldarenResult
    {
        public WeldarenResult(int code,string response,Exception error)
        {
            Code     = code;
            Response = response;
            Error    = error;
        }
        public int Code{ get; set; }
        public string Response{ get; set; }
        public Exception Error{ get; set; }
    }
}
