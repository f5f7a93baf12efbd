/*
 * Checks three screen rules without loading a scene: the board's paging buttons, the home screen's
 * friend button, and the present box's cap check when everything is received at once. Each test
 * builds bare components and sets their private fields by reflection. The network task instances
 * they fill are shared, so those values stay set for later tests. xUnit runs the tests of one
 * collection one at a time, so these tests never overlap with the other engine tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Network;
using UnityEngine;
using Xunit;

// The rules the menu jobs rest on: the board's page buttons, a player's home's friend button by friend status,
// and the present box's caps when everything is received at once.
[Collection("engine")]
public class MenusRuleTests
{
	/// <summary>
	/// Walks from the test binary's folder up to the root. Every ancestor holding Weldaren.sln sets
	/// the path again, so the one nearest the root wins. With no match, the variable is left as it
	/// was.
	/// </summary>
	static MenusRuleTests()
	{
		// the message tables the screens read (JsonManager)
		for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
			if (File.Exists(Path.Combine(d.FullName, "Weldaren.sln")))
				Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", Path.Combine(d.FullName, "001_Weldaren/StreamingAssets"));
	}

	/// <summary>
	/// Reaches private members as well as public ones, since the screens keep their button objects
	/// and handlers private.
	/// </summary>
	const BindingFlags ANY = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
	static void Set(object o, string field, object value) { o.GetType().GetField(field, ANY).SetValue(o, value); }
	static object Call(object o, string method, params object[] args) { return o.GetType().GetMethod(method, ANY).Invoke(o, args); }

	/// <summary>
	/// The new object is parented so that transform.Find on the parent finds it by name, as the
	/// board test does for each "Dis" overlay.
	/// </summary>
	static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	[Fact]
	public void BoardPageButtonsAreOffWhereThePageCannotMove()
	{
		BBSManager board = new GameObject("CenterAnchor").AddComponent<BBSManager>();
		var buttons = new Dictionary<string, GameObject>();
		foreach (string name in new[] { "ButtonFirst", "ButtonBack", "ButtonNext", "ButtonLast" })
		{
			buttons[name] = new GameObject(name);
			Child(buttons[name], name + "Dis");
			Set(board, "m" + name, buttons[name]);
		}
		// which of first, back, next, last are shown disabled
		string Disabled(long page, long last)
		{
			Call(board, "SetButtonStatus", page, last);
			string s = "";
			// The letters follow the order the buttons were added: first, back, next, last. An "x"
			// means that button's Dis child is active.
			foreach (var kv in buttons) s += kv.Value.transform.Find(kv.Key + "Dis").gameObject.activeSelf ? "x" : "-";
			return s;
		}
		Assert.Equal("xxxx", Disabled(1, 1));
		// On page 1 of 3, only first and back cannot move, so only their overlays show.
		Assert.Equal("xx--", Disabled(1, 3));
		Assert.Equal("----", Disabled(2, 3));
		Assert.Equal("--xx", Disabled(3, 3));
	}

	[Fact]
	public void HomeFriendButtonFollowsTheFriendStatus()
	{
		UserHomeManager home = new GameObject("CenterAnchor").AddComponent<UserHomeManager>();
		var button = new GameObject("ButtonCommon");
		UIButton uiButton = button.AddComponent<UIButton>();
		UILabel label = Child(button, "Label").AddComponent<UILabel>();
		Set(home, "mButtonCommonObject", button);
		string For(object status)
		{
			// Writes the shared Home task's record that SetFriendButton reads; it stays set after
			// this test.
			Set(NetworkTask<Home>.instance, "mOtherFriend", status == null ? null : new Dictionary<string, object> { { "friend_status", status } });
			Call(home, "SetFriendButton");
			// One handler after every call: setting the button again replaces its click handler
			// rather than adding another.
			Assert.Single(uiButton.onClick);
			return label.text;
		}
		Assert.Equal("Cancel request", For(1L));  // I asked them
		Assert.Equal("Accept", For(2L));          // they asked me
		Assert.Equal("Remove friend", For(3L));   // friends
		Assert.Equal("Send request", For(4L));    // removed
		Assert.Equal("Send request", For(null));  // never met
	}

	[Fact]
	public void ReceivingAllWarnsWhenGemsOrAnItemWouldPassItsCap()
	{
		MenuPresentSceneManager present = new GameObject("CenterAnchor").AddComponent<MenuPresentSceneManager>();
		NetworkTask<Item>.instance.setUserDatas(new List<object> {
			new Dictionary<string, object> { { "mst_item_id", 1300L }, { "item_amount", 1000L }, { "max_item_amount", 9999999L } },
			new Dictionary<string, object> { { "mst_item_id", 1400L }, { "item_amount", 9000L }, { "max_item_amount", 9999L } },
		});
		NetworkTask<User>.instance.setGoldAmount(9990);
		JsonManager.Create("TopMenuButtons.json", "message");
		// Boxes pile up across Check calls, and each check judges every box still in the
		// dictionary.
		var boxes = new Dictionary<string, Dictionary<string, object>>();
		void Box(string id, long type, long item, long amount, long gems)
		{
			boxes[id] = new Dictionary<string, object> { { "box_type", type }, { "mst_item_id", item }, { "item_amount", amount }, { "gold_amount", gems } };
		}
		string Check() { return (string)Call(present, "CheckAllPresentData", boxes); }

		Box("1", 2, 0, 0, 9);            // 9990 + 9 gems = 9999: fits
		Box("2", 1, 1400, 500, 0);       // 9000 + 500 friend points: fits
		Assert.Equal("", Check());
		Box("3", 1, 1400, 500, 0);       // the same item adds up: 10000 > 9999
		Assert.Contains("limit", Check());
		// Dropping box 3 leaves boxes 1, 2 and 4, so only the gem total breaks a cap: 9990 + 9 + 1
		// = 10000.
		boxes.Remove("3");
		Box("4", 2, 0, 0, 1);            // 10000 gems > 9999
		Assert.Contains("maximum", Check());
	}
}
