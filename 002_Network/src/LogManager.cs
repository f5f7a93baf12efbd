/*
 * Keeps a bounded queue of leveled log messages. v, d, i, w and e each push at their level and can
 * also mirror to the Unity console. drawLogWindow lists queued messages at or above a selectable
 * minimum level, and drawInformations shows GC memory and frame-time figures. Both use
 * immediate-mode GUI calls, so they must run inside an OnGUI pass. onInitialize creates the queue,
 * so it must run before any message is pushed.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

public class LogManager : System.SingletonMonoBehaviour<LogManager>
{
    /// <summary>
    /// Order matters, because filtering compares levels numerically from Verbose (0) up to Error
    /// (4). Max is the count used to wrap the level button and is not a real level.
    /// </summary>
    public enum Level : int
    {
        Verbose = 0,
        Debug,
        Information,
        Warning,
        Error,
        Max
    }

    /// <summary>
    /// Minimum level drawn in the log window. It starts at Debug, so Verbose stays hidden until the
    /// button cycles back to it.
    /// </summary>
    private Level  mLogLevel;

    /// <summary>
    /// Queue capacity. When the queue is full, each push drops the oldest entry.
    /// </summary>
    public  int    MaxLog    = 200;

    public  bool   LogEnable = true;
    public  Rect   LogDrawArea = new Rect(0, 0, 200, 200);

    public  bool    InfoEnable      = true;
    public  Vector2 InfoDrawPosition = new Vector2 (0, 200);

    private Color[] LOG_COLOR = { Color.gray, Color.white, Color.cyan, Color.yellow, Color.red };

    private struct LogData
    {
        public LogData(LogManager.Level level, string message) : this()
        {
            mLevel   = level;
            mMessage = message;
        }

        public Level  mLevel   {get; set;}
        public string mMessage {get; set;}
    }

    private Queue<LogData> mLogQueue;

    private Vector2        mScrollPosition;
    private float          mLastCollect;
    private float          mLastCollectNum;
    private float          mDelta;
    private float          mLastDeltaTime;
    private int            mAllocRate;
    private int            mLastAllocMemory;
    private float          mLastAllocSet;
    private int            mAllocMem;
    private int            mCollectAlloc;
    private int            mPeakAlloc;

    //-------------------------------------------------------------------------

    public void v(string message, bool isConsole = false) { this.push(Level.Verbose, message, isConsole); }
    public void d(string message, bool isConsole = false) { this.push(Level.Debug,   message, isConsole); }
    public void i(string message, bool isConsole = false) { this.push(Level.Information, message, isConsole); }
    public void w(string message, bool isConsole = false) { this.push(Level.Warning, message, isConsole); }
    public void e(string message, bool isConsole = false) { this.push(Level.Error,   message, isConsole); }

    /// <summary>
    /// OnGUI
    /// </summary>
    public void OnGUI() {
    }

    public void Update() {
    }

    private void push(Level level, string message, bool isConsole) {
        // Drops the oldest entry before adding, so the count stays at MaxLog. With 200, the 201st
        // message removes the first.
        if (mLogQueue.Count >= MaxLog) {
            mLogQueue.Dequeue ();
        }
        
        mLogQueue.Enqueue (new LogData(level, message));
        
        if (isConsole) {
            // Warning and Error map to their matching console calls; every other level goes to
            // Debug.Log.
            switch (level) {
            case Level.Warning: Debug.LogWarning (message); break;
            case Level.Error:   Debug.LogError (message); break;
            default:            Debug.Log (message); break;
            }
        }
    }

    private void drawInformations() {
        if (!InfoEnable) {
            return;
        }

        // A change in the generation-0 collection count means a collection happened since the last
        // call. The code then records the real time since the previous collection and the current
        // frame delta.
        float collectNum = System.GC.CollectionCount(0);
        if (mLastCollectNum != collectNum) {
            mLastCollectNum = collectNum;
            mDelta          = Time.realtimeSinceStartup - mLastCollect;
            mLastCollect    = Time.realtimeSinceStartup;
            mLastDeltaTime  = Time.deltaTime;
            // mAllocMem still holds the previous sample here because it is refreshed below, so
            // this keeps the allocation seen just before the collection.
            mCollectAlloc   = mAllocMem;
        }
        
        mAllocMem     = (int)System.GC.GetTotalMemory(false);
        mPeakAlloc    = (mAllocMem > mPeakAlloc) ? mAllocMem : mPeakAlloc;

        // Samples at most every 0.3 s of real time. mLastAllocSet starts at -9999, so the first
        // call samples at once. A negative difference, as after a collection, keeps the previous
        // rate.
        if (Time.realtimeSinceStartup - mLastAllocSet > 0.3F) {
            int diff           = mAllocMem - mLastAllocMemory;
            mLastAllocMemory   = mAllocMem;
            mLastAllocSet      = Time.realtimeSinceStartup;
            
            if (diff >= 0) {
                mAllocRate     = diff;
            }
        }

        StringBuilder infoMessage = new StringBuilder();
        
        infoMessage.Append("Currently allocated\t\t\t");
        // Divides by 1,000,000, so 52,400,000 bytes shows as "52".
        infoMessage.Append((mAllocMem/1000000F).ToString("0"));
        infoMessage.Append("mb\n");

        infoMessage.Append("Peak allocated\t\t\t\t");
        infoMessage.Append((mPeakAlloc/1000000F).ToString("0"));
        infoMessage.Append("mb (last\tcollect ");
        infoMessage.Append((mCollectAlloc/1000000F).ToString("0"));
        infoMessage.Append(" mb)\n");

        infoMessage.Append("Allocation rate\t\t\t\t");
        infoMessage.Append((mAllocRate/1000000F).ToString("0.0"));
        infoMessage.Append("mb\n");

        infoMessage.Append("Collection frequency\t\t");
        infoMessage.Append(mDelta.ToString("0.00"));
        infoMessage.Append("s\n");

        infoMessage.Append("Last collect delta\t\t\t");
        infoMessage.Append(mLastDeltaTime.ToString("0.000"));
        infoMessage.Append("s (");
        infoMessage.Append((1.0F/mLastDeltaTime).ToString("0.0"));
        infoMessage.Append(" fps)");

        infoMessage.Append("\n" + (1.0F/Time.deltaTime).ToString("0.0") + " fps" );
        
        GUI.Box (new Rect(InfoDrawPosition.x, InfoDrawPosition.y, 310, 96), string.Empty);
        GUI.Label (new Rect(InfoDrawPosition.x + 5, InfoDrawPosition.y, 310, 96), infoMessage.ToString());
    }

    private void drawLogWindow() {
        if (!LogEnable) {
            return;
        }

        GUI.Box (LogDrawArea, string.Empty);
        GUILayout.BeginArea (LogDrawArea);

        // Each click moves up one level and wraps with % Max: Error is 4, 4+1=5, and 5 % 5 = 0
        // gives Verbose.
        if (GUILayout.Button(mLogLevel.ToString())) {
            mLogLevel = (LogManager.Level)(((int)mLogLevel+1) % (int)LogManager.Level.Max);
        }

        mScrollPosition = GUILayout.BeginScrollView(mScrollPosition, true, true);
        int logCount = 0;
        GUIStyle style = new GUIStyle();

        foreach(LogData data in mLogQueue) {
            if (data.mLevel < mLogLevel) {
            } else {
                style.normal.textColor = Color.white;
                style.fontSize         = 40;

                GUILayout.Label (data.mMessage, style);
                ++logCount;
            }
        }
        // Sets the scroll position after listing, at 20 per shown message: 11 messages give 200.
        // This keeps the view near the newest entries.
        mScrollPosition.y = (logCount > 0) ? (logCount - 1) * 20 : 0;
        GUILayout.EndScrollView ();

        GUILayout.EndArea ();
    }

    /// 
    /// オブジェクトの初期化
    /// 
    public override void onInitialize() {
        DontDestroyOnLoad (gameObject);

        mLogLevel     = LogManager.Level.Debug;

        // MaxLog is read here only as initial capacity; push rereads it on every call.
        mLogQueue     = new Queue<LogData>(MaxLog);

        mScrollPosition = Vector2.zero;
        mLastCollect    = 0;
        mLastCollectNum = 0;
        mDelta          = 0;
        mLastDeltaTime  = 0;
        mAllocRate      = 0;
        mLastAllocMemory = 0;
        // A large negative start makes the first 0.3 s check pass at once.
        mLastAllocSet   = -9999.0F;
        mAllocMem       = 0;
        mCollectAlloc   = 0;
        mPeakAlloc      = 0;
    }

    /// 
    /// オブジェクトの終了処理
    /// 
    public override void onFinalize() {

    }
}
