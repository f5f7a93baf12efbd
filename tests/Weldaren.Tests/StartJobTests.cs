using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

// Jobs 1-4 from the start, through the player and the stand-in server: boot to the title, the asset download,
// a new player to the tutorial, a saved player to the top menu; and the error paths they rest on.
public class StartJobTests
{
	static void ToTitleAndStart(PlayerSession game)
	{
		game.WaitForScene("Title");
		game.Send("call UIRoot/AnimRoot TitleStartSetting");
		game.Send("click UIRoot/AnimRoot/Title/StartButtonCollider");
	}

	[Fact]
	public void NewPlayerNamesAPartnerAndReachesTheTutorialThenLogsInAgainToTheTopMenu()
	{
		using (var game = new PlayerSession())
		{
			ToTitleAndStart(game);
			game.WaitForScene("CreateUser");
			// Backslashes become slashes so the check reads the same whichever separator the
			// uploaded path used.
			Assert.Contains("/tmp", game.ServerState().Replace('\\', '/')); // the boot's log upload (auth/unity_log)

			// Snapshot before the empty name; the equality below shows the rejected name changed
			// nothing on the server.
			string before = game.ServerState();
			game.Send("call UI Root/CenterAnchor onClickFighter2");
			// No text after the path: the name is left empty.
			game.Send("input UI Root/CenterAnchor/UserNameInput/InputFormBg");
			game.Send("call UI Root/CenterAnchor buttonInputName");
			game.Send("wait 2");
			Assert.Contains("That input cannot be used.", game.Send("dump DialogPanel"));
			Assert.Equal(before, game.ServerState());

			game.Send("click DialogPanel/CommonOkDialog/ButtonOk");
			game.Send("input UI Root/CenterAnchor/UserNameInput/InputFormBg Alice");
			game.Send("call UI Root/CenterAnchor buttonInputName");
			game.WaitForScene("Tutorial");
			string state = game.ServerState();
			Assert.Contains("\"user_name\":\"Alice\"", state);
			Assert.Contains("\"mst_leader_fighter_id\":2", state);

			// Restart keeps the save data folder, so this start logs in as Alice rather than
			// making a new user.
			game.Restart();
			ToTitleAndStart(game);
			game.WaitForScene("TopMenu");
			game.Send("wait 1");
			Assert.Contains("UserName  \"Alice\"", game.Send("dump UI Root/TopAnchor"));
		}
	}

	[Fact]
	public void MissingBundleShowsTheDownloadErrorDialog()
	{
		string data = PlayerSession.CopyOfServerData();
		File.Delete(Path.Combine(data, "assets/Android/Character/Sch121.android.unity3d"));
		using (var game = new PlayerSession(data))
		{
			ToTitleAndStart(game);
			game.WaitForScene("DownLoad");
			game.Send("wait 2");
			string dialog = game.Send("dump DialogPanel/CommonOkDialog");
			Assert.Contains("Message", dialog);
			// The dialog leaves the scene at DownLoad; only its OK goes back to Title.
			Assert.Equal("DownLoad", game.Send("scene").Trim());
			game.Send("click DialogPanel/CommonOkDialog/ButtonOk");
			game.WaitForScene("Title");
		}
	}

	[Fact]
	public void SilentAssetServerTimesOutIntoTheDownloadErrorDialog()
	{
		// Port 0 lets the system pick a free port.
		var silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		try
		{
			using (var game = new PlayerSession(assetPort: ((IPEndPoint)silent.LocalEndpoint).Port))
			{
				ToTitleAndStart(game);
				game.WaitForScene("DownLoad");
				game.Send("wait 7");
				Assert.Contains("The download failed. Please try again.", game.Send("dump DialogPanel"));
			}
		}
		finally { silent.Stop(); }
	}

	[Fact]
	public void SilentServerTimesOutIntoTheErrorDialog()
	{
		var silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		try
		{
			using (var game = new PlayerSession(apiPort: ((IPEndPoint)silent.LocalEndpoint).Port))
			{
				// No title steps are sent: the error comes from the boot's own requests.
				game.Send("wait 12");
				// no mst_error_message is loaded yet: the generic message carries the client's time-out code
				Assert.Contains(((long)HttpError.ERROR.CLIENT_TIMEOUT).ToString(), game.Send("dump DialogPanel"));
			}
		}
		finally { silent.Stop(); }
	}
}
