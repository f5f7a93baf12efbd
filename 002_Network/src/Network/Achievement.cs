/*
 * Sends the achievement API calls for an account identified by an id and an id type, and wraps
 * each one as a queued task. Each achievement* coroutine builds its parameters, starts a request,
 * and yields one frame at a time until the WWW finishes. It then reads the parsed response. Both
 * weldaren calls store the reward and push the new gold total to Network.User. The relation-reward
 * call pushes an unreceived count to Network.Box, and the check call reads nothing. Each req*
 * wrapper creates a TaskLinker named after itself and adds the matching coroutine as its only
 * task.
 */
using UnityEngine;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Network
{
    public class Achievement : NetworkTask<Achievement> {
        // OUT
        private long mReward = 0;

        /// <summary>
        /// Calling this only creates the iterator. No request is sent until the coroutine is first
        /// advanced, for example by the TaskLinker it was added to.
        /// </summary>
        public IEnumerator achievementWeldarenLogin(long idType, string id) {
            // The start time is taken once, before the request, and handed to
            // Tools.Misc.waitResponce on every polling frame.
            float requestTime = Time.time;

            // IN
            var prm = new Dictionary<string, object> {
                { "id", id },
                { "id_type", idType },
            };

            WWW www = this.request ("achievement/weldaren_login", prm);
            
            // Yielding 0 resumes the loop on the next frame, so isDone is checked once per frame.
            while (!www.isDone) {
                Tools.Misc.waitResponce (www, requestTime);
                yield return 0;
            }
            
            // OUT
            var res = this.result (www);
            // The casts unbox to long, so a response value of any other type throws
            // InvalidCastException. The coroutine then stops before the gold total is pushed.
            mReward = (long)res ["reward"];
            // Gold is pushed to the Network.User singleton rather than kept here; only the reward
            // stays in this class.
            Network.User.instance.setGoldAmount((long)res["gold_amount"]);
        }
        
        
        /// <summary>
        /// Same parameters and result handling as achievementWeldarenLogin, sent to a different
        /// endpoint.
        /// </summary>
        public IEnumerator achievementWeldarenUpdateUser(long idType, string id) {
            float requestTime = Time.time;

            // IN
            var prm = new Dictionary<string, object> {
                { "id", id },
                { "id_type", idType },
            };

            WWW www = this.request ("achievement/weldaren_update_user", prm);
            
            while (!www.isDone) {
                Tools.Misc.waitResponce (www, requestTime);
                yield return 0;
            }
            
            // OUT
            var res = this.result (www);
            // The reward overwrites whatever the last weldaren call stored, because both calls
            // write the same field.
            mReward = (long)res ["reward"];
            Network.User.instance.setGoldAmount((long)res["gold_amount"]);
        }
        
        
        /// <summary>
        /// Check relation achievement.
        /// </summary>
        /// <param name="id">Identifier.</param>
        public IEnumerator achievementCheck(long idType, string id) {
            // The response is parsed through result, but none of its fields are read or stored.
            float requestTime = Time.time;

            // IN
            var prm = new Dictionary<string, object> {
                { "id", id },
                { "id_type", idType },
            };

            WWW www = this.request ("achievement/check", prm);
            
            while (!www.isDone) {
                Tools.Misc.waitResponce (www, requestTime);
                yield return 0;
            }
            
            // OUT
            var res = this.result (www);
        }
        
        
        /// <summary>
        /// Relation the reward.
        /// </summary>
        /// <returns>The reward.</returns>
        /// <param name="id">Identifier.</param>
        /// <param name="achievementId">Achievement identifier.</param>
        public IEnumerator achievementRelationReward(long idType, string id, long achievementId) {
            // achievementId is passed through as achievement_id, alongside the same id and id_type
            // pair the other calls send.
            float requestTime = Time.time;
            
            // IN
            var prm = new Dictionary<string, object> {
                { "id", id },
                { "id_type", idType },
                { "achievement_id", achievementId },
            };
            
            WWW www = this.request ("achievement/relation_reward", prm);
            
            while (!www.isDone) {
                Tools.Misc.waitResponce (www, requestTime);
                yield return 0;
            }
            
            // OUT
            var res = this.result (www);
            
            // The only state this call changes is the unreceived count in Network.Box; no field of
            // this class is written.
            Network.Box.instance.setUnreceivedCount((long)res["unreceived_count"]);
        }

        // --------------------------------

        /// <summary>
        /// Load the user data.
        /// </summary>
        public IEnumerator reqWeldarenLogin(long idType, string id, Action<TaskLinker> completeEvent = null) {
            // Reflection returns the enclosing method's name, here "reqWeldarenLogin", which
            // becomes the linker's label.
            var anim = MethodBase.GetCurrentMethod().Name;
            var linker = this.taskLinker (anim, completeEvent);
            // The coroutine object is created here and becomes the linker's single task;
            // completeEvent is handed to taskLinker unchanged.
            linker.addTask (achievementWeldarenLogin(idType, id));

            return linker;
        }

        /// <summary>
        /// Load the user data.
        /// </summary>
        public IEnumerator reqWeldarenUpdateUser(long idType, string id, Action<TaskLinker> completeEvent = null) {
            var anim = MethodBase.GetCurrentMethod().Name;
            var linker = this.taskLinker (anim, completeEvent);
            linker.addTask (achievementWeldarenUpdateUser(idType, id));
            
            return linker;
        }
        
        /// <summary>
        /// Relation check.
        /// </summary>
        /// <param name="id">Identifier.</param>
        public IEnumerator reqCheck(long idType, string id, Action<TaskLinker> completeEvent = null) {
            var anim = MethodBase.GetCurrentMethod().Name;
            var linker = this.taskLinker (anim, completeEvent);
            
            linker.addTask (achievementCheck(idType, id));
            
            return linker;
        }
        
        /// <summary>
        /// Relation reward.
        /// </summary>
        /// <returns>The reward.</returns>
        /// <param name="id">Identifier.</param>
        public IEnumerator reqRelationReward(long idType, string id, long achievementId, Action<TaskLinker> completeEvent = null) {
            var anim = MethodBase.GetCurrentMethod().Name;
            // Same pattern as the wrappers above; achievementId is forwarded to
            // achievementRelationReward.
            var linker = this.taskLinker (anim, completeEvent);
            
            linker.addTask (achievementRelationReward(idType, id, achievementId));
            
            return linker;
        }
    }
}
