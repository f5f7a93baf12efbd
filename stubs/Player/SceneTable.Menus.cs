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
				Tab("UI Root/CenterAnchor/FriendList/Tabs/TadFriendSearch", friends.TabIdSearch);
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
		}

		static void Tab(string path, EventDelegate.Callback handler)
		{
			UIToggle tab = Add<UIToggle>(path);
			tab.group = 1;
			EventDelegate.Add(tab.onChange, handler);
		}

		// The header (name, rank, gems, coins, stamina) and the bottom menu that every menu screen holds.
		static void MenuBars()
		{
			Add<TopMenuHeader>("UI Root/TopAnchor");
			Add<MenuButtons>("UI Root/BottomAnchor");
		}

		static bool PrefabMenus(string path, GameObject prefab)
		{
			return false;
		}
	}
}
