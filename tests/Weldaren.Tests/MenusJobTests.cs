/*
 * Drives the game end to end through PlayerSession. Each test opens its own session in a using
 * block, sends text commands (input, click, call, wait, dump) and checks either the dumped UI text
 * or the server's JSON state. Steps must run in the order written, because each one relies on the
 * scene or dialog the step before left open, and the waits give replies time to arrive before a
 * dump. The service-end test writes a master file into a copied server data folder before its
 * session starts, so that change reaches only that session.
 */
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

// Jobs 6-16 and 18 from the start, through the player and the stand-in server: the top menu's login chain, news,
// presents, friends, a player's home and board, settings, the account transfer, the service-end notice and the
// Google Play sign-in.
public class MenusJobTests
{
	/// <summary>
	/// Most scene manager handlers are called on this anchor, and the lists and boards are found
	/// under it.
	/// </summary>
	const string CENTER = "UI Root/CenterAnchor";

	/// <summary>
	/// Returns the server state as raw JSON text, so checks on it depend on its exact formatting:
	/// "\"login_count\":1" matches only because the JSON has no space after the colon.
	/// </summary>
	static string State(PlayerSession game) { return game.ServerState(); }
	static JsonElement Player(PlayerSession game, string userName)
	{
		// Parses the state again on each call and takes the first player with that user name;
		// First throws if none matches, so a missing player fails the test at this point.
		return JsonDocument.Parse(game.ServerState()).RootElement.GetProperty("players").EnumerateArray()
			.First(p => p.GetProperty("user").GetProperty("user_name").GetString() == userName);
	}

	[Fact]
	public void TopMenuNewsAndPresents()
	{
		using (var game = new PlayerSession())
		{
			game.NewPlayerAtHome();
			// One snapshot taken straight after NewPlayerAtHome shows the agreement, tutorial,
			// login count and push registration already recorded before any menu is touched.
			string state = State(game);
			Assert.Contains("\"agreement_state\":1", state);
			Assert.Contains("\"tutorial_state\":1", state);
			Assert.Contains("\"login_count\":1", state);
			Assert.Contains("\"device_key\":\"device-token-", state); // push registration (job 18)

			// the greeting message; unchanged, the code sends nothing
			game.Send("input UI Root/TopAnchor/Message/MessengerText Good morning all");
			game.Send("call " + CENTER + " onPressButtonMessage");
			game.Send("wait 0.5");
			// The confirmation is read before OK is clicked, because the click closes the dialog;
			// the saved message is checked in the state only afterwards.
			Assert.Contains("Your comment was saved.", game.Send("dump DialogPanel/CommonOkDialog"));
			game.Send("click DialogPanel/CommonOkDialog/ButtonOk");
			Assert.Contains("\"user_message\":\"Good morning all\"", State(game));

			// the hint dialog of the header
			game.Send("call UI Root/TopAnchor onPressButtonHint");
			Assert.Contains("Leave a comment", game.Send("dump DialogPanel/CommonPictureDialog"));
			game.Send("click DialogPanel/CommonPictureDialog/ButtonClose");

			// news: read one, then all
			game.Send("call " + CENTER + " onPressButtonNews");
			game.WaitForScene("News");
			// "2" is the name of a child plate in the grid; the picture dialog it opens is checked
			// for that news item's text.
			game.Send("click " + CENTER + "/NewsList/WindowNews/ScrollView/GridNewsPlate/2");
			game.Send("wait 1");
			Assert.Contains("maintenance on 2026-12-20", game.Send("dump DialogPanel/CommonPictureDialog"));
			game.Send("click DialogPanel/CommonPictureDialog/ButtonClose");
			// After one item is read, two records still have readed_at null; the mark-all-read
			// confirmation must then clear both of them.
			Assert.Equal(2, Regex.Matches(State(game), "\"readed_at\":null").Count);
			game.Send("call " + CENTER + " onPressAlreadyReadButton");
			game.Send("click DialogPanel/CommonOkCancelDialog/ButtonOk");
			game.Send("wait 1");
			Assert.DoesNotContain("\"readed_at\":null", State(game));
			// Three plates are drawn in the read style, so every news item in the list now shows
			// as read.
			Assert.Equal(3, Regex.Matches(game.Send("dump " + CENTER + "/NewsList"), "NewsPlateDis").Count);

			// presents: the gems alone, then all; the friend points over their cap stay in the box
			game.Send("call " + CENTER + " onPressReturnButton");
			game.WaitForScene("TopMenu");
			game.Send("call " + CENTER + " onPressButtonPresent");
			game.WaitForScene("Present");
			game.Send("wait 0.5");
			string plates = CENTER + "/PresentList/WindowNews/ScrollView/GridPresentPlate";
			// Plate 01 is received on its own first so the header can be checked before the bulk
			// receive changes the other amounts.
			Assert.Contains("Gems x 20", game.Send("dump " + plates + "/01"));
			game.Send("click " + plates + "/01");
			game.Send("wait 1");
			Assert.Contains("The present was received.", game.Send("dump DialogPanel/CommonOkDialog"));
			// the new player's 50 gems and the 20 received
			Assert.Contains("Jewel  \"70\"", game.Send("dump UI Root/TopAnchor/TopMenu"));
			game.Send("click DialogPanel/CommonOkDialog/ButtonOk");
			game.Send("wait 0.5");
			game.Send("click " + CENTER + "/PresentList/ButtonAllReceive");
			game.Send("wait 1");
			// The bulk receive reports a limit, yet it still credits the cash, so the header shows
			// 5000.
			Assert.Contains("Some items are at their limit", game.Send("dump DialogPanel/CommonOkDialog"));
			Assert.Contains("Cash  \"5000\"", game.Send("dump UI Root/TopAnchor/TopMenu"));
			game.Send("click DialogPanel/CommonOkDialog/ButtonOk");
			game.Send("wait 0.5");
			// What is left in the box: the friend points stay, and the coins plate is gone because
			// the coins were received.
			string left = game.Send("dump " + plates);
			Assert.Contains("Friend points x 9900", left);
			Assert.DoesNotContain("Coins", left);
			state = State(game);
			// [^}]* keeps the match inside a single record, and [,}] stops 150 from matching the
			// start of a longer number such as 1500.
			Assert.Matches("\\{\"mst_item_id\":1400,[^}]*\"item_amount\":150[,}]", state);
			// This is the same 70 that the header showed as Jewel after the single receive.
			Assert.Contains("\"gold_amount\":70", state);
		}
	}

	[Fact]
	public void FriendsTheirHomeAndTheBoard()
	{
		using (var game = new PlayerSession())
		{
			game.NewPlayerAtHome();
			game.Send("call UI Root/BottomAnchor ButtonFriend");
			game.WaitForScene("Friend");
			string list = CENTER + "/FriendList";
			// The first plate of whichever tab is shown. After the first request is accepted the
			// list reloads, so the delete below acts on the other requester, who has moved up to
			// plate 000.
			string plate0 = list + "/ScrollWindow/ScrollView/Grid/FriendPlate000";

			// the requests two seeded players sent: accept Bram, reject Cora
			game.Send("click " + list + "/Tabs/TadFriendPending");
			game.Send("wait 1");
			string pending = game.Send("dump " + list + "/ScrollWindow");
			Assert.Contains("Bram", pending);
			Assert.Contains("Cora", pending);
			game.Send("click " + plate0 + "/ButtonApproval");
			game.Send("click DialogPanel/FriendDialog/ButtonOk");
			game.Send("wait 1");
			Assert.Contains("Bram is now your friend.", game.Send("dump DialogPanel/FriendDialog"));
			game.Send("click DialogPanel/FriendDialog/ButtonOkOnly");
			game.Send("wait 1");
			game.Send("click " + plate0 + "/ButtonDelete");
			game.Send("click DialogPanel/FriendDialog/ButtonOk");
			game.Send("wait 1");
			Assert.Contains("Cora's request was declined.", game.Send("dump DialogPanel/FriendDialog"));
			game.Send("click DialogPanel/FriendDialog/ButtonOkOnly");

			// search an id that no player has, then Dorn's, and apply
			game.Send("click " + list + "/Tabs/TadFriendSearch");
			// An id that no seeded player holds gets the same generic input error dialog as other
			// bad input.
			game.Send("input " + list + "/IdSearch/IdFriend 000009999");
			game.Send("click " + list + "/IdSearch/ButtonSearch");
			game.Send("wait 1");
			Assert.Contains("That input cannot be used.", game.Send("dump DialogPanel/CommonOkDialog"));
			game.Send("click DialogPanel/CommonOkDialog/ButtonOk");
			game.Send("input " + list + "/IdSearch/IdFriend 000001003");
			game.Send("click " + list + "/IdSearch/ButtonSearch");
			game.Send("wait 1");
			Assert.Contains("Dorn", game.Send("dump " + list + "/IdSearch/FriendPlate"));
			game.Send("click " + list + "/IdSearch/FriendPlate/ButtonApproval");
			game.Send("click DialogPanel/FriendDialog/ButtonOk");
			game.Send("wait 1");
			Assert.Contains("Friend request sent.", game.Send("dump DialogPanel/FriendDialog"));
			game.Send("click DialogPanel/FriendDialog/ButtonOkOnly");
			game.Send("wait 1");
			// After the request is sent, the search plate's button shows the pending state rather
			// than an apply action.
			Assert.Contains("Pending", game.Send("dump " + list + "/IdSearch/FriendPlate/ButtonApproval"));
			// another tab, then the Search tab again: a second search finds Dorn
			game.Send("click " + list + "/Tabs/TadFriendPending");
			game.Send("wait 1");
			game.Send("click " + list + "/Tabs/TadFriendSearch");
			game.Send("input " + list + "/IdSearch/IdFriend 000001003");
			game.Send("click " + list + "/IdSearch/ButtonSearch");
			game.Send("wait 1");
			Assert.Contains("Dorn", game.Send("dump " + list + "/IdSearch/FriendPlate"));

			// Bram's home, then his board: two pages, a post (friend points), the post deleted
			game.Send("click " + list + "/Tabs/TadFriendList");
			game.Send("wait 1");
			// On the list tab, plate 000 is now the accepted friend, so clicking it opens that
			// friend's home.
			game.Send("click " + plate0);
			game.WaitForScene("FriendHome");
			game.Send("wait 0.5");
			Assert.Contains("Remove friend", game.Send("dump " + CENTER + "/FriendHome/ButtonCommon"));
			game.Send("call " + CENTER + " OnPressButtonMessenger");
			game.WaitForScene("BBS");
			game.Send("wait 1");
			// The board opens on page 1 of 2; Next moves to page 2, which holds the board's first
			// message.
			Assert.Contains("Page  \"1/2\"", game.Send("dump " + CENTER + "/BBS"));
			game.Send("call " + CENTER + " OnNextButton");
			game.Send("wait 1");
			string page2 = game.Send("dump " + CENTER + "/BBS");
			Assert.Contains("Page  \"2/2\"", page2);
			Assert.Contains("Message 1 on Bram's board", page2);
			// two page taps in a row: only the later load fills the board
			game.Send("call " + CENTER + " OnBackButton");
			game.Send("call " + CENTER + " OnNextButton");
			game.Send("wait 1");
			Assert.Equal(page2, game.Send("dump " + CENTER + "/BBS"));
			// With the input still empty no post is sent; the Single check on the state below
			// proves that only the typed message was stored.
			game.Send("call " + CENTER + " OnSendButton"); // nothing typed: the code sends nothing
			game.Send("input " + CENTER + "/BBS/ButtonInPut/Message Hi Bram!");
			game.Send("call " + CENTER + " OnSendButton");
			game.Send("wait 1");
			// A post earns friend points, shown in the point dialog, which must be dismissed
			// before the board can be read.
			Assert.Contains("GetPointVar  \"10pt\"", game.Send("dump DialogPanel/GetPointDialog"));
			game.Send("call " + CENTER + " OnGetPointDialogOkButton");
			game.Send("wait 1");
			string board = CENTER + "/BBS/WindowBBS/ScrollView/GridBBS";
			// The new post appears as plate 001 on the reloaded board.
			Assert.Contains("Hi Bram!", game.Send("dump " + board + "/BBSPlate001"));
			Assert.Single(Regex.Matches(State(game), "Hi Bram!"));
			game.Send("click " + board + "/BBSPlate001/ButtonDelete");
			game.Send("click DialogPanel/CommonOkCancelDialog/ButtonOk");
			game.Send("wait 1");
			Assert.DoesNotContain("Hi Bram!", game.Send("dump " + board));
			// The deletion is checked both on the board and in the server state, so the record is
			// gone and not just hidden.
			Assert.DoesNotContain("Hi Bram!", State(game));

			// back to his home, and the friend removed
			game.Send("call " + CENTER + " OnReturnButton");
			game.WaitForScene("FriendHome");
			game.Send("wait 0.5");
			game.Send("click " + CENTER + "/FriendHome/ButtonCommon");
			game.Send("click DialogPanel/FriendDialog/ButtonOk");
			game.Send("wait 1");
			Assert.Contains("Bram is no longer your friend.", game.Send("dump DialogPanel/FriendDialog"));
			game.Send("click DialogPanel/FriendDialog/ButtonOkOnly");
			game.Send("wait 1");
			// Once the friend is removed, the home's common button changes back to offering a
			// friend request.
			Assert.Contains("Send request", game.Send("dump " + CENTER + "/FriendHome/ButtonCommon"));
			// Alice's friend records: only her request to Dorn is left
			var friends = Player(game, "Alice").GetProperty("friend").EnumerateArray()
				.Select(f => f.GetProperty("friend_user_id").GetInt64() + ":" + f.GetProperty("friend_status").GetInt64()).ToList();
			// Accepting and then removing leaves no record, and the declined request leaves none
			// either; the one record left is the request to user 1003, the id searched above, with
			// status 1.
			Assert.Equal(new[] { "1003:1" }, friends);
		}
	}

	[Fact]
	public void SettingsThenTheAccountTakenOverOnANewDevice()
	{
		using (var game = new PlayerSession())
		{
			game.NewPlayerAtHome();
			game.Send("call " + CENTER + " onPressButtonSetting");
			game.WaitForScene("Setting");
			game.Send("wait 0.5");
			Assert.Contains("SetupName  \"Sound\"", game.Send("dump " + CENTER + "/SettingMenu"));

			// the dialog opened again with nothing saved shows ON already: OK keeps the shown volume, not the "not saved" mark
			game.Send("call " + CENTER + " ButtonSound");
			game.Send("call " + CENTER + " ButtonSound");
			game.Send("call " + CENTER + " ButtonSoundOk");
			// The prefs file stores values URL-escaped, so it is unescaped before the JSON
			// fragment is searched for.
			Assert.Contains("\"bgm_sound_setting\":\"100\"", System.Uri.UnescapeDataString(File.ReadAllText(Path.Combine(game.DataPath, "PlayerPrefs.txt"))));

			// sound off, kept in the save data
			game.Send("call " + CENTER + " ButtonSound");
			game.Send("click DialogPanel/SoundSettingDialog/Bgm/ButtonOFF");
			game.Send("call " + CENTER + " ButtonSoundOk");
			// This check looks only for the key in the raw file, not its value.
			Assert.Contains("bgm_sound_setting", File.ReadAllText(Path.Combine(game.DataPath, "PlayerPrefs.txt")));

			// push off
			game.Send("call " + CENTER + " ButtonPushNotification");
			game.Send("wait 1");
			// The push dialog opens with ON selected, so the OFF click below is a real change that
			// the server then records as push_all 0.
			Assert.Contains("ButtonON  toggle=True", game.Send("dump DialogPanel/PushSettingDialog"));
			game.Send("click DialogPanel/PushSettingDialog/Push/ButtonOFF");
			game.Send("call " + CENTER + " ButtonPushNotificationOk");
			game.Send("wait 1");
			Assert.Contains("\"push_all\":0", State(game));

			// a wrong campaign code, then a right one: its present lands in the box
			string code = "input " + CENTER + "/CodeInput/WindowSetting/ScrollView/CodeInput/CodeInputArea ";
			game.Send("call " + CENTER + " ButtonCodeInput");
			game.Send(code + "NOSUCHCODE");
			game.Send("call " + CENTER + " ButtonCodeInputOk");
			game.Send("wait 1");
			Assert.Contains("That input cannot be used.", game.Send("dump DialogPanel/CommonOkDialog"));
			game.Send("click DialogPanel/CommonOkDialog/ButtonOk");
			game.Send(code + "WELDAREN2026");
			game.Send("call " + CENTER + " ButtonCodeInputOk");
			game.Send("wait 1");
			// A valid code gives a success dialog and, on the server, a new present record.
			Assert.Contains("Message", game.Send("dump DialogPanel/AuthenticationCodeDialog"));
			Assert.Contains("Campaign code present", State(game));
			game.Send("call " + CENTER + " ButtonCodeSuccessOk");
			game.Send("call " + CENTER + " ButtonInsertCodeReturn");

			// rename: an empty name is not sent, a new one is
			game.Send("call " + CENTER + " ButtonChangeName");
			// An input command with no text empties the field; OK then sends nothing, so the
			// stored name stays the same.
			game.Send("input DialogPanel/ReNameDialog/CommonWindow/InputFormBg");
			game.Send("call " + CENTER + " ButtonChangeNameOk");
			game.Send("wait 0.5");
			Assert.Contains("\"user_name\":\"Alice\"", State(game));
			game.Send("input DialogPanel/ReNameDialog/CommonWindow/InputFormBg Alicia");
			game.Send("call " + CENTER + " ButtonChangeNameOk");
			game.Send("wait 1");
			Assert.Contains("UserName  \"Alicia\"", game.Send("dump UI Root/TopAnchor/TopMenu"));
			game.Send("click DialogPanel/CommonOkDialog/ButtonOk");

			// purchase history (none: billing never lets a purchase happen), then back to the title
			game.Send("call " + CENTER + " ButtonPurchaseHistory");
			game.Send("wait 1");
			// With no purchases the history holds no amount entries.
			Assert.DoesNotContain("JemAmount", game.Send("dump " + CENTER + "/PurchaseHistory"));
			game.Send("call " + CENTER + " purchaseHistoryReturnButton");
			game.Send("call " + CENTER + " ButtonReturnTitleScreen");
			game.WaitForScene("Title");
			game.Send("wait 1");

			// Google Play sign-in on the title (job 8), and the transfer code issued on this device (job 6)
			game.Send("call UIRoot/AnimRoot TitleStartSetting");
			// The reply to a call command is checked directly; it reports the sign-in flag.
			Assert.Contains("mGoogleLogin : True", game.Send("call CenterAnchor onPressGooglePlusLoginButton"));
			Assert.Contains("Achievements:", game.Send("call CenterAnchor onPressGooglePlayAchievementButton"));
			// saved through the partner account: the first sign-in's bonus, then the key stored with the account
			game.Send("call UIRoot/DataTransfer toSaveData");
			// The first login attempt is made with only the id filled in; its error dialog is
			// dismissed, then the password is typed and login is retried.
			game.Send("call UIRoot/DataTransfer onDataTransferButton");
			game.Send("call UIRoot/DataTransfer clickButtonB");
			game.Send("input DialogPanel/WeldaRenLoginDialog/IdUserVar weldaren-taro");
			game.Send("call UIRoot/DataTransfer buttonWeldaRenLogin");
			game.Send("call UIRoot/DataTransfer buttonErrorDialogOk");
			game.Send("input DialogPanel/WeldaRenLoginDialog/PassWordVar capsule-42");
			game.Send("call UIRoot/DataTransfer buttonWeldaRenLogin");
			// The long wait covers the login and the bonus reply; the bonus dialog has to be
			// confirmed before the completion dialog appears.
			game.Send("wait 4");
			Assert.Contains("ジェムを10個獲得", game.Send("dump DialogPanel/BonusDialog"));
			game.Send("call UIRoot/DataTransfer buttonBonusOk");
			game.Send("wait 3");
			Assert.Contains("データを保管しました", game.Send("dump DialogPanel/CompletionDialog"));
			game.Send("call UIRoot/DataTransfer buttonCompletionOk");
			game.Send("call UIRoot/DataTransfer toDevice");
			game.Send("call UIRoot/DataTransfer onDataTransferButton");
			// Button A on the device path issues a transfer code; \w+ captures it from the dump,
			// and NotEmpty fails the test if no code was shown.
			game.Send("call UIRoot/DataTransfer clickButtonA");
			game.Send("wait 3");
			string key = Regex.Match(game.Send("dump DialogPanel/CodeInfo"), "IdUserVar  \"(\\w+)\"").Groups[1].Value;
			Assert.NotEmpty(key);
			game.Send("call UIRoot/DataTransfer buttonCodeInfoOk");

			// a new device: a wrong code, then the issued one
			game.NewDevice();
			game.WaitForScene("Title");
			game.Send("wait 1");
			game.Send("call UIRoot/AnimRoot TitleStartSetting");
			game.Send("call UIRoot/DataTransfer toDevice");
			game.Send("call UIRoot/DataTransfer onDataTransferButton");
			game.Send("call UIRoot/DataTransfer clickButtonB");
			game.Send("input DialogPanel/Transfer/IdUserVar WRONGCODE");
			game.Send("call UIRoot/DataTransfer buttonTransferOk");
			game.Send("wait 2");
			Assert.Contains("That input cannot be used.", game.Send("dump DialogPanel/CommonOkDialog"));
			game.Send("click DialogPanel/CommonOkDialog/ButtonOk");
			// The error closed the transfer dialog, so it has to be reopened with the same two
			// calls before the issued key is typed.
			game.Send("call UIRoot/DataTransfer onDataTransferButton");
			game.Send("call UIRoot/DataTransfer clickButtonB");
			game.Send("input DialogPanel/Transfer/IdUserVar " + key);
			game.Send("call UIRoot/DataTransfer buttonTransferOk");
			game.Send("wait 3");
			Assert.Contains("Message01", game.Send("dump DialogPanel/CompletionDialog"));
			game.Send("call UIRoot/DataTransfer buttonCompletionOk");
			game.WaitForScene("TopMenu");
			game.Send("wait 1");
			// The renamed user name on the new device shows the account was restored along with
			// its earlier changes.
			Assert.Contains("UserName  \"Alicia\"", game.Send("dump UI Root/TopAnchor/TopMenu"));
		}
	}

	[Fact]
	public void ServiceEndNoticeOnTheTitle()
	{
		// A separate copy, so the master file written next is seen only by this session and leaves
		// the shared server data unchanged.
		string data = PlayerSession.CopyOfServerData();
		File.WriteAllText(Path.Combine(data, "master/service_end.json"),
			"{\"service_end\": {\"end_message\": \"Weldaren has ended its service.\", \"end_refund_url\": \"http://www.game-site.example/refund?user={user_id}\"}}");
		using (var game = new PlayerSession(data))
		{
			game.WaitForScene("Title");
			game.Send("wait 1");
			game.Send("call UIRoot/AnimRoot TitleStartSetting");
			// The dialog appears on the title right after start; only its message and its refund
			// button are checked, not the refund address.
			string dialog = game.Send("dump DialogPanel/ServiceEndDialog");
			Assert.Contains("Weldaren has ended its service.", dialog);
			Assert.Contains("ButtonRefund", dialog);
		}
	}
}
