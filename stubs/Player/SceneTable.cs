// The scene table (see Scenes.cs): per scene, the objects, the project's components on them, what starts hidden,
// and the references the scene would have wired. Paths and components follow the code's own look-ups.
using System;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static void Table()
		{
			TableMenus();
			TableCharacter();
			TableBattle();
			TableGacha();

			// every scene but "WeldaRen": SceneResources.ChangeScene looks for the partner chat to close its socket
			sEveryScene = name => { if (!name.Equals("WeldaRen", StringComparison.OrdinalIgnoreCase)) Engine.Absent("UI Root/CenterAnchor/FriendList/ScrollWindowCapTalkChat"); };

			sTable["Boot"] = () =>
			{
				Add<MainLoop>("MainLoop");
				SceneChangeManager change = Add<SceneChangeManager>("SceneChangeManager");
				Add<SceneResources>("SceneResources").SceneChangeManager_ = change;
				Add<PaymentManager>("paymentObject");
				AudioToolkitSetupper audio = Add<AudioToolkitSetupper>("AudioToolkitRoot");
				audio.PrefabAudioToolkitManager = (GameObject)Resources.Load("Audio/AudioToolkitManager");
				audio.PrefabAudioController = (GameObject)Resources.Load("Audio/AudioController");
			};

			sTable["Title"] = () =>
			{
				Obj("UIRoot/AnimRoot").AddComponent<Animator>();
				Add<LogoManager>("UIRoot/AnimRoot");
				Add<GooglePlayGameServiceManager>("UIRoot/AnimRoot/Title/Google").gameObject.SetActive(false);
				Add<UIButton>("UIRoot/AnimRoot/Title/StartButtonCollider");
				Add<TitleSceneManager>("CenterAnchor");
				Add<DataTransfer>("UIRoot/DataTransfer");
				// the transfer code is typed into the transfer dialog's field
				UILabel code = Add<UILabel>("DialogPanel/Transfer/IdUserVar");
				code.gameObject.AddComponent<UIInput>().label = code;
				Hidden("DialogPanel/ServiceEndDialog", "DialogPanel/LoginBonusWindow", "DialogPanel/LoadingDialog", "DialogPanel/SideWall",
					"DialogPanel/TwoChooseSelect", "DialogPanel/CodeInfo", "DialogPanel/CompletionDialog", "DialogPanel/Transfer",
					"DialogPanel/COGSignUpDialog", "DialogPanel/WeldaRenLoginDialog", "DialogPanel/BonusDialog", "DialogPanel/CommonOkDialog");
			};

			sTable["DownLoad"] = () =>
			{
				Add<DownLoadSceneManager>("UI Root/CenterAnchor");
				Add<UISlider>("DialogPanel/DownloadDialog/DownloadBar");
				Hidden("DialogPanel/LoadingDialog", "DialogPanel/CommonOkDialog");
			};

			sTable["CreateUser"] = () =>
			{
				CreateUserScript script = Add<CreateUserScript>("UI Root/CenterAnchor");
				Obj("UI Root/CenterAnchor/UserNameInput/InputFormBg/InputText").AddComponent<UILabel>();
				Add<UIInput>("UI Root/CenterAnchor/UserNameInput/InputFormBg").label = Obj("UI Root/CenterAnchor/UserNameInput/InputFormBg/InputText").GetComponent<UILabel>();
				Hidden("UI Root/CenterAnchor/UserNameInput", "DialogPanel/UserPolicy");
			};
		}

		// What each prefab that the code loads holds: its components, by path inside it.
		static void Prefab(string path, GameObject prefab)
		{
			if (PrefabMenus(path, prefab) || PrefabCharacter(path, prefab) || PrefabBattle(path, prefab) || PrefabGacha(path, prefab)) return;
			switch (path)
			{
				case "Audio/AudioToolkitManager": prefab.AddComponent<AudioToolkitManager>(); break;
				case "Audio/AudioController": prefab.AddComponent<AudioController>(); break;
			}
		}
	}
}
