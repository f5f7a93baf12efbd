/// <summary>
/// フレンド状態(friend_status)。値は Network.Friend.STATUS_* と同じ。
/// </summary>
public enum FriendStatus
{
	FriendStatusPending = 0,										// 未申請(フレンド情報なし)
	FriendStatusRequested = (int)Network.Friend.STATUS_REQUEST,		// 自分から申請中
	FriendStatusPended = (int)Network.Friend.STATUS_WAIT,			// 承認待ち
	FriendStatusAccepted = (int)Network.Friend.STATUS_FRIEND,		// フレンド
	FriendStatusNone = (int)Network.Friend.STATUS_DELETE,			// 削除済
}
