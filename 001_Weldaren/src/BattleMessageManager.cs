using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Network;

using System.Linq;

using Game;
using Tools;

/// <summary>
/// Battle message manager
/// </summary>
public class BattleMessageManager : SingletonMonoBehaviour<BattleMessageManager> {

  //----------------------------------------------------------
  // MesssageConditions

  /// <summary>
   /// Enemy messag condition.
   /// Values of EnemyMessageCondition are logged directly, so in master data,
   /// a number corresponding to order mentioned below is entered.
 /// </summary>
  public enum EnemyMessageCondition {
    /// <summary>
    /// start operation
    /// </summary>
    Start = 0,
    /// <summary>
    /// battle win
    /// </summary>
    Win,
    /// <summary>
    /// battle lost
    /// </summary>
    Lose,
    /// <summary>
    /// enemy hp check
    /// </summary>
    Hp,
    /// <summary>
    /// after pass the number of turns of treatment
    /// </summary>
    Turn,
    /// <summary>
    /// damage value check
    /// </summary>
    Damage
  }

  // メッセージ状態管理変数
  // (Message status management variable)
  private SceneResources mSceneResources;
  /// <summary>
  /// Set once in onInitialize and read by SetWordsView and SetWords, so onInitialize must run
  /// before any speech is shown.
  /// </summary>
  private GameObject mDialogPanel;
  private GameObject mMessageAllMask;
  /// <summary>
  /// Null whenever no conversation is pending; SetWordsView always clears and nulls it, and
  /// SetNextMessage reads null as "nothing to play".
  /// </summary>
  private List<long> mMessageIds;
  /// <summary>
  /// Index into mMessageIds of the line now shown; reset to 0 by SetWordsView.
  /// </summary>
  private int mPressCount;
  /// <summary>
  /// Once set, Hp lines (and the Hp check inside Damage) return nothing until
  /// SetIsConditionHpWords(false) is called.
  /// </summary>
  private bool mConditionHpWords;

  // メッセージ動作中
  // (Message operation)
  public bool mIsMessageView;
  
  void Start() {
  }
  void Update() {
  }

  /// <summary>
  /// Raises the initialize event.
  /// </summary>
  public override void onInitialize()
  {
    // onInitialize looks up scene objects by name, so it assumes SceneResources, DialogPanel and
    // UIRoot/MessageAllMask already exist.
    Debug.Log("BattleMessageManager - onInitialize");

    this.mSceneResources = GameObject.Find("SceneResources").GetComponent<SceneResources>();
    this.mDialogPanel = GameObject.Find("DialogPanel");
    GameObject objUI = GameObject.Find("UIRoot");
    this.mMessageAllMask = objUI.transform.FindChild("MessageAllMask").gameObject;
    // The full-screen mask starts hidden and is only switched on by a tap-to-advance line in
    // SetWords.
    this.mMessageAllMask.SetActive(false);
  }

  /// <summary>
  /// Raises the all mask press event.
  /// </summary>
  public void onAllMaskPress()
  {
    Debug.Log("----------------------------------------------------- onAllMaskPress(BattleMessagemanager) : Start");

    // 初期化済?
    // (Is it initialized?)
    if (this.mIsMessageView == false) {
      // Taps are ignored unless a line is on screen, so a stray tap cannot advance an empty list.
      return;
    }

    // The count is raised before SetNextMessage so the tap shows the next id; for example with 3
    // ids, taps move the index to 1, then 2, and the third tap reaches 3 and closes the view.
    this.mPressCount++;
    this.SetNextMessage();
  }

  /// <summary>
  /// Sets the next message.
  /// </summary>
  private void SetNextMessage()
  {
    // メッセージリストが無ければ再生しない
    // (If it is no message list, don't play)
    if (this.mMessageIds == null) {
      this.SetWordsView(false);
      return;
    } else {
      // Running past the last id ends the conversation rather than indexing out of range.
      if (this.mMessageIds.Count <= this.mPressCount) {
        this.SetWordsView(false);
        return;
      }
    }

    // 敵マスタ情報取得
    // (Enemy master registration)
    IDictionary mstEnemy = this.GetEnemyData();
    if (mstEnemy == null) {
      return;
    }

    // 台詞マスタ情報取得
    // (Line master registration)
    IDictionary mstEnemyMessage = NetworkTask<Mission>.instance.getMstEnemyMessages(this.mMessageIds[this.mPressCount]);
    // Later lines pass time 0, so every line of a tapped conversation keeps the mask on and waits
    // for another tap; isFirst is left true, so the icon is set again each time.
    this.StartCoroutine(this.SetWords((string)mstEnemyMessage["enemy_message"], mstEnemy, 0.0f));
  }
  
  /// <summary>
  /// Gets the enemy data.
  /// </summary>
  /// <returns>The enemy data.</returns>
  public IDictionary GetEnemyData()
  {
    IDictionary mstEnemyData = null;

    // EnemyClearCount 0 or below means the first enemy; a count of n picks entry n-1 of the
    // additional enemies, so the count must not exceed that list's length.
    int clearCount = GameObject.Find("SceneResources").GetComponent<SceneResources>().EnemyClearCount;
    if (clearCount <= 0) {
      mstEnemyData = NetworkTask<Mission>.instance.getMaskedMstEnemy();
    }
    else {
      IList ienemies = NetworkTask<Mission>.instance.getAdditionalMstEnemys();
      mstEnemyData = ienemies[clearCount - 1] as IDictionary;
    }

    return mstEnemyData;
  }

  /// <summary>
  /// Checks the words condition.
  /// </summary>
  /// <returns>The words condition.</returns>
  /// <param name="messageCondition">Message condition.</param>
  /// <param name="param">Parameter.</param>
  /// <param name="time">Time.</param>
  public IEnumerator CheckWordsCondition(BattleMessageManager.EnemyMessageCondition messageCondition, long param = 0, float time = 2.0f)
  {
    // 敵マスタ情報取得
    // (Enemy master registration)
    IDictionary mstEnemy = this.GetEnemyData();
    if (mstEnemy == null) {
      yield break;
    }
    // The id is read as a boxed long, so master data must hold this field as a long.
    long mstEnemyId = (long)mstEnemy["mst_enemy_id"];

    // 条件リスト取得
    // (Conditional list registration)
    IList mstEnemyMessageConditions;
    mstEnemyMessageConditions = NetworkTask<Mission>.instance.getMstEnemyMessageConditions(mstEnemyId);
    if ((mstEnemyMessageConditions == null) || (mstEnemyMessageConditions.Count <= 0)) {
      yield break;
    }

    // conditionをチェックしてメッセージIDを取得
    // (Set the message ID after checking the condition)
    List<long> messageIds = this.CheckCondition(mstEnemyMessageConditions, messageCondition, param);
    // Nothing already on screen is touched when no condition matches.
    if (messageIds.Count == 0) {
      yield break;
    }

    // 初期化
    // (Initialization)
    this.SetWordsView(false);
    this.mMessageIds = new List<long>(messageIds);

    // 表示時間が0以上だったら連続的に会話を表示
    // (If the display time is 0 or more, display the conversation continuously)
    if (time > 0.0f) {

      // 最初の発言は時間で進む
      // (The first statement goes with the time)
      bool isFirst = true;
      foreach (long messageId in messageIds) {
        IDictionary mstEnemyMessage = NetworkTask<Mission>.instance.getMstEnemyMessages(messageId);
        // Each SetWords call waits out its time before the next line starts; only the first line
        // sets the enemy icon.
        yield return this.StartCoroutine(this.SetWords((string)mstEnemyMessage["enemy_message"], mstEnemy, time, false, false, isFirst));
        isFirst = false;
      }

      // 敵の会話が終わったら非表示にする
      // (Hide when done conversation of enemy)
      this.SetWordsView(false);

      // 表示時間が0の場合は手動で会話を進めるのでタップを待つ
      // (If display time is 0, tap to await manually advancing conversation)
    } else {
      IDictionary mstEnemyMessage = NetworkTask<Mission>.instance.getMstEnemyMessages(messageIds[0]);
      // Time 0 here makes SetWords turn on the mask and return at once, so the coroutine ends
      // while the line is still on screen.
      yield return this.StartCoroutine(this.SetWords((string)mstEnemyMessage["enemy_message"], mstEnemy, time));
    }

    yield return null;
  }

  /// <summary>
  /// Sets the words view.
  /// </summary>
  /// <param name="view">If set to <c>true</c> view.</param>
  public void SetWordsView(bool view = false) {
    // オブジェクト取得
    // (object acquisition)
    GameObject obj = this.mDialogPanel.transform.FindChild("SpeechEnemy").gameObject;

    // 敵会話停止
    // (Stop enemy conversation)
    obj.SetActive(false);

    // マスク停止
    // (Stop mask)
    this.mMessageAllMask.SetActive(false);

    // 初期化
    // (Initialization)
    this.mIsMessageView = false;
    // Resetting the count here means the next conversation always starts at its first id.
    this.mPressCount = 0;

    // メッセージリストクリア
    // (Clear message list)
    if (this.mMessageIds != null) {
      this.mMessageIds.Clear();
      this.mMessageIds = null;
    }
  }

  /// <summary>
  /// Checks the condition.
  /// </summary>
  /// <returns>The condition.</returns>
  /// <param name="enemyMessageConditions">Enemy message conditions.</param>
  /// <param name="messageCondition">Message condition.</param>
  /// <param name="param">Parameter.</param>
  private List<long> CheckCondition(IList enemyMessageConditions, BattleMessageManager.EnemyMessageCondition messageCondition, long param)
  {
    List<long> idList = new List<long>();

    // 条件を満たしているか判定
    // (Determines whether the conditions are met)
    bool conditionFlag = false;

    // 条件リスト作成
    // (Create a condition list)
    foreach (IDictionary conditionList in enemyMessageConditions) {

      // Conditions are checked in list order and the first match wins; the break after a match
      // stops the loop, so at most one condition row feeds the result.
      switch (messageCondition)
      {
      case BattleMessageManager.EnemyMessageCondition.Start:
        if ((conditionList["condition_start"] != null) && ((long)conditionList["condition_start"] == 1)) {
          conditionFlag = true;
        }
        break;

      case BattleMessageManager.EnemyMessageCondition.Win:
        if ((conditionList["condition_win"] != null) && ((long)conditionList["condition_win"] == 1)) {
          conditionFlag = true;
        }
        break;

      case BattleMessageManager.EnemyMessageCondition.Lose:
        if ((conditionList["condition_lose"] != null) && ((long)conditionList["condition_lose"] == 1)) {
          Debug.Log("***************************** EnemyMessageCondition.Lose : ");
          conditionFlag = true;
        }
        break;

      case BattleMessageManager.EnemyMessageCondition.Hp:

        // hp条件は2度再生しない
        // (The hp condition does not play twice)
        if (this.mConditionHpWords == true) {
          // The Hp check exits the whole method rather than skipping this row, so no later row is
          // looked at either.
          return idList;
        }

        // 初期の場合は再生しない
        // (If it is the fist, do not let it play)
        if (SingletonMonoBehaviour<BattleManager>.instance.getEnemyHp() <= 0) {
          // With enemy HP at 0 or below no Hp line plays.
          return idList;
        }
        
        // The master value is a percentage threshold: for example 30 matches once HP is at 300 of
        // 1000 (30%) or below, since the percentage is cut to a whole number before comparing.
        if ((conditionList["condition_hp"] != null) && ((long)conditionList["condition_hp"] >= (long)((double)SingletonMonoBehaviour<BattleManager>.instance.getEnemyHp() / (double)SingletonMonoBehaviour<BattleManager>.instance.getMaxEnemyHp() * 100))) {
          conditionFlag = true;
          // Setting this flag stops the same Hp lines from playing again on later hits.
          this.mConditionHpWords = true;
        }
        break;

      case BattleMessageManager.EnemyMessageCondition.Turn:
        Debug.Log("getTurnCount : " + SingletonMonoBehaviour<TargetManager>.instance.getTurnCount());
        // getTurnCount is compared plus one, so master data counts turns from 1.
        if ((conditionList["condition_turn"] != null) && ((long)conditionList["condition_turn"] == (SingletonMonoBehaviour<TargetManager>.instance.getTurnCount() + 1))) {
          conditionFlag = true;
        }
        break;

      case BattleMessageManager.EnemyMessageCondition.Damage:

        // hp条件まで合格していればそのままつかう
        // (If you pass the "hp condition", Use is as it is)
        List<long> hpConditionIdList = this.CheckCondition(enemyMessageConditions, BattleMessageManager.EnemyMessageCondition.Hp, 0);
        if (hpConditionIdList.Count > 0) {
          return hpConditionIdList;
        }

        // 初期の場合は再生しない
        // (If it is the fist, do not let it play)
        if (SingletonMonoBehaviour<BattleManager>.instance.getMaxEnemyHp() - SingletonMonoBehaviour<TargetManager>.instance.getAttackTotal() + param <= 0) {
          return idList;
        }
        
        // Matches when the hit is below condition_damage_min or above condition_damage_max, so the
        // two values mark the range that gives no line.
        if ((conditionList["condition_damage_min"] != null) && ((long)conditionList["condition_damage_min"] > param)) {
          conditionFlag = true;
        } else if ((conditionList["condition_damage_max"] != null) && ((long)conditionList["condition_damage_max"] < param)) {
          conditionFlag = true;
        }
        break;
      }

      // フラグが立ったら条件検索終了
      // (Finish condition search when flag is flagged)
      if (conditionFlag == true) {

        // The id list is cast to List<object>, so the parsed master data must give that exact
        // type.
        List<System.Object> tmpList = (List<System.Object>)conditionList["mst_enemy_message_ids"];

        // ランダム(0)
        // (Random)
        if ((long)conditionList["message_type"] == 0) {
          idList.Add(System.Convert.ToInt64(tmpList[UnityEngine.Random.Range(0, tmpList.Count)]));

        // 順次(1)
        // (Sequential)
        } else {
          // Create ID list of message
          for (int i = 0; i < tmpList.Count; i++) {
            idList.Add(System.Convert.ToInt64(tmpList[i]));
          }
        }
        // Stops at the first matching row so its ids are not mixed with other rows.
        break;
      }
    }

    return idList;
  }

  /// <summary>
  /// Sets the words.
  /// </summary>
  /// <returns>The words.</returns>
  /// <param name="word">Word.</param>
  /// <param name="mstEnemy">Mst enemy.</param>
  /// <param name="time">Time.</param>
  /// <param name="player">If set to <c>true</c> player.</param>
  /// <param name="autoEnd">If set to <c>true</c> auto end.</param>
  /// <param name="isFirst">If set to <c>true</c> is first.</param>
  public IEnumerator SetWords(string word, IDictionary mstEnemy, float time, bool player = false, bool autoEnd = false, bool isFirst = true)
  {
    GameObject speechObj;

    // playerの場合の演出
    // (Production in case of player)
    if (player == true) {
      speechObj = this.mDialogPanel.transform.FindChild("SpeechPlayer").gameObject;

    // enemyの場合の演出
    // (Production in case of enemy)
    } else {
      speechObj = this.mDialogPanel.transform.FindChild("SpeechEnemy").gameObject;
    }

    // 台詞をセット
    // (Set words)
    speechObj.transform.FindChild("Speech").GetComponent<UILabel>().text = word;
    // The line is shown before the wait, so it stays visible for the whole display time.
    speechObj.SetActive(true);

    // 初期化
    // (Initialization)
    this.mIsMessageView = true;

    // 1発言目には敵のアイコン画像を設定
    // (Set the enemy icon image to the first message)
    if (isFirst == true) {
      string fighterFileName = (string)mstEnemy["enemy_file_name"];
      // The icon name uses the first two characters of the file name plus "1"; for example a name
      // starting "ab" gives "Ichab1". Names shorter than two characters throw here.
      fighterFileName = fighterFileName.Substring(0, 2);
      fighterFileName += "1";

      GameObject charIcon = speechObj.transform.FindChild("CharacterIcon").gameObject;
      // The collider is turned off and the icon hidden here; whether SetSkillAssetPath shows it
      // again is up to that method.
      charIcon.GetComponent<BoxCollider>().enabled = false;
      charIcon.SetActive(false);
      SingletonMonoBehaviour<ViewCommonMono>.instance.SetSkillAssetPath(charIcon, "Ich" + fighterFileName, "characterIconPath", this.mSceneResources);
    }

    // 台詞表示時間がある場合
    // (When spokem word display time is)
    if (time > 0) {
      yield return new WaitForSeconds(time);

      // 初期化
      // (Initialization)
      speechObj.transform.FindChild("Speech").GetComponent<UILabel>().text = string.Empty;
      // After a timed line the mask is cleared, but the speech panel stays up unless autoEnd is
      // set; CheckWordsCondition hides it after the last line.
      this.mMessageAllMask.SetActive(false);

      Debug.Log("******************************************************* Mask : OFF ");

      // 非表示にする
      // (Hide)
      if (autoEnd == true) {
        this.SetWordsView(false);
      }

    // タップして進める場合
    // (If you want to move forward to tap)
    } else {
      Debug.Log("******************************************************* Mask : ON ");

      // 全面マスクオン
      // (All side mask on)
      this.mMessageAllMask.SetActive(true);
    }

    yield return null;
  }

  /// <summary>
  /// Sets the words arena.
  /// </summary>
  /// <returns>The words arena.</returns>
  /// <param name="player">If set to <c>true</c> player.</param>
  public IEnumerator SetWordsArena(bool player)
  {
    IDictionary user = null;
    string word = string.Empty;
    string fighterFileName = string.Empty;
    GameObject speechObj;

    // playerの場合の演出
    // (Production in case of player)
    if (player == true) {
      speechObj = this.mDialogPanel.transform.FindChild("SpeechPlayer").gameObject;

      // ユーザー情報
      // (User information)
      user = NetworkTask<User>.instance.getUser();

      // 戦士情報
      // (Warrior information)
      IList mstFighters = NetworkTask<Fighter>.instance.getMstFighters();
      IDictionary mstFighter = Misc.recordSearch(mstFighters, "mst_fighter_id", (long)user["mst_leader_fighter_id"]);
      fighterFileName = (string)mstFighter["fighter_file_name"];
      // The player shows the user's own message and the leader fighter's icon; the enemy shows its
      // explanation text.
      word = (string)user["user_message"];

    // enemyの場合の演出
    // (Production in case of enemy)
    } else {
      speechObj = this.mDialogPanel.transform.FindChild("SpeechEnemy").gameObject;
      user = NetworkTask<Mission>.instance.getMaskedMstEnemy();
      fighterFileName = (string)user["enemy_file_name"];
      word = (string)user["enemy_explanation"];
    }

    // もし言葉が空ならば、画像を非表示
    // (if the word is empty, hide it)
    if (string.IsNullOrEmpty(word) || (string.IsNullOrEmpty(word.Trim()))) {

      // デフォルトテキスト
      // (If the word is empty put default word.)
      JsonManager.Create("TopMenuMessage.json","message");
      // The default text is read from the "jp" entry of TOPMENU_MSG_DEFAULT_MESSAGE.
      word = JsonManager.GetDictionary("TOPMENU_MSG_DEFAULT_MESSAGE")["jp"].ToString();

    }
    speechObj.transform.FindChild("Speech").GetComponent<UILabel>().text = word;
    speechObj.SetActive(true);

    // 画像
    // (Image)
    GameObject charIcon = speechObj.transform.FindChild("CharacterIcon").gameObject;
    charIcon.SetActive(true);
    SingletonMonoBehaviour<ViewCommonMono>.instance.SetSkillAssetPath(charIcon, "Ich" + fighterFileName, "characterIconPath", this.mSceneResources);
      
    // Arena speech always shows for one second and then hides itself, with no tap step and no
    // mask.
    yield return new WaitForSeconds(1.0f);

    // 初期化
    // (Initialization)
    speechObj.transform.FindChild("Speech").GetComponent<UILabel>().text = string.Empty;
    speechObj.SetActive(false);

    yield return null;
  }

  /// <summary>
  /// Sets the is condition hp words.
  /// </summary>
  /// <param name="isFlag">If set to <c>true</c> is flag.</param>
  public void SetIsConditionHpWords(bool isFlag)
  {
    // Passing false lets Hp lines play again, since CheckCondition only ever sets this flag to
    // true.
    this.mConditionHpWords = isFlag;
  }

  
}
