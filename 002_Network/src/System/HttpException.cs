/*
 * Exception for HTTP failures, with the standard message constructors plus one that keeps an
 * HttpError.
 */
using System;

namespace System {
	public class HttpException : Exception {
		
		private HttpError mHttpError;
		
		public HttpException() {

		}
		
		public HttpException(string message) : base(message) {
			
		}
		
		public HttpException(string message, Exception inner) : base(message, inner) {
			
		}
		
		public HttpException(HttpError httpError) {
			mHttpError = httpError;
		}
	}
}
