/*
 * Client for a web API whose requests and replies travel AES-encrypted through one shared
 * CryptManager, plus a WebSocket channel that uses the same key. Each login method first runs
 * _updateCryptKeys, which fetches a common key and a temp key over the HTTPS endpoint and installs
 * the key. Only after that is the login query encrypted, sent with temp_key, and its reply
 * decrypted. Get and Post need the access key stored by a successful Auth or Reauth, or restored
 * by Resume. HTTP goes through a RequestManager component on a GameObject made in the constructor,
 * and results come back as WeldarenResult callbacks.
 */
using System.Collections;
using System.Text;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System;
using LitJson;
using System.Security.Cryptography.X509Certificates;
using URL = System.Uri;
using UnityEngine;

namespace Weldaren
{
    public class WeldarenApi:IDisposable
    {
        public const string API_ACCOUNT_AUTH           = "/account/auth";
        public const string API_ACCOUNT_REVERSEAUTH    = "/account/reverseauth";
        public const string API_ACCOUNT_REAUTH         = "/account/reauth";
        public const string API_CRYPT_COMMONKEY_HTTPS  = "/crypt/commonkey/https";

        /// <summary>
        /// These codes go into WeldarenResult.Code. MAINTENANCE is set by _updateCryptKeys when the
        /// key reply's JSON code is RESPONSE_CODE_MAINTENANCE, and CLIENTERROR marks failures on
        /// this side, such as exceptions or an empty key reply.
        /// </summary>
        public const int HTTP_STATUS_CODE_SUCCESS      = 200;
        public const int HTTP_STATUS_CODE_MAINTENANCE  = 291;
        public const int HTTP_STATUS_CODE_CLIENTERROR  = -1;
        /// <summary>
        /// RESPONSE_CODE_* values are compared with the "code" field of JSON bodies, not with HTTP
        /// statuses.
        /// </summary>
        public const int RESPONSE_CODE_SUCCESS         = 20000;
        public const int RESPONSE_CODE_MAINTENANCE     = 9000;
        public const int RESPONSE_CODE_COGAUTH_FAILURE = 53001;
        public const int RESPONSE_CODE_AUTH_FAILURE    = 41001;
        public const int RESPONSE_CODE_EXPIRED_KEY     = 41003;
        public const int RESPONSE_CODE_UNKNOWN_MEMBER  = 42002;
        public const int RESPONSE_CODE_ALREADY_INVITE_REQUEST = 43016;
        public const int RESPONSE_CODE_LOGGED_IN_OTHER_TERMINAL = 41008;

        /// <summary>
        /// Raw common-key bytes, reset to null at the start of each key fetch and set again from
        /// its reply or by Resume.
        /// </summary>
        private byte[] _commonKey;
        private string _accessKey;
        private string _gameKey;
        private string _deviceId;
        private string _cogKey;
        /// <summary>
        /// Sent as temp_key with login queries, which have no access key yet; it is emptied at each
        /// key fetch.
        /// </summary>
        private string _tempKey;
        private string _contentId;
        private string _contentUserId;
        private string _clientVersion;
        private string _serverVersion;
        private int _platformId;
        public  WebSocketSharp.WebSocket _webSocket;

        private GameObject _object;
        private RequestManager _requestManager;
        private CryptManager _cryptManager;
        private string _httpEnv;
        private string _httpsEnv;

        public WeldarenApi(int platform)
        {
            // Init runs first so that _cryptManager exists before any request.
            Init();
            _platformId    = platform;
            _clientVersion = "0.0.0";
            _serverVersion = "0.0.0";
            _httpEnv       = "http://stage-frontapi.service.example:80/v1";
            _httpsEnv      = "https://stage-frontapi.service.example:443/v1";
            // The RequestManager component needs a GameObject to live on, and Dispose destroys
            // that GameObject.
            _object        = new GameObject("WeldarenRequestManager");
            _requestManager= _object.AddComponent<RequestManager>();
        }

        public string GetCogKey()
        {
            return _cogKey;
        }

        public string GetAccessKey()
        {
            return _accessKey;
        }

        public string GetGameKey()
        {
            return _gameKey;
        }

        /// <summary>
        /// Returns the stored array itself. Passing it, with GetAccessKey, to Resume lets Get and
        /// Post run without logging in again.
        /// </summary>
        public byte[] GetCommonKey()
        {
            return _commonKey;
        }

        public void Dispose()
        {
            if (_object != null)
            {
                UnityEngine.Object.Destroy(_object);
                _object = null;
            }
        }

        public void Init()
        {
            _cryptManager = new CryptManager();
            // ServicePointManager.ServerCertificateValidationCallback is process-wide, so every
            // new instance sets it again for all HTTPS requests made through it. It accepts a
            // certificate only when there are no SSL policy errors.
            ServicePointManager.ServerCertificateValidationCallback =(a,b,c,d)=>{ return d == SslPolicyErrors.None;};

        }

        public void SetEndpoint(string host,int httpPort,int httpsPort,bool useHttps)
        {
            _httpEnv  = "http://" + host + ":" + httpPort + "/v1";
            if (useHttps)
            {
                _httpsEnv = "https://" + host + ":" + httpsPort + "/v1";
            }
            else
            {
                _httpsEnv = _httpEnv;
            }
        }

        public void SetVersion(string client,string server)
        {
            // Both versions are sent with every key fetch and login query.
            _clientVersion = client;
            _serverVersion = server;
        }

        public void SetContentId(string id)
        {
            // Needs to be set before a login, because content_id is read when the login queries
            // are built.
            _contentId = id;
        }

        public void Auth(string cogId, string password, string contentUserId, string deviceId, AsyncRequestCallback onReceive)
        {
            // The keys are cleared before any request, so a failed attempt leaves GetAccessKey and
            // GetCogKey empty.
            _contentUserId = contentUserId;
            _deviceId      = deviceId;
            _accessKey     = string.Empty;
            _cogKey        = string.Empty;

            try
            {
                _updateCryptKeys((WeldarenResult result) =>
                {
                    // Any other code, including HTTP_STATUS_CODE_MAINTENANCE from the key step,
                    // goes straight to onReceive and no login request is sent.
                    if (result.Code == HTTP_STATUS_CODE_SUCCESS)
                    {
                        Dictionary<string, object> authParam = new Dictionary<string, object>()
                        {
                            {"device_id", _deviceId},
                            {"platform_id", _platformId},
                            {"content_id", _contentId},
                            {"content_user_id", _contentUserId},
                            {"client_version", _clientVersion},
                            {"server_version", _serverVersion},
                            {"login_id", cogId},
                            {"password", password}
                        };

                        Debug.Log("crypt key got!");

                        // Encrypt uses the common key that _updateCryptKeys has just installed.
                        // Its URL-safe Base64 output sits in the query unescaped, while temp_key
                        // is sent in plain text.
                        string userQuery = "temp_key=" + _tempKey + "&e=" + _cryptManager.Encrypt(_convertToQuery(authParam)) + "&result_type=json";
                        _requestManager.AsyncWebRequest(_httpEnv + API_ACCOUNT_AUTH, userQuery, "GET", (WeldarenResult authResult) =>
                        {
                            JsonData json = null;
                            try
                            {
                                if (authResult.Code == HTTP_STATUS_CODE_SUCCESS)
                                {
                                    // The reply is decrypted with the same common key, and the
                                    // plaintext replaces Response, so the caller receives readable
                                    // JSON.
                                    authResult.Response = _cryptManager.Decrypt(authResult.Response);
                                    json = JsonMapper.ToObject(authResult.Response);
                                    // Keys are stored only for RESPONSE_CODE_SUCCESS. Any other
                                    // JSON code still reaches onReceive with Code 200, so callers
                                    // must also check the body's code.
                                    if ((int)json["code"] == RESPONSE_CODE_SUCCESS)
                                    {
                                        _accessKey = (string)json["key"];
                                        _cogKey    = (string)json["cog_key"];
                                    }
                                }
                            }
                            catch (JsonException jex)
                            {
                                // A JSON parse or shape error empties both keys. A decryption
                                // failure lands in the general catch below, which reports
                                // CLIENTERROR without clearing them.
                                _accessKey = string.Empty;
                                _cogKey    = string.Empty;
                                authResult.Code  = HTTP_STATUS_CODE_CLIENTERROR;
                                authResult.Error = jex;
                            }
                            catch (Exception ex)
                            {
                                authResult.Code  = HTTP_STATUS_CODE_CLIENTERROR;
                                authResult.Error = ex;
                            }
                            // Reached on every path once the login reply arrives, so onReceive is
                            // called exactly once for it.
                            _callUserMethod(onReceive, authResult);
                        });
                    }
                    else
                    {
                        _callUserMethod(onReceive, result);
                    }
                });
            }
            catch (Exception ex)
            {
                // Catches exceptions thrown synchronously while the key fetch starts; errors
                // inside the callbacks are handled there.
                _callUserMethod(onReceive, new WeldarenResult(HTTP_STATUS_CODE_CLIENTERROR, string.Empty, ex));
            }
        }

        /// <summary>
        /// Same two-step flow as Auth but without content_user_id. It neither clears nor stores any
        /// keys, so a success is only logged and the caller reads the decrypted JSON.
        /// </summary>
        public void Reverseauth(string cogId, string password, string deviceId, AsyncRequestCallback onReceive)
        {
            _deviceId = deviceId;

            try
            {
                _updateCryptKeys((WeldarenResult result) =>
                {
                    if (result.Code == HTTP_STATUS_CODE_SUCCESS)
                    {
                        Dictionary<string, object> authParam = new Dictionary<string, object>()
                        {
                            {"device_id", _deviceId},
                            {"platform_id", _platformId},
                            {"content_id", _contentId},
                            {"client_version", _clientVersion},
                            {"server_version", _serverVersion},
                            {"login_id", cogId},
                            {"password", password}
                        };

                        string userQuery = "temp_key=" + _tempKey + "&e=" + _cryptManager.Encrypt(_convertToQuery(authParam)) + "&result_type=json";
                        _requestManager.AsyncWebRequest(_httpEnv + API_ACCOUNT_REVERSEAUTH, userQuery, "GET", (WeldarenResult authResult) =>
                        {
                            JsonData json = null;
                            try
                            {
                                if (authResult.Code == HTTP_STATUS_CODE_SUCCESS)
                                {
                                    authResult.Response = _cryptManager.Decrypt(authResult.Response);
                                    json = JsonMapper.ToObject(authResult.Response);
                                    if ((int)json["code"] == RESPONSE_CODE_SUCCESS)
                                    {
                                        Debug.Log("code : success");
                                    }
                                }
                            }
                            catch (JsonException jex)
                            {
                                authResult.Code  = HTTP_STATUS_CODE_CLIENTERROR;
                                authResult.Error = jex;
                            }
                            catch (Exception ex)
                            {
                                authResult.Code  = HTTP_STATUS_CODE_CLIENTERROR;
                                authResult.Error = ex;
                            }
                            _callUserMethod(onReceive, authResult);
                        });
                    }
                    else
                    {
                        _callUserMethod(onReceive, result);
                    }
                });
            }
            catch (Exception ex)
            {
                _callUserMethod(onReceive, new WeldarenResult(HTTP_STATUS_CODE_CLIENTERROR, string.Empty, ex));
            }
        }

        /// <summary>
        /// Logs in again with the cog key from an earlier Auth instead of a login id and password.
        /// Only the access key is refilled, so GetCogKey returns empty after this call.
        /// </summary>
        public void Reauth(string cogKey, string contentUserId, string deviceId, AsyncRequestCallback onReceive)
        {
            _contentUserId = contentUserId;
            _deviceId      = deviceId;
            _accessKey     = string.Empty;
            _cogKey        = string.Empty;

            try
            {
                _updateCryptKeys((WeldarenResult result) =>
                {
                    if (result.Code == HTTP_STATUS_CODE_SUCCESS)
                    {
                        Dictionary<string, object> authParam = new Dictionary<string, object>()
                        {
                            {"device_id", _deviceId},
                            {"platform_id", _platformId},
                            {"content_id", _contentId},
                            {"content_user_id", _contentUserId},
                            {"client_version", _clientVersion},
                            {"server_version", _serverVersion},
                            {"cog_key", cogKey}
                        };

                        string userQuery = "temp_key=" + _tempKey + "&e=" + _cryptManager.Encrypt(_convertToQuery(authParam)) + "&result_type=json";
                        _requestManager.AsyncWebRequest(_httpEnv + API_ACCOUNT_REAUTH, userQuery, "GET", (WeldarenResult authResult) =>
                        {
                            JsonData json = null;
                            try
                            {
                                if (authResult.Code == HTTP_STATUS_CODE_SUCCESS)
                                {
                                    authResult.Response = _cryptManager.Decrypt(authResult.Response);
                                    json = JsonMapper.ToObject(authResult.Response);
                                    if ((int)json["code"] == RESPONSE_CODE_SUCCESS)
                                    {
                                        _accessKey = (string)json["key"];
                                    }
                                }
                            }
                            catch (JsonException jex)
                            {
                                _accessKey      = string.Empty;
                                authResult.Code = HTTP_STATUS_CODE_CLIENTERROR;
                                authResult.Error= jex;
                            }
                            catch (Exception ex)
                            {
                                authResult.Code = HTTP_STATUS_CODE_CLIENTERROR;
                                authResult.Error= ex;
                            }
                            _callUserMethod(onReceive, authResult);
                        });
                    }
                    else
                    {
                        _callUserMethod(onReceive, result);
                    }
                });
            }
            catch (Exception ex)
            {
                _callUserMethod(onReceive, new WeldarenResult(HTTP_STATUS_CODE_CLIENTERROR, string.Empty, ex));
            }
        }
        

/// <summary>
/// Keeps one socket at a time by closing an open one first. Every incoming frame is decrypted with
/// the current common key and parsed as JSON, so a login or Resume must have installed a key. The
/// handlers are attached before Connect so that no frame arrives unhandled.
/// </summary>
public void WebSocketStart(string url, AsyncRequestCallback onReceive){

    if(WebSocketIsConnected()){
        _webSocket.Close();
    }
    Debug.Log("ws connecting to:" + url);
    _webSocket = new WebSocketSharp.WebSocket(url);
    
    _webSocket.OnMessage += (sender, e) => {
        string decriptData = _cryptManager.Decrypt(e.Data);
        JsonData wsJson = JsonMapper.ToObject(decriptData);

        //websocketのheartbeat時の返答
        if ((string)wsJson["api"] == "/heartbeat" && wsJson.Count == 1){
            Debug.Log("HEART BEAT!!: " + decriptData);
            WebSocketHeartbeat();
        }

        //websocketで受け取る事ができるデータ
        if ((string)wsJson["api"] == "/notify/chat/list"){
            WeldarenResult webSocketData = new WeldarenResult(HTTP_STATUS_CODE_SUCCESS, decriptData,null);
            // onReceive is called directly rather than through _callUserMethod, so an exception it
            // throws is not caught here.
            onReceive(webSocketData);

            Debug.Log("WS DATA RECEIVED!!: " + decriptData);
        }
    };

    _webSocket.OnError += (sender, e) => {
        // Errors reach the caller as Code -1 with a null Response and Error; the message is only
        // logged.
        WeldarenResult webSocketData = new WeldarenResult(-1,null,null);
        onReceive(webSocketData);
        Debug.Log("Error: " + e.Message);
    };

    _webSocket.Connect();
}

public bool WebSocketIsConnected(){
    // Only the Open state counts, so a socket that is Connecting or Closing reports false.
    if (_webSocket != null && _webSocket.ReadyState == WebSocketSharp.WebSocketState.Open){
        return true;
    }else{
        return false;
    }
}

public void WebSocketClose(){
    if(WebSocketIsConnected()){
        _webSocket.Close();
    }
}

public WebSocketSharp.WebSocketState WebSocketGetState(){
    if(_webSocket != null){
        return _webSocket.ReadyState;
    }else{
        // If no socket has been created yet, Closed is reported.
        return WebSocketSharp.WebSocketState.Closed;
    }
}

public void WebSocketDeviceRegister(){
    if(WebSocketIsConnected()){
        //websocket:deviceregister送信
        string deviceregisterData = "api=/device/register&key=" + _accessKey;
        Debug.Log("DeviceRegister: api=/device/register");
        _webSocket.Send(deviceregisterData);
    }
}

/// <summary>
/// Called from OnMessage to answer a server heartbeat.
/// </summary>
private void WebSocketHeartbeat(){
    if(WebSocketIsConnected()){

        //heartbeat送信
        string heartbeatData = "api=/heartbeat&key=" + _accessKey;
        Debug.Log("Heartbeat: api=/heartbeat");
        _webSocket.Send(heartbeatData);
    }
}


        /// <summary>
        /// Restores a session without any request. commonKey must be the raw bytes that
        /// GetCommonKey returns, and it is installed into CryptManager for Get, Post and WebSocket
        /// decryption.
        /// </summary>
        public void Resume(string accessKey, byte[] commonKey)
        {
            _accessKey = accessKey;
            _commonKey = commonKey;
            _cryptManager.SetKey(_commonKey);
        }

        public void Get(string url, IDictionary<string, object> param, AsyncRequestCallback onReceive)
        {
            _asyncRequest(url, param, "GET", onReceive);
        }

        public void Post(string url, IDictionary<string, object> param, AsyncRequestCallback onReceive)
        {
            _asyncRequest(url, param, "POST", onReceive);
        }

        /// <summary>
        /// Shared by Get and Post. Without an access key it reports CLIENTERROR through onReceive.
        /// Otherwise it sends the key in plain text and the parameters encrypted as e, and decrypts
        /// a 200 reply before passing it on.
        /// </summary>
        public void _asyncRequest(string url, IDictionary<string, object> param, string method, AsyncRequestCallback onReceive)
        {
            try
            {
                if (_hasAccessKey())
                {
                    string query   = "key=" + _accessKey;
                    string content = _convertToQuery(param);
                    // With null or empty param, or when _convertToQuery fails, only the key is
                    // sent and e is left out.
                    if (!string.IsNullOrEmpty(content))
                    {
                        query += "&e=" + _cryptManager.Encrypt(content);
                    }
                    _requestManager.AsyncWebRequest(_httpEnv + url, query, method, (WeldarenResult result) =>
                    {
                        try
                        {
                            Debug.Log("asyncwerequest finished!! " + result.Code + " Error? " + result.Error);
                            if (result.Code == HTTP_STATUS_CODE_SUCCESS)
                            {
                                // If decryption fails, Response keeps the encrypted text and Code
                                // becomes CLIENTERROR.
                                result.Response = _cryptManager.Decrypt(result.Response);
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.Log("Exception!!!!!!! " + result.Code + " Error?" + result.Error);
                            result.Code  = HTTP_STATUS_CODE_CLIENTERROR;
                            result.Error = ex;
                        }

                        Debug.Log(" OOOOOOOOOOOOOOO" + result.Code + "Error? " + result.Error);

                        // Any empty Response, on success or failure, is replaced by a body
                        // carrying RESPONSE_CODE_EXPIRED_KEY, "{\"code\":41003}", so callers that
                        // parse JSON see an expired key.
                        if(string.IsNullOrEmpty(result.Response)){
                            result.Response = "{\"code\":"+RESPONSE_CODE_EXPIRED_KEY+"}";
                            Debug.Log("_asyncRequest result.Response : " + result.Response);
                        }
                        _callUserMethod(onReceive, result);
                    });
                }
                else
                {
                    // Thrown only to reach the catch below, so the caller gets a CLIENTERROR
                    // callback instead of an exception.
                    throw new Exception("Unauthorized request.");
                }
            }
            catch (Exception ex)
            {
                _callUserMethod(onReceive, new WeldarenResult(HTTP_STATUS_CODE_CLIENTERROR, string.Empty, ex));
            }
        }

        /// <summary>
        /// Fetches the common key over _httpsEnv before each login. The query goes out unencrypted,
        /// because no key exists yet, and the reply is read as plain JSON.
        /// </summary>
        private void _updateCryptKeys(AsyncRequestCallback onReceive)
        {
            _commonKey = null;
            _tempKey   = string.Empty;

            Dictionary<string, object> authParam = new Dictionary<string, object>()
            {
                {"result_type", "json"},
                {"device_id", _deviceId},
                {"platform_id", _platformId},
                {"content_id", _contentId},
                {"client_version", _clientVersion},
                {"server_version", _serverVersion}
            };
            String query = _convertToQuery(authParam);

            AsyncRequestCallback callback = (WeldarenResult result) =>
            {
                try
                {
                    if (result.Code == HTTP_STATUS_CODE_SUCCESS)
                    {
                        if (string.IsNullOrEmpty(result.Response))
                        {
                            result.Code = HTTP_STATUS_CODE_CLIENTERROR;
                        }
                        else
                        {
                            JsonData json = JsonMapper.ToObject(result.Response);
                            // Only the maintenance code is singled out. Any other body is read for
                            // common_key and temp_key, and if reading them throws, Code becomes
                            // CLIENTERROR.
                            if ((int)json["code"] == RESPONSE_CODE_MAINTENANCE)
                            {
                                result.Code = HTTP_STATUS_CODE_MAINTENANCE;
                            }
                            else
                            {
                                // common_key arrives as URL-safe Base64 and is installed at once,
                                // so the caller's next Encrypt uses it.
                                _commonKey = WeldarenBase64.SafeBase64Decode((string)json["common_key"]);
                                _tempKey   = (string)json["temp_key"];
                                _cryptManager.SetKey(_commonKey);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    result.Code  = HTTP_STATUS_CODE_CLIENTERROR;
                    result.Error = ex;
                }
                finally
                {
                    // finally makes onReceive run once per reply, after whatever changes were made
                    // to result above.
                    onReceive.Invoke(result);
                }
            };

            string url = _httpsEnv + API_CRYPT_COMMONKEY_HTTPS;
            _requestManager.AsyncWebRequest(url, query, "GET", callback);
        }

        private bool _hasAccessKey()
        {
            return !string.IsNullOrEmpty(_accessKey);
        }

        /// <summary>
        /// Joins pairs as key=value with "&amp;" in dictionary order, with no URL-encoding; for
        /// example, device_id d1 and platform_id 2 give "device_id=d1&amp;platform_id=2". Null or
        /// empty input returns an empty string, and so does any exception, such as a null value
        /// whose ToString throws.
        /// </summary>
        private string _convertToQuery(IDictionary<string, object> param)
        {
            try
            {
                if (param != null && param.Count > 0)
                {
                    StringBuilder sb = new StringBuilder(1024);
                    bool first = true;
                    foreach (KeyValuePair<string, object> parameter in param)
                    {
                        if (first)
                        {
                            first = false;
                        }
                        else
                        {
                            sb.Append("&");
                        }
                        sb.Append(parameter.Key).Append("=").Append(parameter.Value.ToString());
                    }
                    return sb.ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// A null callback is skipped. Exceptions from the caller's handler are logged and not
        /// passed on, so they cannot break the request chain.
        /// </summary>
        private void _callUserMethod(AsyncRequestCallback callback, WeldarenResult result)
        {
            try
            {
                if(callback != null)
                {
                    callback.Invoke(result);
                }
            }
            catch(Exception ex)
            {
            	Debug.LogError(ex.Message + ex.StackTrace);
            }
        }
    }
}
