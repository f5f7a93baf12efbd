using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace System {
	/// <summary>
	/// Runs the added tasks one after another as one coroutine. The linker steps each task itself
	/// and hands the task's Current out unchanged, so the coroutine runner that drives the linker
	/// waits on whatever the task yields (a frame, a WWW, WaitForSeconds, a nested IEnumerator).
	///
	/// A task that throws ends the linker: mIsError is set, the remaining tasks are dropped, and if
	/// no request recorded an error first, a SYSTEM_CRITICAL error with the exception's message is
	/// added to HttpErrorManager. DidCompleteEvent fires exactly once, when the linker ends.
	/// </summary>
	public class TaskLinker : IEnumerator, ITaskController {

		public string mName;
		public bool mIsError;

		/// <summary>
		/// The second constructor argument (0.3 from NetworkTask.taskLinker). Kept; the linker does
		/// not use it.
		/// </summary>
		public float mInterval;

		public event Action<TaskLinker> DidCompleteEvent;

		Queue<IEnumerator> mTasks = new Queue<IEnumerator>();
		IEnumerator mCurrentTask;
		object mCurrent;
		bool mIsRunning;
		bool mIsPaused;
		bool mIsFinished;

		public TaskLinker(string name, float interval) {
			mName = name;
			mInterval = interval;
			mIsError = false;
		}

		/// <summary>
		/// Queues a task after the ones already added. Tasks added after the linker ended never run.
		/// </summary>
		public void addTask(IEnumerator task) {
			if (task == null || mIsFinished) {
				return;
			}
			mTasks.Enqueue(task);
		}

		//-----------------------------------------------
		// IEnumerator
		//-----------------------------------------------
		public object Current {
			get { return mCurrent; }
		}

		public bool MoveNext() {
			if (mIsFinished) {
				return false;
			}
			mIsRunning = true;

			// A paused linker waits a frame at a time without stepping its task.
			if (mIsPaused) {
				mCurrent = null;
				return true;
			}

			while (true) {
				if (mCurrentTask == null) {
					if (mTasks.Count == 0) {
						finish();
						return false;
					}
					mCurrentTask = mTasks.Dequeue();
				}

				bool hasNext;
				try {
					hasNext = mCurrentTask.MoveNext();
				}
				catch (Exception e) {
					fail(e);
					return false;
				}

				if (hasNext) {
					mCurrent = mCurrentTask.Current;
					return true;
				}
				// This task is done; the next one starts in the same step.
				mCurrentTask = null;
			}
		}

		public void Reset() {
			throw new NotSupportedException("TaskLinker cannot be reset.");
		}

		//-----------------------------------------------
		// ITaskController
		//-----------------------------------------------
		public void pause() {
			if (!mIsFinished) {
				mIsPaused = true;
			}
		}

		public void unpause() {
			mIsPaused = false;
		}

		/// <summary>
		/// Marks the linker as running. The tasks are stepped by whoever drives the linker as a
		/// coroutine.
		/// </summary>
		public void start() {
			if (!mIsFinished) {
				mIsRunning = true;
				mIsPaused = false;
			}
		}

		/// <summary>
		/// Ends the linker now without an error: the current and the remaining tasks are dropped
		/// and DidCompleteEvent fires.
		/// </summary>
		public void stop() {
			if (mIsFinished) {
				return;
			}
			dispose(mCurrentTask);
			mCurrentTask = null;
			while (mTasks.Count > 0) {
				dispose(mTasks.Dequeue());
			}
			finish();
		}

		public bool isRunning() {
			return mIsRunning && !mIsFinished;
		}

		public bool isPaused() {
			return mIsPaused;
		}

		//-----------------------------------------------
		// end
		//-----------------------------------------------
		void fail(Exception e) {
			Debug.Log("<color=red>task error</color> [" + mName + "] " + e.GetType().Name + " : " + e.Message);

			mIsError = true;
			mCurrentTask = null;
			while (mTasks.Count > 0) {
				dispose(mTasks.Dequeue());
			}

			// Requests record their own error before throwing; anything else (a save failure, a
			// malformed reply) is recorded here so that checkError still sees a failure.
			if (!HttpErrorManager.instance.has()) {
				HttpErrorManager.instance.add(new HttpError(HttpError.ERROR.SYSTEM_CRITICAL, e.Message));
			}

			finish();
		}

		void finish() {
			mIsFinished = true;
			mIsRunning = false;
			mIsPaused = false;

			Action<TaskLinker> completeEvent = DidCompleteEvent;
			DidCompleteEvent = null;
			if (completeEvent != null) {
				completeEvent(this);
			}
		}

		static void dispose(IEnumerator task) {
			IDisposable disposable = task as IDisposable;
			if (disposable != null) {
				disposable.Dispose();
			}
		}
	}
}
