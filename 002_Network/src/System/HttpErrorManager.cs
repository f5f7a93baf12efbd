using System;
using System.Collections.Generic;

namespace System {
	/// <summary>
	/// The errors recorded by the requests, oldest first, until someone clears them.
	/// </summary>
	public class HttpErrorManager {

		static HttpErrorManager mInstance;

		public static HttpErrorManager instance {
			get {
				if (mInstance == null) {
					mInstance = new HttpErrorManager();
				}
				return mInstance;
			}
		}

		Queue<HttpError> mErrors = new Queue<HttpError>();

		public void add(HttpError error) {
			mErrors.Enqueue(error);
		}

		public bool has() {
			return mErrors.Count > 0;
		}

		/// <summary>
		/// The oldest error, left in place; null when there is none.
		/// </summary>
		public HttpError peek() {
			return mErrors.Count > 0 ? mErrors.Peek() : null;
		}

		public void clear() {
			mErrors.Clear();
		}
	}
}
