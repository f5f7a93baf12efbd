/*
 * Provides static helpers for a Unity client: Graphics handles textures, line drawing, 2D picking
 * and four-way direction snapping, while Misc handles encryption, encoding, server requests and
 * record lists. Outgoing parameters are packed with MessagePack, AES-encrypted and Base64-encoded
 * into form fields; postResult undoes the steps named by the X-BINARY-STATUS header and throws
 * HttpException on any error. A successful postResult stores server time, client time and
 * supported version in shared static fields. getPseudoServerTime and every time-window record
 * filter read those times, so a response must be processed first. Record helpers expect
 * List<object> of string-keyed dictionaries holding long numbers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

using MiniMessagePack;

using Library;

using MiniJSON;

namespace Tools {
	/// <summary>
	/// Stateless helpers that work in the XY plane with a camera and Unity's 2D physics.
	/// </summary>
	public class Graphics {
		/// <summary>
		/// Axis unit vectors in the XY plane; Down and Left are the negatives of Up and Right.
		/// </summary>
		static public Vector3 Up = new Vector3(0.0f, 1.0f, 0.0f);
		static public Vector3 Down = new Vector3(0.0f, -1.0f, 0.0f);
		static public Vector3 Left = new Vector3(-1.0f, 0.0f, 0.0f);
		static public Vector3 Right = new Vector3(1.0f, 0.0f, 0.0f);

		/// <summary>
		/// 1色のテクスチャを作る
		/// </summary>
		static public Texture2D createPlaneTexture2D(int w, int h,TextureFormat textureFormat, Color color) {
			// 単色のテクスチャを生成
			Texture2D texture = new Texture2D (w, h, textureFormat, false);
			// Every pixel is written here. Apply uploads the change to the GPU, and the
			// texture shows nothing new until it runs.
			Color[] colors = new Color[w * h];
			// One colour entry per pixel, e.g. w = 4 and h = 2 give an 8-entry array.
			for (int i = 0; i < colors.Length; i++) colors[i] = color;
			texture.SetPixels(colors);
			texture.Apply();

			return texture;
		}

		/// <summary>
		/// ラインを描く
		/// </summary>
		static public void renderLine(List<Vector3> list,Camera camera,LineRenderer lineRenderer,bool screenToWorld=false){
			// Enabling first makes a previously hidden renderer show the new line.
			lineRenderer.enabled = true;
			// The vertex count is reset to the list size on every call, so a shorter list shrinks
			// the line instead of keeping old points, and SetPosition below stays within that
			// count.
			lineRenderer.SetVertexCount(list.Count);

			for (int i = 0;i < list.Count;i++) {
				Vector3 v;
				// スクリーン座標からワールド座標に変換する
				v = screenToWorld ? camera.ScreenToWorldPoint(list[i]) : list[i];
				// z is overwritten after any conversion, so every point lies on the z = 1 plane
				// whatever depth ScreenToWorldPoint produced.
				v.z = 1;
				lineRenderer.SetPosition(i,v);
			}
		}

		/// <summary>
		/// Converts the mouse position to world space and returns null when no 2D collider covers
		/// that point; otherwise it returns the object of the collider reported by a downward ray
		/// cast from the same point.
		/// </summary>
		static public GameObject getHitObject(Camera camera, Vector3 mousePosition) {
			// screen space to world space
			Vector3 pos = camera.ScreenToWorldPoint(mousePosition);

			// OverlapPoint only decides whether anything is under the point; the returned object
			// comes from the raycast below.
			Collider2D hitObject2D = Physics2D.OverlapPoint(pos);
			if (hitObject2D == null) return null;

			RaycastHit2D hitInfo2D = Physics2D.Raycast(pos, -(Vector2)Vector2.up);
			return hitInfo2D.collider.gameObject;
		}

		/**
		 * 指定した方向ベクトルを4方向に量子化します
		 */
		public enum DIRECTION4
		{
			// 0 1 2
			CENTER = 0,        //---0
			/// <summary>
			/// Each direction is its own bit (1, 2, 4, 8), so callers can OR several together for
			/// the enable mask of calcDirection4; CENTER is the empty mask.
			/// </summary>
			UP = 1 << 0,        //--2-
			DOWN = 1 << 1,        //--1-
			LEFT = 1 << 2,        //-4--
			RIGHT = 1 << 3,        //8---
		};

		/**
		 * 指定した方向ベクトルを4方向に量子化します
		 *
		 * @param direction 方向ベクトル
		 * @param enable    有効フラグ(OR可)
		 * @return 量子化後の方向ベクトル
		 */
		static public DIRECTION4 calcDirection4(Vector3 direction, DIRECTION4 enable)
		{
			//        r
			// +y(UP)   / \
			//         /   \
			//        | ^   |
			//        |  -->|+x(RIGHT)
			//        |     |
			//        | <-- |-x(LEFT)
			//        | --- |
			//         \   /
			//   ^      \ /      ^
			//   | to    |        | from
			//   |       |        |
			//         /   \
			//        /     \
			// -y(DOWN)

			// ベクトルの大きさが一定以下の場合は無視する
			if (Vector3.SqrMagnitude(direction) < 0.0001f)
			{
				// Vectors shorter than 0.01 (squared length below 0.0001) count as no input.
				return DIRECTION4.CENTER;
			}

			// Each flag is read by masking, so enable = UP | LEFT turns on exactly those two
			// directions.
			bool enableUp    = (enable & DIRECTION4.UP   ) == DIRECTION4.UP;
			bool enableDown  = (enable & DIRECTION4.DOWN ) == DIRECTION4.DOWN;
			bool enableLeft  = (enable & DIRECTION4.LEFT ) == DIRECTION4.LEFT;
			bool enableRight = (enable & DIRECTION4.RIGHT) == DIRECTION4.RIGHT;

			// After normalizing, the 0.5 limits below are the sine and cosine of 30 degrees, so
			// they measure how far the vector leans toward an axis.
			direction = Vector3.Normalize(direction);

			// Each gate is true when its direction is disabled or the vector leans no more than
			// 0.5 toward it; the vertical gates restrict LEFT and RIGHT and the horizontal gates
			// restrict UP and DOWN. With all four enabled, only vectors within 30 degrees of an
			// axis snap: (0.707, 0.707) fails UP on enableLR and RIGHT on enableUD and ends as
			// CENTER.
			bool enableUD = !enableUp   || direction.y <=  0.5f;
			bool enableDU = !enableDown || direction.y >= -0.5f;
			bool enableLR = !enableRight || direction.x <=  0.5f;
			bool enableRL = !enableLeft  || direction.x >= -0.5f;

			// Tests run in the order UP, DOWN, LEFT, RIGHT. With only UP and DOWN enabled, both
			// horizontal gates are always true, so (0.9, 0.1) returns UP.
			if(enableUp && direction.y > 0.0f && enableRL && enableLR)
			{
				return DIRECTION4.UP;
			}
			if(enableDown && direction.y < 0.0f && enableRL && enableLR)
			{
				return DIRECTION4.DOWN;
			}
			if(enableLeft && direction.x < 0.0f && enableDU && enableUD)
			{
				return DIRECTION4.LEFT;
			}
			if(enableRight && direction.x > 0.0f && enableDU && enableUD)
			{
				return DIRECTION4.RIGHT;
			}

			// Reached for the diagonal bands excluded by the gates, or when the vector points only
			// toward disabled directions.
			return DIRECTION4.CENTER;
		}

		/// <summary>
		/// Rotates about Z only: Atan2 gives the angle from +X, and subtracting 90 makes +Y map to
		/// 0 degrees; for example (1, 0) gives -90 and (-1, 0) gives 90.
		/// </summary>
		static public Quaternion directionToQuaternion(Vector3 direction) {
			return new Quaternion(){
				eulerAngles = new Vector3(0.0f,0.0f,Mathf.Atan2(direction.y,direction.x) * Mathf.Rad2Deg - 90),
			};
		}

		/// <summary>
		/// For a unit normal n, r = 2 gives a mirror reflection and r = 1 removes the normal
		/// component; e.g. e = (1, -1, 0), n = (0, 1, 0), r = 2 gives (1, 1, 0), normalized to
		/// (0.707, 0.707, 0). The result is always normalized, so the incoming speed is not kept.
		/// </summary>
		public static Vector3 reflectionVector(Vector3 e,Vector3 n,float r) {
			return Vector3.Normalize((n * (Vector3.Dot(-e,n) * r)) + e);
		}

		/// <summary>
		/// ローディングアニメーションを開始する
		/// </summary>
		public static void startLoadingIndicator() {
			// The large Android style is set before starting; the indicator stays up until
			// stopLoadingIndicator is called.
			Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
			Handheld.StartActivityIndicator();
		}

		/// <summary>
		/// ローディングアニメーションを停止する
		/// </summary>
		public static void stopLoadingIndicator() {
			Handheld.StopActivityIndicator();
		}
	}

	/// <summary>
	/// Static helpers shared across the client; postResult writes the m-prefixed fields, and
	/// setRefundUrl and getPseudoServerTime read them.
	/// </summary>
	public class Misc {

		/// <summary>
		/// Form field names: c carries the encrypted parameters, s the session key, and ec the user
		/// data encrypted with ERROR_CRYPT_KEY.
		/// </summary>
		public const string CRYPT_PARAM_NAME = "c";
		public const string SESSION_PARAM_NAME = "s";
		public const string ERROR_CRYPT_PARAM_NAME = "ec";
		/// <summary>
		/// Its UTF-8 bytes encrypt the ec field and also decrypt responses marked Error Crypted, so
		/// the server must use the same value.
		/// </summary>
		public const string ERROR_CRYPT_KEY = "ERROR_CRYPT_KEY_PLACEHOLDER_0000";

		/// <summary>
		/// Updated from supported_version on each successful postResult.
		/// </summary>
		static public int mServerSupportedVersion;
		/// <summary>
		/// This field, the two refund URL fields and mUserId are written only when a response
		/// carries an error key; setRefundUrl then rewrites mServiceEndRefundUrl in place.
		/// </summary>
		static public string mServiceEndMessage;
		static public string mServiceEndRefundUrl;
		static public string mServiceEndRefundUrlCryptKey;
		static public int mUserId;

		/// <summary>
		/// 値の交換
		/// </summary>
		static public void swap<T>(ref T l,ref T r) {
			T temp;
			temp = l;
			l = r;
			r = temp;
		}

		/// <summary>
		/// 並び替え
		/// </summary>
		static public void shuffle<T>(ref List<T> l) {
			// Fisher–Yates shuffle from the end of the list: each pass swaps a random
			// earlier-or-same index into position count. With 3 items, count goes to 2 (n in
			// 0..2), then 1 (n in 0..1), and the loop stops. Lists of 0 or 1 items are left
			// unchanged.
			int count = l.Count;
			while(count > 1) {
				count--;

				// The int overload of Random.Range excludes its upper bound, so count + 1 lets
				// index count be chosen and leave that item in place.
				int n = UnityEngine.Random.Range(0,count + 1);
				T temp = l[n];
				l[n] = l[count];
				l[count] = temp;
			}
		}

		/// <summary>
		/// Encrypts the blowfish.
		/// </summary>
		/// <returns>The blowfish.</returns>
		/// <param name="data">Data.</param>
		/// <param name="key">Key.</param>
		static public Byte[] encryptBlowfish(Byte[] data,string key) {
			// Each Blowfish helper builds a new cipher from the key on every call and runs it in
			// CBC mode; the string and byte overloads differ only in the key type passed to the
			// constructor.
			Library.BlowFish bf = new Library.BlowFish(key);
			return bf.Encrypt_CBC(data);
		}

		static public Byte[] encryptBlowfish(Byte[] data,Byte[] key) {
			Library.BlowFish bf = new Library.BlowFish(key);
			return bf.Encrypt_CBC(data);
		}

		/// <summary>
		/// Decryptblowfishs the specified data and key.
		/// </summary>
		/// <param name="data">Data.</param>
		/// <param name="key">Key.</param>
		static public Byte[] decryptBlowfish(Byte[] data,string key) {
			Library.BlowFish bf = new Library.BlowFish(key);
			return bf.Decrypt_CBC(data);
		}

		static public Byte[] decryptBlowfish(Byte[] data,Byte[] key) {
			Library.BlowFish bf = new Library.BlowFish(key);
			return bf.Decrypt_CBC(data);
		}

		/// <summary>
		/// AESによる暗号化
		/// </summary>
		/// <returns>The aes.</returns>
		/// <param name="data">Data.</param>
		/// <param name="key">Key.</param>
		static public Byte[] encryptAes(Byte[] data,string key) {
			// A fresh Aes128 is built per call; the byte-key overloads are the ones the request
			// and response helpers below use.
			Library.Aes128 aes128 = new Library.Aes128(key);

			return aes128.encryptCBC(data);
		}

		static public Byte[] encryptAes(Byte[] data,Byte[] key) {
			Library.Aes128 aes128 = new Library.Aes128(key);

			return aes128.encryptCBC(data);
		}

		/// <summary>
		/// AESによる復号化
		/// </summary>
		/// <returns>The aes.</returns>
		/// <param name="data">Data.</param>
		/// <param name="key">Key.</param>
		static public Byte[] decryptAes(Byte[] data,string key) {
			Library.Aes128 aes128 = new Library.Aes128(key);

			return aes128.decryptCBC(data);
		}

		static public Byte[] decryptAes(Byte[] data,Byte[] key) {
			Library.Aes128 aes128 = new Library.Aes128(key);

			return aes128.decryptCBC(data);
		}

		/// <summary>
		/// 解凍
		/// </summary>
		/// <returns>The decompress.</returns>
		/// <param name="data">Data.</param>
		static public Byte[] decompress(Byte[] data) {
			// Runs after decryption in decryptCalleroServer, so the decrypted bytes must be
			// Deflate data whenever the compressed flag is set.
			return Library.Deflate.decompress(data);
		}

		/// <summary>
		/// JSONをdictionaryにdecodeする
		/// </summary>
		static public object decodeJson(string data) {
			return Json.Deserialize(data);
		}

		/// <summary>
		/// dictionaryをjsonにencodeする
		/// </summary>
		static public string encodeJson(object data) {
			return Json.Serialize(data);
		}

		/// <summary>
		/// MessagePackをdictionaryにdecodeする
		/// </summary>
		static public object decodeMessagePack(Byte[] data) {
			// A new packer per call; postResult expects the unpacked root to be
			// Dictionary<string,object> and reads its integers as boxed long.
			return new MiniMessagePacker().Unpack(data);
		}

		/// <summary>
		/// dictionaryをMessagePackにencodeする
		/// </summary>
		static public Byte[] encodeMessagePack(object data) {
			return new MiniMessagePacker().Pack(data);
		}

		/// <summary>
		/// 文字列をデコード
		/// </summary>
		/// <returns>The base64.</returns>
		static public Byte[] decodeBase64(string data) {
			return Convert.FromBase64String(data);
		}

		/// <summary>
		/// Base64エンコード
		/// </summary>
		static public string encodeBase64(Byte[] data) {
			return Convert.ToBase64String(data);
		}

		/// <summary>
		/// byte配列を文字列に変換する
		/// </summary>
		/// <returns>The string.</returns>
		/// <param name="data">Data.</param>
		static public string byteToString(Byte[] data) {
			// Removes every NUL character wherever it appears in the decoded text; e.g. bytes 61
			// 62 00 00 give "ab".
			return Encoding.UTF8.GetString(data).Replace("\0", string.Empty);
		}

		/// <summary>
		/// 文字列をbyte配列に変換
		/// </summary>
		/// <returns>The byte.</returns>
		/// <param name="data">Data.</param>
		static public Byte[] stringToByte(string data) {
			return Encoding.UTF8.GetBytes(data);
		}

		/// <summary>
		/// パスからファイル名を取得する
		/// </summary>
		/// <returns>The to name.</returns>
		/// <param name="path">Path.</param>
		static public string getPathToName(string path) {
			// "/"[0] is the char '/'. The last segment is returned, so "a/b/c.png" gives "c.png",
			// a path with no slash is returned whole, and a trailing slash gives an empty string.
			string[] parts = path.Split("/"[0]);
			return parts[parts.Length - 1];
		}

		/// <summary>
		/// Hashに変換する
		/// </summary>
		/// <returns>The byte to string.</returns>
		/// <param name="data">Data.</param>
		/// <param name="stringLength">String length.</param>
		static public string hashByteToString(Byte[] data,int stringLength) {
			// Each byte becomes two lowercase hex digits, then the whole string is left-padded
			// with zeros to stringLength; bytes {0x0A, 0xFF} give "0aff", and stringLength 6 turns
			// that into "000aff". A stringLength shorter than the hex text leaves it unchanged.
			string result = string.Empty;
			for (int i = 0;i < data.Length;i++) {
				result += Convert.ToString(data[i],16).PadLeft(2,'0');
			}
			return result.PadLeft(stringLength,'0');
		}

		/// <summary>
		/// md5を出力する
		/// </summary>
		/// <returns>The byte.</returns>
		/// <param name="bytes">Bytes.</param>
		static public byte[] md5(byte[] bytes) {
			// Returns the 16-byte digest; hashByteToString(result, 32) turns it into 32 hex
			// characters.
			System.Security.Cryptography.MD5CryptoServiceProvider provider = new System.Security.Cryptography.MD5CryptoServiceProvider();
			return provider.ComputeHash( bytes );
		}

		/// <summary>
		/// HMAC-SHA256
		/// </summary>
		/// <returns>The sha256.</returns>
		/// <param name="bytes">Bytes.</param>
		static public byte[] hmacSha256(byte[] bytes, byte[] key) {
			// Returns the 32-byte MAC of bytes under key.
			HMACSHA256 provider = new HMACSHA256(key);
			return provider.ComputeHash( bytes );
		}

		/// <summary>
		/// サーバに送るデータを暗号化する
		/// </summary>
		static private string encryptCalleroServer(object parameters,byte[] commonKey) {
			// The order is MessagePack, then AES, then Base64. decryptCalleroServer undoes the
			// binary steps in reverse order.
			byte[] data = encodeMessagePack(parameters);
			// Base64 turns the ciphertext into text so it can be sent as a form field value.
			data = encryptAes(data,commonKey);
			return encodeBase64(data);
		}

		/// <summary>
		/// サーバから受け取ったデータを復号化する
		/// </summary>
		static private object decryptCalleroServer(byte[] data,byte[] commonKey,bool isCrypt,bool isCompress) {
			// Steps run in reverse of the server's encoding: decrypt, then decompress, then
			// unpack. postResult picks the two flags from the X-BINARY-STATUS header.
			if(isCrypt) {
				data = decryptAes(data,commonKey);
			}
			if(isCompress) {
				data = decompress(data);
			}
			return decodeMessagePack(data);
		}

		/// <summary>
		/// ヘッダ追加
		/// </summary>
		static public Dictionary<string,string> addCalleroHeader(WWWForm wwwForm) {
			// Headers are the saved user_public_id (an empty string when none is saved), terminal
			// type 1, then every header the form supplies itself. Dictionary.Add throws if a form
			// header repeats one of the two custom names.
			Dictionary<string,string> headers = new Dictionary<string, string>();

			string userPublicId = SaveData.instance.isExist("user_public_id") ? (string)SaveData.instance.read("user_public_id") : string.Empty;
			headers.Add("callero-upid",userPublicId);
			headers.Add("callero-terminal-type","1");

			foreach(DictionaryEntry param in wwwForm.headers) {
				headers.Add(Convert.ToString(param.Key),Convert.ToString(param.Value));
			}

			return headers;
		}

		/// <summary>
		/// POSTリクエストを送る(暗号化)
		/// </summary>
		/// <returns>The request.</returns>
		/// <param name="host">Host.</param>
		/// <param name="parameters">Parameters.</param>
		static public WWW postRequestCrypt(string host,Dictionary<string,object> parameters, string sessionKey,byte[] commonKey) {
			// POSTフォーム
			WWWForm wwwForm = new WWWForm();

			// セッションキーデータ
			wwwForm.AddField(SESSION_PARAM_NAME,sessionKey);

			// パラメータ暗号化データ
			wwwForm.AddField(CRYPT_PARAM_NAME,encryptCalleroServer(parameters,commonKey));

			// エラー用暗号化データ
			wwwForm.AddField(ERROR_CRYPT_PARAM_NAME,encryptCalleroServer(getCommonCryptData(),stringToByte(ERROR_CRYPT_KEY)));

			// The session key goes in plain text beside the encrypted c field; the ec field
			// carries the saved user_key under ERROR_CRYPT_KEY, and the client version and
			// terminal type are sent unencrypted.
			wwwForm.AddField("client_version",MainLoop.mClientVersion.ToString());
			wwwForm.AddField("terminal_type","1");	// Android : 1 HTC : 3

			// リクエストログ
			Debug.Log("request [" + host + "]");

			// WWW作成
			WWW www = new WWW(host,wwwForm.data,addCalleroHeader(wwwForm));

			// A Unity WWW starts sending when it is constructed; callers poll it, check it with
			// waitResponce and pass it to postResult.
			return www;
		}

		/// <summary>
		/// POSTリクエストを送る(平文)
		/// </summary>
		/// <returns>The request normal.</returns>
		/// <param name="host">Host.</param>
		/// <param name="parameters">Parameters.</param>
		/// <param name="commonKey">Common key.</param>
		static public WWW postRequestNormal(string host,Dictionary<string,object> parameters, byte[] commonKey) {
			// POSTフォーム
			WWWForm wwwForm = new WWWForm();

			// パラメータ設定
			foreach(KeyValuePair<string,object> param in parameters) {
				// Only a parameter named c is encrypted; every other value is cast to string, and
				// the cast throws InvalidCastException for any other type.
				if(param.Key.CompareTo(CRYPT_PARAM_NAME) == 0) {
					wwwForm.AddField(param.Key,encryptCalleroServer(param.Value,commonKey));
				}else {
					wwwForm.AddField(param.Key,(string)param.Value);
				}
			}

			// エラー用暗号化データ
			wwwForm.AddField(ERROR_CRYPT_PARAM_NAME,encryptCalleroServer(getCommonCryptData(),stringToByte(ERROR_CRYPT_KEY)));

			// The same fixed fields as in postRequestCrypt are appended after the caller's
			// parameters.
			wwwForm.AddField("client_version",MainLoop.mClientVersion.ToString());
			wwwForm.AddField("terminal_type","1");	// Android : 1 HTC : 3

			// リクエストログ
			Debug.Log("request [" + host + "]");

			// WWW作成
			WWW www = new WWW(host,wwwForm.data,addCalleroHeader(wwwForm));

			return www;
		}

		#region サーバー通信

		/// <summary>
		/// POSTの返答
		/// </summary>
		/// <returns>The result.</returns>
		/// <param name="www">Www.</param>
		static public Dictionary<string,object> postResult(WWW www,byte[] commonKey) {
			// result ends in one of three states: null after a transport error, a dictionary with
			// error 400000 plus the message and stack trace if anything throws while reading or
			// decoding, or the decoded body.
			Dictionary<string,object> result;

			try {
				// 通信エラー
				if (www.error != null) {
					Debug.Log(www.error);
					result = null;
				}else {
					// 暗号化の方法を決定する
					string xBinaryStatus = www.responseHeaders["X-BINARY-STATUS"];
					// The header value chooses the decode steps: decrypt and decompress,
					// decompress only, decrypt only, decrypt with ERROR_CRYPT_KEY, or neither for
					// any other value. A missing header makes the indexer throw, and the catch
					// turns that into error 400000.
					if(xBinaryStatus.CompareTo("Crypted And Compressed") == 0) {
						// The as cast yields null when the unpacked root is not a dictionary,
						// which leads to the SYSTEM_CRITICAL error below.
						result = decryptCalleroServer(www.bytes,commonKey,true,true) as Dictionary<string,object>;
					}else if(xBinaryStatus.CompareTo("Compressed") == 0)  {
						result = decryptCalleroServer(www.bytes,commonKey,false,true) as Dictionary<string,object>;
					}else if(xBinaryStatus.CompareTo("Crypted") == 0)  {
						result = decryptCalleroServer(www.bytes,commonKey,true,false) as Dictionary<string,object>;
					}else if(xBinaryStatus.CompareTo("Error Crypted") == 0)  {
						result = decryptCalleroServer(www.bytes,stringToByte(ERROR_CRYPT_KEY),true,false) as Dictionary<string,object>;
					}else {
						result = decryptCalleroServer(www.bytes,commonKey,false,false) as Dictionary<string,object>;
					}
				}
			}catch(Exception e) {
				// The code is boxed as long, like integers decoded from MessagePack, so this
				// dictionary takes the same error branch as a server error.
				result = new Dictionary<string,object>(){
					{"error",400000L},
					{"error_message",e.Message + " [stacktrace = " + e.StackTrace + "]"},
				};
			}

			// エラー発生チェック
			if(result == null || result.ContainsKey("error")) {
				// Every failure, including a server reply that holds an error key, is added to
				// HttpErrorManager and then thrown as HttpException, so callers never receive an
				// error dictionary.
				HttpError error;
				if(result == null) {
					error = new HttpError(HttpError.ERROR.SYSTEM_CRITICAL,"result = null");
				}else {
					// error_message must be a string here; the service-end values come from the
					// same error reply, each falls back to null when absent, and mUserId falls
					// back to 0.
					error = new HttpError(result["error"],(string)result["error_message"]);

					// サービス終了関連
					mServiceEndMessage = result.ContainsKey("end_message") ? (string)result["end_message"] : null;
					mServiceEndRefundUrl = result.ContainsKey("end_refund_url") ? (string)result["end_refund_url"] : null;
					mServiceEndRefundUrlCryptKey = result.ContainsKey("end_refund_url_crypt_key") ? (string)result["end_refund_url_crypt_key"] : null;
					mUserId = result.ContainsKey("uid") ? (int)(long)result["uid"] : 0;

					// Called after mUserId is set, because setRefundUrl substitutes it into the
					// URL.
					setRefundUrl();
				}

				HttpErrorManager.instance.add(error);

				Debug.Log("<color=red>error</color> [" + www.url + "] (" + error.mError + ") : " + error.mErrorMessage);
				throw new HttpException(error);
			}else {
				// 成功
				Debug.Log("<color=green>success</color> [" + www.url + "] (size : " + (www.bytes.Length / 1024) +  "KB )");

				// サーバ時間・互換性バージョン
				mServerTime = (string)result["server_time"];
				// Both times are captured together so getPseudoServerTime can add the device time
				// elapsed since this response to the server's clock. server_time and
				// supported_version must be present; a missing key throws here, outside the try
				// block.
				mClientTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
				// Integers arrive boxed as long, so they are unboxed to long before narrowing to
				// int; unboxing straight to int would throw.
				mServerSupportedVersion = (int)(long)result["supported_version"];
			}

			return result;
		}

		/// <summary>
		/// リクエスト終了を待つ
		/// </summary>
		/// <param name="www">Www.</param>
		/// <param name="requestTime">Request time.</param>
		/// <param name="timeOut">Time out.</param>
		static public void waitResponce(WWW www,float requestTime,float timeOut=10.0f) {
			// Checks once per call and never waits. It throws when more than timeOut seconds of
			// Time.time have passed since requestTime; e.g. requestTime 3.0 and Time.time 13.5
			// give 10.5 > 10, so CLIENT_TIMEOUT is raised.
			if(timeOut < Time.time - requestTime) {
				HttpError error = new HttpError(HttpError.ERROR.CLIENT_TIMEOUT,"time out.");
				HttpErrorManager.instance.add(error);

				Debug.Log("<color=red>error</color> [" + www.url + "] (" + error.mError + ") : " + error.mErrorMessage);
				throw new HttpException(error);
			}
		}

		/// <summary>
		/// マスク数値
		/// </summary>
		/// <returns>The number.</returns>
		/// <param name="record">Record.</param>
		/// <param name="key">Key.</param>
		/// <param name="maskNumber">Mask number.</param>
		public static long maskNumber(Dictionary<string,object> record,string key,long maskNumber) {
			// Undoes an XOR mask: the stored long is XORed with maskNumber and with Crc32.checksum
			// of the key's UTF-8 bytes. XOR is its own inverse, so applying the same two values to
			// a plain number gives the stored one.
			return (long)record[key] ^ maskNumber ^ Crc32.checksum(stringToByte(key));
		}

		/// <summary>
		/// サーバに送る暗号データ
		/// </summary>
		static public IDictionary getCommonCryptData() {
			// Returns null rather than an empty dictionary when no user_key is saved; that null is
			// what gets packed into the ec field.
			Dictionary<string, object> result = new Dictionary<string, object>();

			if(SaveData.instance.isExist("user_key")) {
				result.Add("user_key",(string)SaveData.instance.read("user_key"));
			}

			return result.Count > 0 ? result : null;
		}
		#endregion

		#region サービス終了
		/// <summary>
		/// リンク先URL加工
		/// </summary>
		public static void setRefundUrl() {
			// Replaces {user_id} with mUserId; then, if a crypt key was sent, encrypts the query
			// part with that key's UTF-8 bytes. For example, "path?u={user_id}" with uid 42
			// becomes "path?u=42", then "path?" followed by the Base64 ciphertext.
			if(mServiceEndRefundUrl == null) {
				return;
			}

			mServiceEndRefundUrl = mServiceEndRefundUrl.Replace("{user_id}",mUserId.ToString());

			if(mServiceEndRefundUrlCryptKey != null) {
				// parts[1] is the text between the first and second '?', and only that part goes
				// into the new URL; with no '?', only the user id substitution applies.
				string[] parts = mServiceEndRefundUrl.Split('?');
				if(parts.Length > 1) {
					mServiceEndRefundUrl = parts[0] + "?" + encryptCalleroServer(parts[1],stringToByte(mServiceEndRefundUrlCryptKey));
				}
			}
		}
		#endregion

		/// <summary>
		/// object[] -> List<long>
		/// </summary>
		/// <param name="obj">Object.</param>
		public static List<long> castObjectList(IList obj) {
			// The argument must be a List<object> whose items are boxed longs; an int or double
			// item throws on unboxing.
			return ((List<object>)obj).ConvertAll<long>(new Converter<object,long>(x => (long)x));
		}

		/// <summary>
		/// 抽選
		/// </summary>
		/// <returns>The lottery.</returns>
		public static IDictionary recordLottery(IList datas,string columnName) {
			// Weighted draw: the weights in columnName are summed, a target in [0, max] is drawn,
			// and the running total is walked until the target falls below it. With weights 10, 30
			// and 60, max is 100; target 35 passes 10 and stops at 40, so the second record is
			// returned.
			long max = 0;
			foreach(IDictionary data in datas) {
				max += (long)data[columnName];
			}

			long target = (long)UnityEngine.Random.Range(0.0f,max);

			max = 0;
			foreach(IDictionary data in datas) {
				max+=(long)data[columnName];
				if(target < max) {
					return data;
				}
			}

			// Reached when the target equals max (the float range includes its upper bound) or all
			// weights are zero; the first record is returned.
			return (IDictionary)datas[0];
		}

		#region データ整理系

		/// <summary>
		/// データ加工
		/// </summary>
		/// <returns>The merge.</returns>
		/// <param name="oldDatas">Old datas.</param>
		/// <param name="newDatas">New datas.</param>
		/// <param name="columnName">Column name.</param>
		public static IList recordMerge(List<long> ids,IList oldLists,IList newLists,string columnName) {
			// For each id, the record with that id is removed from oldLists and the one from
			// newLists, if any, is appended. An id missing from newLists deletes the record, and
			// updated records move to the end. A null or empty ids returns oldLists as given, even
			// when it is null.
			if(ids == null || ids.Count <= 0) {
				return oldLists;
			}else if(oldLists == null) {
				// Only reached when ids has entries, so the merged result is never null in that
				// case.
				oldLists = new List<object>();
			}

			foreach(long id in ids) {
				// 古いリストの削除
				// [notes]
				// dictionary同士を比較してもfalseが帰ってくるため削除できない、なので取得したdictionaryで削除
				IDictionary oldData = recordSearch(oldLists,columnName,id);

				// 新しいリストを探す
				IDictionary newData = recordSearch(newLists,columnName,id);

				if(oldData != null) {
					oldLists.Remove(oldData);
				}

				if(newData != null) {
					// 古いリストに追加
					oldLists.Add(newData);
				}
			}
			return oldLists;
		}

		/// <summary>
		/// リストからIDのみをリストで取得する
		/// </summary>
		/// <returns>The gather.</returns>
		/// <param name="lists">Lists.</param>
		/// <param name="columnName">Column name.</param>
		public static List<long> recordGather(IList lists,string columnName) {
			// Requires a List<object> of Dictionary<string,object>, each holding a boxed long in
			// columnName.
			List<long> ids = new List<long>();
			foreach(object o in (lists as List<object>)) {
				Dictionary<string,object> dict = o as Dictionary<string,object>;
				ids.Add((long)dict[columnName]);
			}
			return ids;
		}

		public static int recordIndex(IList lists,string columnName,long param) {
			// Returns -1 when nothing matches; every record must hold a long in columnName, or the
			// unboxing throws.
			return (lists as List<object>).FindIndex(new Predicate<object>(o => (long)(o as IDictionary)[columnName] == param));
		}

		public static int recordIndex(IList lists,string columnName,string param) {
			// The string cast makes == compare text rather than references; a record holding a
			// non-string there throws.
			return (lists as List<object>).FindIndex(new Predicate<object>(o => (string)(o as IDictionary)[columnName] == param));
		}

		public static IDictionary recordSearch(IList lists,string columnName,long param) {
			// Returns the first matching record, or null when none matches.
			return (lists as List<object>).Find(new Predicate<object>(o => (long)(o as IDictionary)[columnName] == param)) as IDictionary;
		}

		public static IDictionary recordSearch(IList lists,string columnName,string param) {
			return (lists as List<object>).Find(new Predicate<object>(o => (string)(o as IDictionary)[columnName] == param)) as IDictionary;
		}

		public static IList recordSearches(IList lists,string columnName,long param) {
			// Returns every match as a new list, empty when none match; the input list is not
			// changed.
			return (lists as List<object>).FindAll(new Predicate<object>(o => (long)(o as IDictionary)[columnName] == param));
		}

		public static IList recordSearches(IList lists,string columnName,string param) {
			return (lists as List<object>).FindAll(new Predicate<object>(o => (string)(o as IDictionary)[columnName] == param));
		}

		/// <summary>
		/// Each listed id removes only the first matching record, so listing an id twice removes
		/// two; ids with no match are skipped.
		/// </summary>
		public static void recordDelete(IList lists,string columnName,List<long> ids) {
			foreach(long id in ids) {
				IDictionary data;

				data = recordSearch(lists,columnName,id);
				if(data == null) {
					continue;
				}

				lists.Remove(data);
			} 
		}


		/// <summary>
		/// 記録を並び替える
		/// </summary>
		/// <returns>The sort.</returns>
		/// <param name="lists">Lists.</param>
		/// <param name="columnName">Column name.</param>
		/// <param name="desc">If set to <c>true</c> desc.</param>
		public static void recordSort(IList lists,string columnName,bool desc) {
			(lists as List<object>).Sort(new Comparison<object>((a,b) => {
				Dictionary<string,object> dictA = a as Dictionary<string,object>;
				Dictionary<string,object> dictB = b as Dictionary<string,object>;

				// Sorts in place by the sign of the difference; for desc, b - a puts larger values
				// first, e.g. 9 and 5 give 4 > 0, so 9 comes ahead of 5. List.Sort is not stable,
				// so equal values may swap places.
				return (int)(desc ? (long)dictB[columnName] - (long)dictA[columnName] : (long)dictA[columnName] - (long)dictB[columnName]);
			}));
		}

		/// <summary>
		/// 一番優先度が高いデータのみ返す
		/// </summary>
		/// <returns>The priority.</returns>
		/// <param name="lists">Lists.</param>
		/// <param name="columnKey">Column key.</param>
		/// <param name="columnValue">Column value.</param>
		/// <param name="startAtName">Start at name.</param>
		/// <param name="endAtName">End at name.</param>
		/// <param name="priorityName">Priority name.</param>
		public static IDictionary recordPriority(IList lists,string columnKey,string columnValue,string startAtName="start_at",string endAtName="end_at",string priorityName="priority") {
			// Picks the record whose columnKey equals columnValue, whose window contains the
			// pseudo server time (both ends inclusive) and whose priority is highest. Only a
			// strictly greater priority replaces the current pick, so ties keep the earliest
			// record. Starting at -1 lets priority 0 qualify; null is returned when nothing
			// matches.
			long maxValue = -1L;
			IDictionary maxDictionary = null;

			// The window is tested against getPseudoServerTime, which parses the times stored by a
			// successful postResult.
			DateTime now = getPseudoServerTime();

			Dictionary<string,object> dictionary;
			DateTime startAt,endAt;

			foreach(object o in lists as List<object>) {
				dictionary = o as Dictionary<string,object>;

				if((string)dictionary[columnKey] != columnValue) {
					continue;
				}

				// 時間外だったら除外
				startAt = DateTime.ParseExact((string)dictionary[startAtName],"yyyy-MM-dd HH:mm:ss",null);
				endAt = DateTime.ParseExact((string)dictionary[endAtName],"yyyy-MM-dd HH:mm:ss",null);
				if(now < startAt || endAt < now) {
					continue;
				}

				// 優先度が高い者を記録
				if((long)dictionary[priorityName] <= maxValue) {
					continue;
				}

				maxDictionary = dictionary;
				maxValue = (long)dictionary[priorityName];
			}

			return maxDictionary;
		}

		/// <summary>
		/// 指定した値となっているレコードの内、優先度が一番高いもののみのリストを返す
		/// </summary>
		/// <returns>The prioritys.</returns>
		/// <param name="lists">Lists.</param>
		/// <param name="columnKey">Column key.</param>
		/// <param name="columnValue">Column value.</param>
		/// <param name="startAtName">Start at name.</param>
		/// <param name="endAtName">End at name.</param>
		/// <param name="priorityName">Priority name.</param>
		public static IList recordPrioritys(IList lists,string columnKey,string columnValue,string startAtName="start_at",string endAtName="end_at",string priorityName="priority") {
			// Collects every matching in-window record while tracking the highest priority, then
			// filters to that priority so ties are all returned. Priorities 2, 5 and 5 give
			// maxValue 5 and a two-record result; with no match, maxValue stays -1 and the result
			// is empty.
			long maxValue = -1L;
			List<object> result = new List<object>();

			DateTime now = getPseudoServerTime();

			Dictionary<string,object> dictionary;
			DateTime startAt,endAt;

			foreach(object o in lists as List<object>) {
				dictionary = o as Dictionary<string,object>;

				if((string)dictionary[columnKey] != columnValue) {
					continue;
				}

				// 時間外だったら除外
				startAt = DateTime.ParseExact((string)dictionary[startAtName],"yyyy-MM-dd HH:mm:ss",null);
				endAt = DateTime.ParseExact((string)dictionary[endAtName],"yyyy-MM-dd HH:mm:ss",null);
				if(now < startAt || endAt < now) {
					continue;
				}

				// Added before the priority test, because lower-priority records are dropped
				// afterwards by recordSearches.
				result.Add(dictionary);
				if((long)dictionary[priorityName] <= maxValue) {
					continue;
				}

				maxValue = (long)dictionary[priorityName];
			}

			return recordSearches(result,priorityName,maxValue);
		}

		/// <summary>
		/// 複数あるうち、時間割り当てが一つだけを返します
		/// </summary>
		/// <returns>The term.</returns>
		/// <param name="lists">Lists.</param>
		/// <param name="columnKey">Column key.</param>
		/// <param name="isDesc">If set to <c>true</c> is desc.</param>
		/// <param name="startAtName">Start at name.</param>
		public static IDictionary recordTerm(IList lists,string columnKey,bool isDesc = true,string startAtName="start_at") {
			// Keeps records whose start time has passed (the end time is not checked), then
			// returns the one with the largest columnKey when isDesc, otherwise the smallest; null
			// when none has started.
			List<object> result = new List<object>();
			DateTime now = getPseudoServerTime();

			Dictionary<string,object> dictionary;
			DateTime startAt;

			foreach(object o in lists as List<object>) {
				dictionary = o as Dictionary<string,object>;

				// 開始前なら除外
				startAt = DateTime.ParseExact(dictionary[startAtName].ToString(),"yyyy-MM-dd HH:mm:ss",null);
				if(now < startAt) {
					continue;
				}

				result.Add(dictionary);
			}

			result.Sort(new Comparison<object>((a,b) => {
				Dictionary<string,object> dictA = a as Dictionary<string,object>;
				Dictionary<string,object> dictB = b as Dictionary<string,object>;

				if(isDesc) {
					return (int)((long)dictB[columnKey] - (long)dictA[columnKey]);
				}else {
					return (int)((long)dictA[columnKey] - (long)dictB[columnKey]);
				}
			}));

			// With ties on columnKey, which tied record comes first is not fixed, because
			// List.Sort is not stable.
			return result.Count > 0 ? result[0] as IDictionary : null;
		}

		/// <summary>
		/// 指定した値となっているレコードの内、時間内にあるもののみのリストを返す
		/// </summary>
		/// <returns>The terms.</returns>
		/// <param name="lists">Lists.</param>
		/// <param name="columnKey">Column key.</param>
		/// <param name="columnValue">Column value.</param>
		/// <param name="startAtName">Start at name.</param>
		/// <param name="endAtName">End at name.</param>
		public static IList recordTerms(IList lists,string columnKey,string columnValue,string startAtName="start_at",string endAtName="end_at") {
			// Returns every record whose value matches and whose window contains the pseudo server
			// time, in list order.
			List<object> result = new List<object>();

			DateTime now = getPseudoServerTime();

			Dictionary<string,object> dictionary;
			DateTime startAt,endAt;

			foreach(object o in lists as List<object>) {
				dictionary = o as Dictionary<string,object>;

				// Compares by text, so a long value 3 matches columnValue "3"; a null value is
				// skipped before ToString could throw.
				if(dictionary[columnKey] == null || dictionary[columnKey].ToString() != columnValue) {
					continue;
				}

				// 時間外だったら除外
				startAt = DateTime.ParseExact(dictionary[startAtName].ToString(),"yyyy-MM-dd HH:mm:ss",null);
				endAt = DateTime.ParseExact(dictionary[endAtName].ToString(),"yyyy-MM-dd HH:mm:ss",null);
				if(now < startAt || endAt < now) {
					continue;
				}

				result.Add(dictionary);
			}

			return result;
		}

		/// <summary>
		/// 指定した値となっているレコードの内、時間内にあるもののみのリストを返す
		/// </summary>
		/// <returns>The terms.</returns>
		/// <param name="lists">Lists.</param>
		/// <param name="columnKey">Column key.</param>
		/// <param name="columnValue">Column value.</param>
		/// <param name="startAtName">Start at name.</param>
		/// <param name="endAtName">End at name.</param>
		public static IList recordTerms(IList lists,string columnKey,long columnValue,string startAtName="start_at",string endAtName="end_at") {
			// Unlike the string overload, the value is unboxed as long and the times are cast to
			// string, so those columns must hold exactly those types.
			List<object> result = new List<object>();

			DateTime now = getPseudoServerTime();

			Dictionary<string,object> dictionary;
			DateTime startAt,endAt;

			foreach(object o in lists as List<object>) {
				dictionary = o as Dictionary<string,object>;

				if(dictionary[columnKey] == null || (long)dictionary[columnKey] != columnValue) {
					continue;
				}

				startAt = DateTime.ParseExact((string)dictionary[startAtName],"yyyy-MM-dd HH:mm:ss",null);
				endAt = DateTime.ParseExact((string)dictionary[endAtName],"yyyy-MM-dd HH:mm:ss",null);
				if(now < startAt || endAt < now) {
					continue;
				}

				result.Add(dictionary);
			}

			return result;
		}

		/// <summary>
		/// Writes one "key = value" line per entry in a single Debug.Log call; the argument must be
		/// a Dictionary&lt;string,object&gt;.
		/// </summary>
		public static void recordDump(IDictionary dictionarys) {
			StringBuilder builder = new StringBuilder();
			foreach(KeyValuePair<string,object> param in (dictionarys as Dictionary<string,object>)) {
				builder.Append(param.Key + " = " + param.Value + "\n");
			}

			Debug.Log(builder.ToString());
		}

		public static void recordDumps(IList lists) {
			foreach(object o in lists as List<object>) {
				recordDump(o as Dictionary<string,object>);
			}
		}
		#endregion

		#region 特殊演算関連

		/// <summary>
		/// 確率計算
		/// </summary>
		/// <returns><c>true</c>, if ratio was ised, <c>false</c> otherwise>
		/// <param name="rto">Rto.</param>
		/// <param name="max">Max.</param>
		public static bool ratio(long rto,long max = 100000) {
			// Succeeds when a draw between 1 and max + 1 is at most rto; with the default max, rto
			// is read on a scale of 100000, e.g. rto 50000 wins for draws up to 50000.
			float result = UnityEngine.Random.Range(1,max+1);
			return result <= rto;
		}
		#endregion

		#region 時間系統

		/// <summary>
		/// divNum is the number of whole intervals elapsed; nextTime is baseTime plus that many
		/// intervals.
		/// </summary>
		public struct DivTimeResult {
			public int divNum;
			public DateTime nextTime;
		}
		/// <summary>
		/// 時間を指定した時間で分割したときに何分割目かと
		/// 指定した時間で分割した時の次の時間を求める
		/// </summary>
		/// <param name="baseTime">基準となる時間</param>
		/// <param name="targetTime">2つめの時間</param>
		/// <param name="divideSec">何秒毎に分割するか</param>
		/// <returns></returns>
		public static DivTimeResult divTime(DateTime baseTime, DateTime targetTime, int divideSec) {
			// Counts whole divideSec intervals from baseTime to targetTime. Base 10:00:00, target
			// 10:07:30 and divideSec 180 give 450 / 180 = 2.5, floored to 2, so nextTime is
			// 10:06:00. A target before the base gives 0 and baseTime.
			DivTimeResult result;
			TimeSpan diff = targetTime - baseTime;

			if(diff.TotalSeconds < 0) {
				result.divNum = 0;
				result.nextTime = baseTime;
				return result;
			}

			double divNum = Math.Floor(diff.TotalSeconds / divideSec);
			result.divNum = (int)divNum;
			result.nextTime = baseTime.AddSeconds(divNum * divideSec);
			return result;
		}

		/// <summary>
		/// 疑似的なサーバ時間
		/// </summary>
		static public string mServerTime = string.Empty;

		/// <summary>
		/// 疑似的なクライアント時間
		/// </summary>
		static public string mClientTime = string.Empty;

		/// <summary>
		/// 現在のサーバ時間を取得する
		/// </summary>
		/// <returns>The pseudo server time.</returns>
		static public DateTime getPseudoServerTime() {
			// Estimates the server clock as the last server_time plus the device time elapsed
			// since that response. If the server sent 12:00:00 when the device read 11:58:00, a
			// device time of 11:58:45 gives 12:00:45; changing the device clock shifts the result
			// by the same amount.
			DateTime serverTime = DateTime.ParseExact(mServerTime,"yyyy-MM-dd HH:mm:ss",null);
			DateTime clientTime = DateTime.ParseExact(mClientTime,"yyyy-MM-dd HH:mm:ss",null);

			TimeSpan diff = DateTime.Now - clientTime;
			serverTime += diff;

			return serverTime;
		}

		#endregion
	}
}
