/*
 * Runs the client's login handshake and keeps its outcome: a temporary and a final session key,
 * the common key passed to requestBeforeAuth and resultBeforeAuth, user identity, account status
 * and master message lists. Each auth* coroutine posts to one endpoint, polls once per frame, then
 * copies fields from the response into private state. Later coroutines read what earlier ones
 * stored, so the req* methods queue them in a fixed order: common key first, then error messages,
 * then create or update user, then login, then the login box. authLogin replaces the common key
 * with one derived by generateCommonKey. The create, update and key-transfer calls persist the
 * user key and public id through SaveData and throw if saving fails.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System;

namespace Network
{
    public class Auth : NetworkTask<Auth> {
        // IN

        public const int INTERNAL_CLIENT_VERSION = 21;

        /// <summary>
        /// Codes for the terminal_type parameter; the user creation, user update and key-transfer
        /// calls below all send TERMINAL_ANDROID.
        /// </summary>
        public const long TERMINAL_IOS     = 0;
        public const long TERMINAL_ANDROID = 1;
        
        
        /// <summary>
        /// user key
        /// </summary>
        private string mUserKey = null;
        
        /// <summary>
        /// user public_id
        /// </summary>
        private string mUserPublicId = null;
        
        /// <summary>
        /// user id
        /// </summary>
        private long mUserId = 0;
        
        /// <summary>
        /// weldaren id
        /// </summary>
        private string mWeldarenId = null;
        
        /// <summary>
        /// weldaren password
        /// </summary>
        private string mWeldarenPassword = null;
        
        /// <summary>
        /// note: インストール直後用のセッションID
        /// </summary>
        private string mTmpSessionKey = null;
        
        /// <summary>
        /// セッションID
        /// </summary>
        private string mSessionKey = null;
        
        /// <summary>
        /// アカウント移行キー
        /// </summary>
        private string mUpdateKey = null;
        
        /// <summary>
        /// API通信暗号共通鍵
        /// </summary>
        private byte[] mCommonKey = null;

        /// <summary>
        /// アカウント状態管理
        /// 
        /// 0: 正常
        /// 1: 警告
        /// 2: 利用停止
        /// 3: 契約解除
        /// 9: データ削除
        /// </summary>
        private long mManagementStatus = 0;
        
        
        /// <summary>
        /// マスク機能
        /// 
        /// 1:人に見せないステージがある場合 セレクトAPIに付与 
        /// 2:シフトしているガチャがある場合ガチャ一覧APIに付与 
        /// </summary>
        private long mMaskNumber = 0;
        
        
        /// <summary>
        /// error message
        /// </summary>
        private IList mMstErrorMessages = null;
        
        
        /// <summary>
        /// hint
        /// </summary>
        private IList mMstHintMessages = null;
        
        /// <summary>
        /// 引き継ぎ診断結果
        /// </summary>
        private bool mIsOldTerminal = false;
        
        /// <summary>
        /// ログインボーナス一覧
        /// </summary>
        private IList mLoginBoxes = null;
        
        /// <summary>
        /// Generates the common key.
        /// </summary>
        /// <returns>The common key.</returns>
        /// <param name="userKey">User key.</param>
        /// <param name="commonKey">Common key.</param>
        public byte[] generateCommonKey(string userKey, byte[] commonKey) {
            // A new 64-byte array is created per call and passed as the second argument to
            // Tools.Misc.hmacSha256 in every round.
            byte[] guard = new byte[64];
            byte[] md5 = null;
            byte[] prm = null;
            
            // Reassigning the parameter leaves the caller's array untouched. From here on,
            // commonKey holds the md5 of the input, then each round's output.
            commonKey = Tools.Misc.md5 (commonKey);
            
            // The user key is hashed once, and that same hash is appended in all 11 rounds.
            md5 = Tools.Misc.md5 (Tools.Misc.stringToByte(userKey));
            
            // Each round feeds the previous output back in. Round 1 hashes md5(common key)
            // followed by md5(user key). Round 2 hashes round 1's output followed by the same
            // user-key hash, and so on. The output of round 11 is returned.
            for (int i = 0; i < 11; i++) {
                // prm is reallocated every round because its length is commonKey.Length plus
                // md5.Length. After round 1, commonKey has the length of the hmacSha256 output.
                prm = new byte[commonKey.Length + md5.Length];
                Buffer.BlockCopy (commonKey, 0, prm, 0, commonKey.Length);
                // The user-key hash is placed directly after the current key, starting at offset
                // commonKey.Length.
                Buffer.BlockCopy (md5, 0, prm, commonKey.Length, md5.Length);
                
                commonKey = Tools.Misc.hmacSha256 (prm, guard);
            }
            
            return commonKey;
        }

        /// <summary>
        /// Auths the version.
        /// </summary>
        public IEnumerator authVersion() {
            float requestTime = Time.time;

            var prm = new Dictionary<string, object> {
                { "key", string.Empty },
            };
                
            // The common key is only obtained by authCommonKey, so a one-byte array is sent as the
            // key argument. The trailing flag is true here and in authCommonKey, false in
            // unityLog, and omitted by the other calls.
            WWW www = this.requestBeforeAuth ("auth/version", prm, new byte[1], true);
                
            while (!www.isDone) {
                Tools.Misc.waitResponce (www, requestTime);
                yield return 0;
            }

            // The response is parsed but no field of it is read or stored.
            var res = resultBeforeAuth(www, this.mCommonKey);
        }
        
        /// <summary>
        /// Auths the common key.
        /// </summary>
        public IEnumerator authCommonKey() {
            float requestTime = Time.time;

            var prm = new Dictionary<string, object> {
                { "key", string.Empty },
            };
            
            // Same one-byte key argument as authVersion, since this call is the one that obtains
            // the common key.
            WWW www = this.requestBeforeAuth ("auth/common_key", prm, new byte[1], true);
            
            while (!www.isDone) {
                Tools.Misc.waitResponce (www, requestTime);
                yield return 0;
            }
            
            var res = resultBeforeAuth (www, this.mCommonKey);
            
            // The temporary session key is sent as "t" by every later pre-login call in this
            // class.
            this.mTmpSessionKey = (string)res ["tmp_session_key"];
            // The received string is converted to bytes and replaces any earlier key, including
            // one derived by a previous authLogin. The following requestBeforeAuth calls and
            // generateCommonKey start from this value.
            this.mCommonKey = Tools.Misc.stringToByte ((string)res ["common_key"]);
        }
        
        /// <summary>
        /// Auths the error message.
        /// </summary>
        public IEnumerator authErrorMessage() {
            float requestTime = Time.time;

            var prm = new Dictionary<string, object> {
                { "t", this.mTmpSessionKey }
            };
            
            // This is the first call to use mTmpSessionKey and mCommonKey, so authCommonKey must
            // have completed before it runs.
            WWW www = this.requestBeforeAuth ("auth/error_message", prm, this.mCommonKey);
            
            while (!www.isDone) {
                Tools.Misc.waitResponce (www, requestTime);
                yield return 0;
            }
            
            var res = this.resultBeforeAuth (www, this.mCommonKey);
            
            this.mMstErrorMessages = (IList)res ["mst_error_message"];
            this.mMstHintMessages = (IList)res ["mst_hint_message"];

            // mst_db_config is not kept in this class; it is handed straight to Network.Pagedata.
            Network.Pagedata.instance.setMstDbConfigs((IList)res["mst_db_config"]);
        }
        
        /// <summary>
        /// Auths the check old terminal.
        /// </summary>
        public IEnumerator authCheckOldTerminal() {
            float requestTime = Time.time;

            var userData = new Dictionary<string, object> {
                { "user_key", this.mUserKey }
            };

            // Pre-login requests nest their payload under "c" and put the temporary session key
            // under "t"; the later pre-login calls use the same shape.
            var prm = new Dictionary<string, object> {
                {"c", userData },
                { "t", this.mTmpSessionKey },
            };
            
            WWW www = this.requestBeforeAuth ("auth/check_old_terminal", prm, this.mCommonKey);
            
            while (!www.isDone) {
                Tools.Misc.waitResponce (www, requestTime);
                yield return 0;
            }
            
            var res = this.result (www);
            
            // The direct cast unboxes to bool, so a response value of any other type throws.
            this.mIsOldTerminal = (bool)res ["is_old_terminal"];
        }
        
        /// <summary>
        /// Create the user.
        /// </summary>
        /// <param name="userName">User name.</param>
        /// <param name="mstFighterId">Mst fighter identifier.</param>
        public IEnumerator authCreateUser(string userName, long mstFighterId) {
            float requestTime = Time.time;

            // terminal_type is always TERMINAL_ANDROID in this method.
            long terminalType = TERMINAL_ANDROID;

            var userData = new Dictionary<string, object> {
                { "user_name", userName },
                { "mst_fighter_id", mstFighterId },
                { "terminal_type", terminalType },
            };
            
            var prm = new Dictionary<string, object> {
                {"c", userData },
                { "t", this.mTmpSessionKey },
            };
            
            WWW www = this.requestBeforeAuth ("auth/create_user", prm, this.mCommonKey);
            
            while (!www.isDone) {
                Tools.Misc.waitResponce (www, requestTime);
                yield return 0;
            }
            
            var res = this.resultBeforeAuth (www, this.mCommonKey);
            
            this.mUserKey = (string)res ["user_key"];
            this.mUserPublicId = (string)res ["user_public_id"];
            // Only this method clears mIsOldTerminal; the update and key-transfer flows leave it
            // as it was.
            this.mIsOldTerminal = false;
            
            // Both values are written first and then committed by a single save call.
            SaveData.instance.write ("user_key", this.mUserKey);
            SaveData.instance.write ("user_public_id", this.mUserPublicId);
            
            // If saving fails, the HttpException with SYSTEM_CRITICAL ends the coroutine here. The
            // new user key and public id are already in the fields at that point.
            if (!SaveData.instance.save ()) {
                throw new HttpException (new HttpError (HttpError.ERROR.SYSTEM_CRITICAL, "cannot save"));
            }
        }
        
        /// <summary>
        /// Update the user.
        /// </summary>
        /// <param name="updateKey">Update key.</param>
        public IEnumerator authUpdateUser(string updateKey) {
            float requestTime = Time.time;

            long terminalType = TERMINAL_ANDROID;

            var userData = new Dictionary<string, object> {
                { "update_key", updateKey },
                { "terminal_type", terminalType },
            };
            
            var prm = new Dictionary<string, object> {
                {"c", userData },
                { "t", this.mTmpSessionKey },
            };
            
            WWW www = this.requestBeforeAuth ("auth/update_user", prm, this.mCommonKey);
            
            while (!www.isDone) {
                Tools.Misc.waitResponce (www, requestTime);
                yield return 0;
            }
            
            // Same store-and-save sequence as authCreateUser, driven by the update key instead of
            // a new name and fighter.
            var res = this.resultBeforeAuth (www, this.mCommonKey);
            
            this.mUserKey = (string)res ["user_key"];
            this.mUserPublicId = (string)res ["user_public_id"];
            
            SaveData.instance.write ("user_key", this.mUserKey);
            SaveData.instance.write ("user_public_id", this.mUserPublicId);
            
            if (!SaveData.instance.save ()) {
                throw new HttpException (new HttpError (HttpError.ERROR.SYSTEM_CRITICAL, "cannot save"));
            }
        }
        
        /// <summary>
        /// Login.
        /// </summary>
        public IEnumerator authLogin() {
            float requestTime = Time.time;

            // INTERNAL_CLIENT_VERSION (21) is sent together with the user key that reqLogin,
            // authCreateUser or authUpdateUser placed in mUserKey.
            var userData = new Dictionary<string, object> {
                { "user_key", this.mUserKey },
                { "internal_client_version", INTERNAL_CLIENT_VERSION },
            };
            
            var prm = new Dictionary<string, object> {
                {"c", userData },
                { "t", this.mTmpSessionKey },
            };
            
            WWW www = this.requestBeforeAuth ("auth/login", prm, this.mCommonKey);
            
            while (!www.isDone) {
                Tools.Misc.waitResponce (www, requestTime);
                yield return 0;
            }
            
            var res = this.resultBeforeAuth (www, this.mCommonKey);
            
            // The values are unboxed with direct casts in this order. If one has a different type,
            // it throws, and only the fields before it are updated.
            this.mManagementStatus = (long)res ["status"];
            this.mSessionKey = (string)res ["session_key"];
            this.mMaskNumber = (long)res ["mask_number"];
            this.mWeldarenId = (string)res ["weldaren_id"];
            this.mWeldarenPassword = (string)res ["weldaren_password"];
            this.mUserId = (long)res ["user_id"];
            // The public id comes from SaveData, not from this response. It holds what a create,
            // update or key-transfer call last saved.
            this.mUserPublicId = (string)SaveData.instance.read ("user_public_id");
            
            // The derivation comes last because this login's own request and response still use
            // the key from authCommonKey. Running authLogin twice without a fresh authCommonKey
            // derives from an already derived key.
            this.mCommonKey = this.generateCommonKey (this.mUserKey, this.mCommonKey);
        }
        
        /// <summary>
        /// issues update key.
        /// </summary>
        public IEnumerator authIssueUpdateKey() {
            float requestTime = Time.time;

            var prm = new Dictionary<string, object> {
                { "key", string.Empty },
            };
            
            // Uses request instead of requestBeforeAuth and sends no "t", as userLoginbox does
            // below.
            WWW www = this.request ("auth/issue_update_key", prm);
            
            while (!www.isDone) {
                Tools.Misc.waitResponce (www, requestTime);
                yield return 0;
            }
            
            var res = this.result (www);
            
            // The update key is kept only in memory and read back through getUpdateKey.
            this.mUpdateKey = (string)res ["update_key"];
        }
        
        /// <summary>
        /// userLoginbox data call.
        /// </summary>
        public IEnumerator userLoginbox() {
            float requestTime = Time.time;

            var userData = new Dictionary<string, object> {
                { "key", string.Empty }
            };
            
            // In every req* chain that includes it, userLoginbox is queued after authLogin.
            WWW www = this.request ("user/loginbox", userData);
            
            while (!www.isDone) {
                Tools.Misc.waitResponce (www, requestTime);
                yield return 0;
            }
            
            var res = this.result (www);
            
            // Each call replaces the stored list with the response's login_box list.
            this.mLoginBoxes = (IList)res ["login_box"];
        }
        
        /// <summary>
        /// アカウント移行キーを利用する画面専用
        /// </summary>
        /// <param name="contentUserId">Content user identifier.</param>
        public IEnumerator authUpdateKeyAndUser(string contentUserId) {
            float requestTime = Time.time;

            long terminalType = TERMINAL_ANDROID;

            // Carries content_user_id instead of a user key or update key, with the same
            // terminal_type as the other account calls.
            var userData = new Dictionary<string, object> {
                { "content_user_id", contentUserId },
                { "terminal_type", terminalType },
            };
            
            var prm = new Dictionary<string, object> {
                {"c", userData },
                { "t", this.mTmpSessionKey },
            };
            
            WWW www = this.requestBeforeAuth ("auth/update_key_and_user", prm, this.mCommonKey);
            
            while (!www.isDone) {
                Tools.Misc.waitResponce (www, requestTime);
                yield return 0;
            }
            
            // The same store-and-save sequence as authCreateUser follows, but mIsOldTerminal is
            // left unchanged.
            var res = this.resultBeforeAuth (www, this.mCommonKey);
            
            this.mUserKey = (string)res ["user_key"];
            this.mUserPublicId = (string)res ["user_public_id"];
            
            SaveData.instance.write ("user_key", this.mUserKey);
            SaveData.instance.write ("user_public_id", this.mUserPublicId);
            
            if (!SaveData.instance.save ()) {
                throw new HttpException (new HttpError (HttpError.ERROR.SYSTEM_CRITICAL, "cannot save"));
            }
        }
        
        /// <summary>
        /// Unitys the log.
        /// </summary>
        /// <param name="dataPath">Data path.</param>
        /// <param name="systemDUID">System DUID.</param>
        public IEnumerator unityLog(string dataPath, string systemDUID) {
            
            float requestTime = Time.time;

            var userData = new Dictionary<string, object> {
                { "data_path", dataPath },
                { "system_duid", systemDUID },
            };
            
            var prm = new Dictionary<string, object> {
                {"c", userData },
                { "t", this.mTmpSessionKey },
            };
            
            // This call passes false as the trailing flag to requestBeforeAuth, unlike authVersion
            // and authCommonKey.
            WWW www = this.requestBeforeAuth ("auth/unity_log", prm, this.mCommonKey, false);
            
            while (!www.isDone) {
                Tools.Misc.waitResponce (www, requestTime);
                yield return 0;
            }
            
            // The response is parsed but nothing from it is stored.
            var res = this.resultBeforeAuth (www, this.mCommonKey);
        }
        
        /// <summary>
        /// Gets the session key.
        /// </summary>
        /// <returns>The session key.</returns>
        public string getSessionKey() {
            // Returns null until authLogin has completed.
            return this.mSessionKey;
        }
        
        /// <summary>
        /// Gets the common key.
        /// </summary>
        /// <returns>The common key.</returns>
        public byte[] getCommonKey() {
            // Returns the stored array itself, so writing into the returned array changes the key
            // later calls in this class use.
            return this.mCommonKey;
        }
        
        /// <summary>
        /// Gets the management status.
        /// </summary>
        /// <returns>The management status.</returns>
        public long getManagementStatus() {
            return this.mManagementStatus;
        }
        
        /// <summary>
        /// Gets the user public identifier.
        /// </summary>
        /// <returns>The user public identifier.</returns>
        public string getUserPublicId() {
            return this.mUserPublicId;
        }
        
        /// <summary>
        /// Gets the user identifier.
        /// </summary>
        /// <returns>The user identifier.</returns>
        public long getUserId() {
            return this.mUserId;
        }

        /// <summary>
        /// Gets the user key.
        /// </summary>
        /// <returns>The user key.</returns>
        public string getUserKey() {
            return this.mUserKey;
        }
        
        /// <summary>
        /// Gets the weldaren identifier.
        /// </summary>
        /// <returns>The weldaren identifier.</returns>
        public string getWeldarenId() {
            return this.mWeldarenId;
        }
        
        /// <summary>
        /// Gets the weldaren password.
        /// </summary>
        /// <returns>The weldaren password.</returns>
        public string getWeldarenPassword() {
            return this.mWeldarenPassword;
        }
        
        /// <summary>
        /// Gets the update key.
        /// </summary>
        /// <returns>The update key.</returns>
        public string getUpdateKey() {
            return this.mUpdateKey;
        }
        
        /// <summary>
        /// Gets the mst error messages.
        /// </summary>
        /// <returns>The mst error messages.</returns>
        public IList getMstErrorMessages() {
            return this.mMstErrorMessages;
        }
        
        /// <summary>
        /// Gets the mst hint messages.
        /// </summary>
        /// <returns>The mst hint messages.</returns>
        public IList getMstHintMessages() {
            return this.mMstHintMessages;
        }
        
        /// <summary>
        /// Gets the login boxes.
        /// </summary>
        /// <returns>The login boxes.</returns>
        public IList getLoginBoxes() {
            return this.mLoginBoxes;
        }
        
        /// <summary>
        /// Sets the user weldaren.
        /// </summary>
        /// <param name="weldarenId">Weldaren identifier.</param>
        /// <param name="weldarenPassword">Weldaren password.</param>
        public void setWeldaren(string weldarenId, string weldarenPassword) {
            // Values set here are overwritten by the next authLogin, which reads both from its
            // response.
            this.mWeldarenId = weldarenId;
            this.mWeldarenPassword = weldarenPassword;
        }
        
        /// <summary>
        /// Req the version.
        /// </summary>
        public IEnumerator reqVersion(Action<TaskLinker> completeEvent = null) {
            // The linker is labelled "reqVersion" and has a single task.
            var anim = MethodBase.GetCurrentMethod().Name;
            var linker = this.taskLinker (anim, completeEvent);

            linker.addTask (this.authVersion());

            return linker;
        }

        /// <summary>
        /// Req the create user.
        /// </summary>
        /// <param name="userName">User name.</param>
        /// <param name="mstFighterId">Mst fighter identifier.</param>
        public IEnumerator reqCreateUserAndLogin(string userName, long mstFighterId, Action<TaskLinker> completeEvent = null) {
            var anim = MethodBase.GetCurrentMethod().Name;
            var linker = this.taskLinker (anim, completeEvent);
            
            // Order matters here. authErrorMessage needs the temporary session key and common key
            // from authCommonKey. authLogin needs the mUserKey stored by authCreateUser.
            // userLoginbox follows the login.
            linker.addTask (this.authCommonKey());
            linker.addTask (this.authErrorMessage());
            linker.addTask (this.authCreateUser(userName, mstFighterId));
            linker.addTask (this.authLogin());
            linker.addTask (this.userLoginbox());
            
            return linker;
        }

        /// <summary>
        /// Req the login.
        /// </summary>
        /// <param name="userKey">User key.</param>
        public IEnumerator reqLogin(string userKey, Action<TaskLinker> completeEvent = null) {
            // Set synchronously when reqLogin is called, before any queued task runs. authLogin
            // therefore sends this key and derives the common key from it.
            this.mUserKey = userKey;

            var anim = MethodBase.GetCurrentMethod().Name;
            var linker = this.taskLinker (anim, completeEvent);
            
            linker.addTask (this.authCommonKey());
            linker.addTask (this.authErrorMessage());
            linker.addTask (this.authLogin());
            linker.addTask (this.userLoginbox());
            
            return linker;
        }

        /// <summary>
        /// Req the update user and login.
        /// </summary>
        /// <param name="updateKey">Update key.</param>
        public IEnumerator reqUpdateAndLogin(string updateKey, Action<TaskLinker> completeEvent = null) {
            var anim = MethodBase.GetCurrentMethod().Name;
            var linker = this.taskLinker (anim, completeEvent);
            
            linker.addTask (this.authCommonKey());
            linker.addTask (this.authErrorMessage());
            // authUpdateUser replaces mUserKey before authLogin reads it.
            linker.addTask (this.authUpdateUser(updateKey));
            linker.addTask (this.authLogin());
            linker.addTask (this.userLoginbox());
            
            return linker;
        }

        /// <summary>
        /// Req for issues update key.
        /// </summary>
        public IEnumerator reqIssueUpdateKey(Action<TaskLinker> completeEvent = null) {
            var anim = MethodBase.GetCurrentMethod().Name;
            var linker = this.taskLinker (anim, completeEvent);

            linker.addTask (this.authIssueUpdateKey());
            
            return linker;
        }

        /// <summary>
        /// アカウント移行キー利用要求
        /// </summary>
        /// <param name="contentUserId">Content user identifier.</param>
        public IEnumerator reqUpdateKeyAndUser(string contentUserId, Action<TaskLinker> completeEvent = null) {
            var anim = MethodBase.GetCurrentMethod().Name;
            var linker = this.taskLinker (anim, completeEvent);
            
            linker.addTask (this.authCommonKey());
            // This chain has no authLogin, so mCommonKey stays as authCommonKey left it and
            // mSessionKey is unchanged.
            linker.addTask (this.authUpdateKeyAndUser(contentUserId));
            
            return linker;
        }
        
        /// <summary>
        /// unityLog APIを有効にするためのAPIリクエストを生成する
        /// </summary>
        /// <param name="dataPath">Data path.</param>
        /// <param name="stystemDUID">Stystem DUID.</param>
        public IEnumerator reqUnityLog(string dataPath, string stystemDUID, Action<TaskLinker> completeEvent = null) {
            var anim = MethodBase.GetCurrentMethod().Name;
            var linker = this.taskLinker (anim, completeEvent);

            // authCommonKey runs first because unityLog sends the temporary session key and passes
            // the common key it obtains.
            linker.addTask (this.authCommonKey());
            linker.addTask (this.unityLog(dataPath, stystemDUID));
            
            return linker;
        }
    }
}
