using System;

namespace System {
	/// <summary>
	/// One failed request: a code and the message to show or log. Server codes come from the "error"
	/// key of a reply and double as mst_error_message_id; the client-side codes sit in the 400000
	/// range, where Misc.postResult also puts an undecodable reply (400000).
	/// </summary>
	public class HttpError {

		public enum ERROR : long {
			//---- server ----
			MAINTENANCE						= 100000,	// メンテナンス中
			MAIL_ADDRESS_CONFLICT			= 200001,	// メールアドレスが登録済み
			GOOGLE_PLUS_ID_CONFLICT			= 200002,	// GooglePlusのIDが登録済み
			WELDAREN_ID_NOT_EXIST			= 200003,	// WELDARENのIDが未登録
			WELDAREN_ID_PASSWORD_UNMATCH	= 200004,	// WELDARENのパスワードが違う

			//---- client ----
			SYSTEM_CRITICAL					= 400000,	// 通信・解析の失敗
			CLIENT_TIMEOUT					= 400001,	// タイムアウト
			CANNOT_SAVE						= 400100,	// セーブデータの保存失敗
			CANNOT_SAVE_FILE				= 400101,
			CANNOT_SAVE_TERMINATE			= 400102,
			ERROR_FILE_SAVE					= 400103,
			ERROR_INITIALISE_CANNOT_SAVE	= 400104,
			SAVE_FAILED						= 400105,
		}

		public ERROR mError;
		public string mErrorMessage;

		public HttpError(ERROR error, string errorMessage) {
			mError = error;
			mErrorMessage = errorMessage;
		}

		/// <summary>
		/// error is the code as it came in a reply, a boxed long from MessagePack. A value that is not a
		/// number (or null) counts as SYSTEM_CRITICAL.
		/// </summary>
		public HttpError(object error, string errorMessage) {
			mError = toError(error);
			mErrorMessage = errorMessage;
		}

		static ERROR toError(object error) {
			if (error is long) {
				return (ERROR)(long)error;
			}
			if (error == null) {
				return ERROR.SYSTEM_CRITICAL;
			}
			try {
				return (ERROR)Convert.ToInt64(error, Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception) {
				return ERROR.SYSTEM_CRITICAL;
			}
		}
	}
}
