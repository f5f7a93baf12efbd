// The scene table's part for gacha, shop and the partner account (see Scenes.cs and SceneTable.cs).
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static void TableGacha()
		{
			sTable["GachaGacha"] = () =>
			{
				// the tabs in MenuGachaGachaSceneManager.TABS order, each a toggle
				foreach (string tab in new[] { "TabCampaign", "TabGem", "TabFriend" }) Add<UIToggle>("UI Root/CenterAnchor/GachaMenu/Tabs/" + tab);
				Engine.ListChildren(Obj("UI Root/CenterAnchor/GachaMenu/Tabs"));
				Add<UIGrid>("UI Root/CenterAnchor/GachaMenu/CampaignScrollView/Grid");
				Engine.ListChildren(Obj("UI Root/CenterAnchor/GachaMenu/CampaignScrollView/Grid"));
				Hidden("UI Root/CenterAnchor/GachaAnim01", "UI Root/CenterAnchor/GachaAnim05", "UI Root/CenterAnchor/GachaAnim10",
					"UI Root/CenterAnchor/GaugeGachaAnim", "UI Root/CenterAnchor/GachaResult05", "UI Root/CenterAnchor/GachaResult10",
					"UI Root/CenterAnchor/GachaMenu/CampaignScrollView/SuperRarePointGauge", "UI Root/CenterAnchor/GachaMenu/CampaignScrollView/SuperRareGachaButton",
					"DialogPanel/CommonOkDialog", "DialogPanel/CardListDialog", "DialogPanel/SkillPreviewDialog", "DialogPanel/GaugeGachaMaxAnimDialog",
					"DialogPanel/SkillInfoDialog", "DialogPanel/LackGemDialog", "DialogPanel/BlackDialog", "DialogPanel/DoNotTouch",
					"DialogPanel/LoadingDialog", "DialogPanel/AgeConfirmationDialog", "DialogPanel/DialogOnOkCancelDialog", "DialogPanel/BuyGemSelectDialog");
				Add<MenuGachaGachaSceneManager>("UI Root/CenterAnchor");
				Add<CampaignFlickFrame>("UI Root/CenterAnchor/GachaMenu/CampaignScrollView");
				Add<TopMenuHeader>("UI Root/TopAnchor");
				Add<MenuButtons>("UI Root/BottomAnchor");
			};

			// the older gacha screen: its four draw buttons call confirmDialog, which tells them apart by name
			sTable["Gacha"] = () =>
			{
				Hidden("UI Root/CenterAnchor/GachaAnim", "UI Root/CenterAnchor/GachaAnim10", "UI Root/CenterAnchor/Gacha10Result",
					"DialogPanel/DialogGacya", "DialogPanel/CommonOkDialog", "DialogPanel/DialogOnOkCancelDialog", "DialogPanel/LackGemDialog",
					"DialogPanel/BlackDialog", "DialogPanel/LoadingDialog");
				MenuGachaSceneManager gacha = Add<MenuGachaSceneManager>("UI Root/CenterAnchor");
				foreach (string button in new[] { "FriendGacha/ButtonFriend01", "FriendGacha/ButtonFriend10", "GemGacha/ButtonGem01", "GemGacha/ButtonGem10" })
					EventDelegate.Add(Add<UIButton>("UI Root/CenterAnchor/GachaMenu/" + button).onClick, gacha.confirmDialog);
				Add<TopMenuHeader>("UI Root/TopAnchor");
				Add<MenuButtons>("UI Root/BottomAnchor");
			};

			sTable["Shop"] = () =>
			{
				Add<BoxCollider>("UI Root/CenterAnchor/BuyCharacterSelect/CharacterScrollView");
				Add<UIGrid>("DialogPanel/CharacterListDialog/Grid");
				Engine.ListChildren(Obj("DialogPanel/CharacterListDialog/Grid"));
				Hidden("DialogPanel/CharacterListDialog", "DialogPanel/LackGemDialog", "DialogPanel/BlackDialog", "DialogPanel/LoadingDialog",
					"DialogPanel/CommonOkDialog", "DialogPanel/AgeConfirmationDialog", "DialogPanel/DialogOnOkCancelDialog", "DialogPanel/BuyGemSelectDialog");
				Add<MenuShopSceneManager>("UI Root/CenterAnchor");
				Add<CharacterBuyManager>("UI Root/CenterAnchor/BuyCharacterSelect");
				Add<SwipeCharacter>("UI Root/CenterAnchor/BuyCharacterSelect/CharacterScrollView");
				Add<TopMenuHeader>("UI Root/TopAnchor");
				Add<MenuButtons>("UI Root/BottomAnchor");
			};

			sTable["WeldaRen"] = () =>
			{
				// the partner chat, whose socket SceneResources.ChangeScene closes when the scene is left
				Obj("UI Root/CenterAnchor/FriendList/ScrollWindowCapTalkChat");
				Add<WeldarenMenu>("UI Root/CenterAnchor");
				Add<TopMenuHeader>("UI Root/TopAnchor");
				Add<MenuButtons>("UI Root/BottomAnchor");
			};
		}

		static bool PrefabGacha(string path, GameObject prefab)
		{
			switch (path)
			{
				// the shop's character change dialog: each character's button
				case "CharacterIcon/ShopCharacterIcon": prefab.AddComponent<ShopCharacterIcon>(); return true;
				default: return false;
			}
		}
	}
}
