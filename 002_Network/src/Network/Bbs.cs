using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System;

namespace Network
{
    /// <summary>
    /// Bbs.
    /// </summary>
    public class Bbs : NetworkTask<Bbs> {
        
        // OUT
        
        private long mFirstPage = 0;
        
        /// <summary>
        /// Page bounds from the last bbsGet; both stay 0 until one succeeds.
        /// </summary>
        private long mLastPage = 0;
        
        /// <summary>
        /// The messages, users and cards lists all come from one response, so they describe the
        /// same page.
        /// </summary>
        private IList mMessages = null;
        
        private IList mUsers = null;
        
        private IList mCards = null;
        
        /// <summary>
        /// Bbses the add.
        /// </summary>
        /// <param name="bbsId">掲示板ID</param>
        /// <param name="message">掲示板メッセージ</param>
        public IEnumerator bbsAdd(long bbsId, string message) {
            // Posts message to board bbsId. Any error is raised by result, and no local state
            // changes.
            float requestTime = Time.time;

            // IN
            var prm = new Dictionary<string, object> {
                { "bbs_id", bbsId },
                { "message", message },
            };
            
            WWW www = this.request ("bbs/add", prm);
            
            while (!www.isDone) {
                Tools.Misc.waitResponce (www, requestTime);
                yield return 0;
            }
            
            // OUT
            var res = this.result (www);
        }
        
        /// <summary>
        /// Bbses the delete.
        /// </summary>
        /// <param name="bbsId">掲示板ID</param>
        /// <param name="messageId">メッセージID</param>
        public IEnumerator bbsDelete(long bbsId, long messageId) {
            // Deletes one message. The page data cached here is not refreshed, so call bbsGet
            // again to see the change.
            float requestTime = Time.time;

            // IN
            var prm = new Dictionary<string, object> {
                { "bbs_id", bbsId },
                { "message_id", messageId },
            };
            
            WWW www = this.request ("bbs/delete", prm);
            
            while (!www.isDone) {
                Tools.Misc.waitResponce (www, requestTime);
                yield return 0;
            }
            
            // OUT
            var res = this.result (www);
        }
        
        /// <summary>
        /// Bbses the get.
        /// </summary>
        /// <param name="bbsId">掲示板ID</param>
        /// <param name="page">検索ページ</param>
        public IEnumerator bbsGet(long bbsId, long page) {
            // The page number goes out as "now_page". How the server treats an out-of-range page
            // is shown only by the first/last values it returns.
            float requestTime = Time.time;

            // IN
            var prm = new Dictionary<string, object> {
                { "bbs_id", bbsId },
                { "now_page", page },
            };
            
            WWW www = this.request ("bbs/get", prm);
            
            while (!www.isDone) {
                Tools.Misc.waitResponce (www, requestTime);
                yield return 0;
            }
            
            // OUT
            var res = this.result (www);
            
            // If any key is missing, the casts throw partway, leaving a mix of new and old fields.
            this.mFirstPage = (long)res ["first_page"];
            
            this.mLastPage = (long)res ["last_page"];
            
            this.mMessages = (IList)res ["messages"];
            
            this.mUsers = (IList)res ["users"];
            
            this.mCards = (IList)res ["cards"];
        }
        
        /// <summary>
        /// データ解放
        /// </summary>
        public void resetUserDatas() {
            // Clears the lists but keeps the page bounds.
            this.mMessages = null;
            this.mUsers = null;
            this.mCards = null;
        }
        
        /// <summary>
        /// Gets the first page.
        /// </summary>
        /// <returns>The first page.</returns>
        public long getFirstPage() {
            return this.mFirstPage;
        }
        
        /// <summary>
        /// Gets the last page.
        /// </summary>
        /// <returns>The last page.</returns>
        public long getLastPage() {
            return this.mLastPage;
        }
        
        /// <summary>
        /// Gets the messages.
        /// </summary>
        /// <returns>The messages.</returns>
        public IList getMessages() {
            return this.mMessages;
        }
        
        /// <summary>
        /// Gets the users.
        /// </summary>
        /// <returns>The users.</returns>
        public IList getUsers() {
            return this.mUsers;
        }
        
        /// <summary>
        /// Gets the cards.
        /// </summary>
        /// <returns>The cards.</returns>
        public IList getCards() {
            return this.mCards;
        }
        
        /// <summary>
        /// Req the bbs add.
        /// </summary>
        /// <param name="bbsId">Bbs identifier.</param>
        /// <param name="message">Message.</param>
        public IEnumerator reqAdd(long bbsId, string message, Action<TaskLinker> completeEvent = null) {
            var anim = MethodBase.GetCurrentMethod().Name;
            var linker = this.taskLinker (anim, completeEvent);

            // Nothing is sent until the linker runs this coroutine.
            linker.addTask (this.bbsAdd(bbsId, message));

            return linker;
        }
        
        /// <summary>
        /// Req the bbs delete.
        /// </summary>
        /// <param name="bbsId">Bbs identifier.</param>
        /// <param name="messageId">Message identifier.</param>
        public IEnumerator reqDelete(long bbsId, long messageId, Action<TaskLinker> completeEvent = null) {
            var anim = MethodBase.GetCurrentMethod().Name;
            var linker = this.taskLinker (anim, completeEvent);

            linker.addTask (this.bbsDelete(bbsId, messageId));

            return linker;
        }
        
        /// <summary>
        /// Req the bbs get.
        /// </summary>
        /// <param name="bbsId">Bbs identifier.</param>
        /// <param name="page">Page.</param>
        public IEnumerator reqGet(long bbsId, long page, Action<TaskLinker> completeEvent = null) {
            var anim = MethodBase.GetCurrentMethod().Name;
            var linker = this.taskLinker (anim, completeEvent);
            
            linker.addTask (this.bbsGet(bbsId, page));
            
            return linker;
        }
    }
}
