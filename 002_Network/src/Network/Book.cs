/*
 * Fetches and keeps book data: the reward master list, the book cards and reward history for one
 * fighter, and the results of receiving rewards. Each coroutine posts one request, polls once per
 * frame until the WWW is done, then parses the response. The fetch calls overwrite a list field,
 * which is read back through the getters. The two receive calls store nothing here. Instead they
 * push updated fighter records to Network.Fighter and the unreceived count to Network.Box. Each
 * req* wrapper puts one coroutine on a TaskLinker named after the wrapper.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System;

namespace Network
{
    public class Book : NetworkTask<Book> {
        /// <summary>
        /// ガッポマスターデータリストを取得する
        /// （MSTデータは非同期でデータ取得するので使用禁止にする）
        /// </summary>
        private IList mMstBookRewards = null;
        
        /// <summary>
        /// ガッポ一覧データリスト
        /// </summary>
        private IList mBookCards = null;
        
        /// <summary>
        /// 報酬受取履歴データリスト
        /// </summary>
        private IList mRewardHistories = null;

        /// <summary>
        /// Stores the whole mst_book_reward list. setMasterDatas writes the same field, so
        /// whichever of the two runs last decides what getMstBookRewards returns.
        /// </summary>
        public IEnumerator bookGetMaster() {
            // The start time is taken once and handed to Tools.Misc.waitResponce on every polling
            // frame.
            float requestTime = Time.time;

            var prm = new Dictionary<string, object> {
                { "key", string.Empty },
            };
            
            var www = this.request ("book/get_master", prm);
            
            while (!www.isDone) {
                Tools.Misc.waitResponce (www, requestTime);
                yield return 0;
            }
            
            var res = this.result (www);
            
            this.mMstBookRewards = (IList)res ["mst_book_reward"];
        }

        /// <summary>
        /// 取得したキャラカードのリストを返す
        /// </summary>
        /// <param name="mstFighterId">Mst fighter identifier.</param>
        public IEnumerator bookCardList(long mstFighterId) {
            // The list is replaced regardless of which fighter was requested, so getBookCards
            // returns the list for the fighter of the most recently completed call.
            float requestTime = Time.time;

            var prm = new Dictionary<string, object> {
                { "mst_fighter_id", mstFighterId },
            };
            
            var www = this.request ("book/get_book", prm);
            
            while (!www.isDone) {
                Tools.Misc.waitResponce (www, requestTime);
                yield return 0;
            }
            
            var res = this.result (www);
            
            this.mBookCards = (IList)res ["book_card"];
        }

        /// <summary>
        /// 制限日時とユーザーの獲得制限日時を照合し、制限期間内の報酬受取可否が含まれた報酬受取履歴リストを取得する
        /// </summary>
        /// <param name="mstFighterId">Mst fighter identifier.</param>
        public IEnumerator rewardHistory(long mstFighterId) {
            // As with bookCardList, each completed call replaces mRewardHistories whatever
            // mstFighterId was sent.
            float requestTime = Time.time;

            var prm = new Dictionary<string, object> {
                { "mst_fighter_id", mstFighterId },
            };
            
            var www = this.request ("book/get_reward_history", prm);
            
            while (!www.isDone) {
                Tools.Misc.waitResponce (www, requestTime);
                yield return 0;
            }
            
            var res = this.result (www);
            
            this.mRewardHistories = (IList)res ["book_reward_history"];
        }
        
        /// <summary>
        /// 達成した報酬を受け取る関数
        /// </summary>
        /// <param name="mstBookRewardId">Mst book reward identifier.</param>
        public IEnumerator receiveReward(long mstBookRewardId) {
            // Sends a single reward id; the matching bulk call below sends a fighter id instead.
            float requestTime = Time.time;

            var prm = new Dictionary<string, object> {
                { "mst_book_reward_id", mstBookRewardId },
            };
            
            var www = this.request ("book/receive_reward", prm);
            
            while (!www.isDone) {
                Tools.Misc.waitResponce (www, requestTime);
                yield return 0;
            }
            
            var res = this.result (www);
            
            // The same fighter list is passed twice: once through Tools.Misc.recordGather with the
            // field name mst_fighter_id, and once as it is. Network.Fighter receives both.
            Network.Fighter.instance.updateUserDatas (Tools.Misc.recordGather ((IList)res ["fighter"], "mst_fighter_id"), (IList)res ["fighter"]);

            // The direct cast unboxes to long, so a value of another type throws after the fighter
            // data has already been updated.
            Network.Box.instance.setUnreceivedCount((long)res["unreceived_count"]);
        }

        /// <summary>
        /// 持っているカプセルを全て開封する関数
        /// </summary>
        /// <param name="mstFighterId">Mst fighter identifier.</param>
        public IEnumerator receiveRewards(long mstFighterId) {
            // Posts one fighter id and applies the response in the same way as receiveReward.
            float requestTime = Time.time;

            var prm = new Dictionary<string, object> {
                { "mst_fighter_id", mstFighterId },
            };
            
            var www = this.request ("book/receive_rewards", prm);
            
            while (!www.isDone) {
                Tools.Misc.waitResponce (www, requestTime);
                yield return 0;
            }
            
            var res = this.result (www);
            
            // Same hand-off to Network.Fighter as in receiveReward, using the fighter list of this
            // response.
            Network.Fighter.instance.updateUserDatas (Tools.Misc.recordGather ((IList)res ["fighter"], "mst_fighter_id"), (IList)res ["fighter"]);

            Network.Box.instance.setUnreceivedCount((long)res["unreceived_count"]);
        }

        /// <summary>
        /// MasterDataを待っていたら、通信完了後にセットされる
        /// </summary>
        /// <param name="mstBookRewards">Mst book rewards.</param>
        public void setMasterDatas(IList mstBookRewards) {
            // Assigns the list by reference. A later bookGetMaster completion replaces it, and
            // this call replaces whatever that request stored.
            this.mMstBookRewards = mstBookRewards;
        }
        
        /// <summary>
        /// Gets the mst book rewards.
        /// </summary>
        /// <returns>The mst book rewards.</returns>
        public IList getMstBookRewards() {
            // Returns null until bookGetMaster completes or setMasterDatas is called.
            return this.mMstBookRewards;
        }
        
        /// <summary>
        /// Gets the book cards.
        /// </summary>
        /// <returns>The book cards.</returns>
        public IList getBookCards() {
            // Returns null until a bookCardList call has completed.
            return this.mBookCards;
        }
        
        /// <summary>
        /// Gets the reward histories.
        /// </summary>
        /// <returns>The reward histories.</returns>
        public IList getRewardHistories() {
            return this.mRewardHistories;
        }
        
        /// <summary>
        /// 図鑑報酬のマスターデータを取得する
        /// </summary>
        public IEnumerator reqMaster(Action<TaskLinker> completeEvent = null) {
            // Reflection gives "reqMaster" as the linker's label; the same pattern labels each
            // wrapper below.
            var anim = MethodBase.GetCurrentMethod().Name;
            var linker = this.taskLinker (anim, completeEvent);

            linker.addTask (this.bookGetMaster());

            return linker;
        }

        /// <summary>
        /// 現在の図鑑の状態を返す
        /// </summary>
        /// <param name="mstFighterId">Mst fighter identifier.</param>
        public IEnumerator reqBookCardList(long mstFighterId, Action<TaskLinker> completeEvent = null) {
            var anim = MethodBase.GetCurrentMethod().Name;
            var linker = this.taskLinker (anim, completeEvent);
            
            // The fighter id is captured when the coroutine is created here, not when the task
            // later runs.
            linker.addTask (this.bookCardList(mstFighterId));
            
            return linker;
        }
        
        /// <summary>
        /// 制限日時内に取得し報酬を受け取っていない報酬受取履歴を返す
        /// </summary>
        public IEnumerator reqRewardHistory(long mstFighterId, Action<TaskLinker> completeEvent = null) {
            var anim = MethodBase.GetCurrentMethod().Name;
            var linker = this.taskLinker (anim, completeEvent);

            linker.addTask (this.rewardHistory(mstFighterId));

            return linker;
        }
        
        /// <summary>
        /// Req the receive reward.
        /// </summary>
        /// <param name="mstBookRewardId">Mst book reward identifier.</param>
        public IEnumerator reqReceiveReward(long mstBookRewardId, Action<TaskLinker> completeEvent = null) {
            var anim = MethodBase.GetCurrentMethod().Name;
            var linker = this.taskLinker (anim, completeEvent);

            // The reward id is captured in the coroutine created here; completeEvent goes to
            // taskLinker unchanged.
            linker.addTask (this.receiveReward(mstBookRewardId));

            return linker;
        }

        /// <summary>
        /// Req the receive rewards.
        /// </summary>
        /// <param name="mstFighterId">Mst fighter identifier.</param>
        public IEnumerator reqReceiveRewards(long mstFighterId, Action<TaskLinker> completeEvent = null) {
            var anim = MethodBase.GetCurrentMethod().Name;
            var linker = this.taskLinker (anim, completeEvent);
            
            linker.addTask (this.receiveRewards(mstFighterId));
            
            return linker;
        }
    }
}
