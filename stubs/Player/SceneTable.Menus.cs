// The scene table's part for home and menus (see Scenes.cs and SceneTable.cs).
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static void TableMenus()
		{
			sTable["TopMenu"] = () =>
			{
				Add<TopMenuManager>("UI Root/CenterAnchor");
				MenuBars();
				Hidden("DialogPanel/WeldaRenLoginDialog", "DialogPanel/BonusDialog", "DialogPanel/LoadingDialog", "DialogPanel/CommonOkDialog",
					"DialogPanel/UserPolicy", "DialogPanel/CharacterInfoDialog", "DialogPanel/LoginBonusWindow", "DialogPanel/Tutorial00",
					"DialogPanel/LoginBonusWindow/CompPanel", "DialogPanel/BattleRankingDialog");
				// the login bonus plates, one a day of the board, hidden until the board shows its days
				for (int i = 1; i <= 7; i++) Hidden("DialogPanel/LoginBonusWindow/GridDay/LogBoIcon" + i.ToString("D2"));
				// the partner sign-in's id and password fields, typed into before the code looks them up
				foreach (string field in new[] { "IdUserVar", "PassWordVar" })
				{
					UILabel text = Add<UILabel>("DialogPanel/WeldaRenLoginDialog/" + field);
					text.gameObject.AddComponent<UIInput>().label = text;
				}
			};

			sTable["News"] = () =>
			{
				Add<MenuNewsSceneManager>("UI Root/CenterAnchor");
				MenuBars();
				Hidden("DialogPanel/NewsDialog", "DialogPanel/LoadingDialog", "DialogPanel/CommonOkDialog", "DialogPanel/CommonOkCancelDialog",
					"DialogPanel/CommonPictureDialog");
			};

			sTable["Present"] = () =>
			{
				Add<MenuPresentSceneManager>("UI Root/CenterAnchor");
				MenuBars();
				Hidden("DialogPanel/LoadingDialog", "DialogPanel/CommonOkDialog", "DialogPanel/CommonOkCancelDialog");
			};

			sTable["Friend"] = () =>
			{
				FriendManager friends = Add<FriendManager>("UI Root/CenterAnchor");
				MenuBars();
				// the tabs: one radio group, each wired to its handler
				Tab("UI Root/CenterAnchor/FriendList/Tabs/TadFriendList", friends.TabFriend);
				Tab("UI Root/CenterAnchor/FriendList/Tabs/TadFriendRequest", friends.TabRequest);
				Tab("UI Root/CenterAnchor/FriendList/Tabs/TadFriendPending", friends.TabPending);
				UIToggle search = Tab("UI Root/CenterAnchor/FriendList/Tabs/TadFriendSearch", friends.TabIdSearch);
				// the Search tab's toggle shows the search area when it is chosen, as the scene's toggle does
				EventDelegate.Add(search.onChange, () => { if (UIToggle.current.value) Obj("UI Root/CenterAnchor/FriendList/IdSearch").SetActive(true); });
				UILabel id = Add<UILabel>("UI Root/CenterAnchor/FriendList/IdSearch/IdFriend");
				id.gameObject.AddComponent<UIInput>().label = id;
				Hidden("DialogPanel/LoadingDialog", "DialogPanel/FriendDialog", "DialogPanel/SortListDialog", "DialogPanel/CommonOkDialog",
					"UI Root/CenterAnchor/FriendList/IdSearch/FriendPlate", "UI Root/CenterAnchor/FriendList/IdSearch/found");
			};

			sTable["FriendHome"] = () =>
			{
				Add<UserHomeManager>("UI Root/CenterAnchor");
				MenuBars();
				Hidden("DialogPanel/LoadingDialog", "DialogPanel/FriendDialog", "DialogPanel/CommonOkDialog");
			};

			sTable["BBS"] = () =>
			{
				Add<BBSManager>("UI Root/CenterAnchor");
				MenuBars();
				UILabel message = Add<UILabel>("UI Root/CenterAnchor/BBS/ButtonInPut/Message");
				message.gameObject.AddComponent<UIInput>().label = message;
				Hidden("DialogPanel/LoadingDialog", "DialogPanel/CommonOkCancelDialog", "DialogPanel/GetPointDialog");
			};

			sTable["Setting"] = () =>
			{
				SettingManager setting = Add<SettingManager>("UI Root/CenterAnchor");
				MenuBars();
				// the sound and push dialogs' ON/OFF pairs, each pair a radio group wired to its handlers
				Tab("DialogPanel/SoundSettingDialog/Bgm/ButtonON", setting.BgmOn, 2);
				Tab("DialogPanel/SoundSettingDialog/Bgm/ButtonOFF", setting.BgmOff, 2);
				Tab("DialogPanel/SoundSettingDialog/Se/ButtonON", setting.SeOn, 3);
				Tab("DialogPanel/SoundSettingDialog/Se/ButtonOFF", setting.SeOff, 3);
				Tab("DialogPanel/SoundSettingDialog/Voice/ButtonON", setting.VoiceOn, 4);
				Tab("DialogPanel/SoundSettingDialog/Voice/ButtonOFF", setting.VoiceOff, 4);
				Tab("DialogPanel/PushSettingDialog/Push/ButtonON", setting.ButtonWeldarenPushOn, 5);
				Tab("DialogPanel/PushSettingDialog/Push/ButtonOFF", setting.ButtonWeldarenPushOff, 5);
				Add<UIInput>("UI Root/CenterAnchor/CodeInput/WindowSetting/ScrollView/CodeInput/CodeInputArea");
				UILabel name = Add<UILabel>("DialogPanel/ReNameDialog/CommonWindow/InputFormBg/InputText");
				Add<UIInput>("DialogPanel/ReNameDialog/CommonWindow/InputFormBg").label = name;
				Hidden("DialogPanel/AuthenticationCodeDialog", "DialogPanel/CommonOkCancelDialog", "DialogPanel/CommonOkDialog",
					"DialogPanel/SoundSettingDialog", "DialogPanel/PushSettingDialog", "DialogPanel/LoadingDialog", "DialogPanel/ReNameDialog",
					"UI Root/CenterAnchor/CodeInput", "UI Root/CenterAnchor/PurchaseHistory");
			};
		}

		static UIToggle Tab(string path, EventDelegate.Callback handler, int group = 1)
		{
			UIToggle tab = Add<UIToggle>(path);
			tab.group = group;
			EventDelegate.Add(tab.onChange, handler);
			return tab;
		}

		// The header (name, rank, gems, coins, stamina) and the bottom menu that every menu screen holds.
		static void MenuBars()
		{
			Add<TopMenuHeader>("UI Root/TopAnchor");
			Add<MenuButtons>("UI Root/BottomAnchor");
			// the header's hint button, found among the header bar's children
			Obj("UI Root/TopAnchor/TopMenuButtonBg/Hint");
		}

		static bool PrefabMenus(string path, GameObject prefab)
		{
			return false;
		}
	}
}
