using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// The program as a player runs it: the stand-in game server on free loopback ports and the start (stubs/Player)
// with the host setting pointing the code's hosts at it. Send() types one command and returns what it printed.
public sealed class PlayerSession : IDisposable
{
	static readonly string Root = FindRoot();
	static readonly string Config = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
	readonly Process mServer;
	Process mPlayer;
	BlockingQueue mLines;
	readonly Dictionary<string, string> mEnv;
	public readonly string DataPath;
	public readonly int HttpPort;

	public static string ServerData { get { return Path.Combine(Root, "stubs/GameServer/bin", Config, "net10.0/data"); } }

	// A copy of the server's data folder, to run a server on changed data.
	public static string CopyOfServerData()
	{
		string data = Directory.CreateTempSubdirectory("weldaren-server").FullName;
		foreach (string f in Directory.GetFiles(ServerData, "*", SearchOption.AllDirectories))
		{
			string to = Path.Combine(data, Path.GetRelativePath(ServerData, f));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(f, to);
		}
		return data;
	}

	// Changes a text in a file of such a copy (the change must find its text).
	public static string Change(string data, string file, string from, string to)
	{
		string path = Path.Combine(data, file), text = File.ReadAllText(path);
		if (!text.Contains(from)) throw new Exception(file + " does not hold " + from);
		File.WriteAllText(path, text.Replace(from, to));
		return data;
	}

	// serverData: a copy of the server's data folder to run it on; apiPort, assetPort: where the game API host and the
	// asset host point instead of the server.
	public PlayerSession(string serverData = null, int apiPort = 0, int assetPort = 0)
	{
		string args = "--http-port 0 --https-port 0" + (serverData == null ? "" : " --data \"" + serverData + "\"");
		mServer = Start(Path.Combine(Root, "stubs/GameServer/bin", Config, "net10.0/GameServer.dll"), args, null);
		string ready = mServer.StandardOutput.ReadLine() ?? throw new Exception("server did not start: " + mServer.StandardError.ReadToEnd());
		Match m = Regex.Match(ready, @"http=(\d+) https=(\d+)");
		HttpPort = int.Parse(m.Groups[1].Value);
		int https = int.Parse(m.Groups[2].Value);
		new Thread(() => { while (mServer.StandardOutput.ReadLine() != null) { } }) { IsBackground = true }.Start();
		mServer.BeginErrorReadLine();

		DataPath = Directory.CreateTempSubdirectory("weldaren").FullName;
		int api = apiPort == 0 ? HttpPort : apiPort, apis = apiPort == 0 ? https : apiPort;
		mEnv = new Dictionary<string, string>
		{
			{ "UNITY_HOST_MAP", $"api.example:80=127.0.0.1:{api},api.example:443=127.0.0.1:{apis},assets.weldaren.example=127.0.0.1:{(assetPort == 0 ? HttpPort : assetPort)},frontapi.weldaren.jp:80=127.0.0.1:{HttpPort},frontapi.weldaren.jp:443=127.0.0.1:{https}" },
			{ "UNITY_PERSISTENT_DATA_PATH", DataPath },
		};
		StartPlayer();
	}

	void StartPlayer()
	{
		var lines = mLines = new BlockingQueue();
		mPlayer = Start(Path.Combine(Root, "stubs/Player/bin", Config, "net10.0/Player.dll"), "", mEnv);
		mPlayer.OutputDataReceived += (s, e) => lines.Add(e.Data);
		mPlayer.BeginOutputReadLine();
		mPlayer.BeginErrorReadLine();
	}

	// The player closes the game and starts it again on the same device: the save data stays, the server keeps its state.
	public void Restart()
	{
		QuitPlayer();
		StartPlayer();
	}

	// The player picks up another device: a new save data folder (and device id), the same server.
	public void NewDevice()
	{
		mEnv["UNITY_PERSISTENT_DATA_PATH"] = Directory.CreateTempSubdirectory("weldaren").FullName;
		Restart();
	}

	void QuitPlayer()
	{
		try { if (!mPlayer.HasExited) { mPlayer.StandardInput.WriteLine("quit"); mPlayer.WaitForExit(5000); } } catch { }
		try { if (!mPlayer.HasExited) mPlayer.Kill(true); } catch { }
	}

	static Process Start(string dll, string args, Dictionary<string, string> env)
	{
		var info = new ProcessStartInfo("dotnet", "\"" + dll + "\" " + args)
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
			WorkingDirectory = Path.GetDirectoryName(dll),
		};
		if (env != null) foreach (var kv in env) info.Environment[kv.Key] = kv.Value;
		return Process.Start(info);
	}

	// Types a command and returns the lines printed until it ended; throws if the command failed.
	public string Send(string command, int timeoutSeconds = 60)
	{
		mPlayer.StandardInput.WriteLine(command);
		mPlayer.StandardInput.Flush();
		var output = new StringBuilder();
		DateTime end = DateTime.Now.AddSeconds(timeoutSeconds);
		while (true)
		{
			string line = mLines.Take(end) ?? throw new Exception("the player stopped:\n" + output);
			if (line == "# ok") return output.ToString();
			if (line.StartsWith("# error")) throw new Exception(command + ": " + line + "\n" + output);
			if (line != "> " + command.Trim()) output.AppendLine(line);
		}
	}

	// Runs frames until the scene is loaded.
	public string WaitForScene(string scene, int seconds = 30)
	{
		var log = new StringBuilder();
		for (int i = 0; i < seconds * 4; i++)
		{
			log.Append(Send("wait 0.25"));
			if (Send("scene").Trim() == scene) return log.ToString();
		}
		throw new Exception("scene " + scene + " not reached:\n" + log);
	}

	// A new player (job 4), then the game started again to the top menu through its login chain: terms, login
	// bonus, home tutorial (job 9).
	public void NewPlayerAtHome()
	{
		WaitForScene("Title");
		Send("wait 1");
		Send("call UIRoot/AnimRoot TitleStartSetting");
		Send("click UIRoot/AnimRoot/Title/StartButtonCollider");
		WaitForScene("CreateUser");
		Send("call UI Root/CenterAnchor onClickFighter2");
		Send("input UI Root/CenterAnchor/UserNameInput/InputFormBg Alice");
		Send("call UI Root/CenterAnchor buttonInputName");
		WaitForScene("Tutorial");
		Restart();
		WaitForScene("Title");
		Send("wait 1");
		Send("call UIRoot/AnimRoot TitleStartSetting");
		Send("click UIRoot/AnimRoot/Title/StartButtonCollider");
		WaitForScene("TopMenu");
		Send("wait 1.5");
		Assert.Contains("Terms of use", Send("dump DialogPanel/UserPolicy"));
		Send("call UI Root/CenterAnchor OnButtonConsent");
		Send("wait 3");
		Assert.Contains("login bonus", Send("dump DialogPanel/LoginBonusWindow"));
		Send("call UI Root/CenterAnchor OnPressLoginBonusButtonOk");
		Send("wait 0.5");
		Assert.Contains("HomeTutorial", Send("dump DialogPanel/Tutorial00"));
		Send("call UI Root/CenterAnchor onPressOkButtonTutorialDialog");
		Send("wait 0.5");
	}

	// The server's state as JSON.
	public string ServerState()
	{
		using (var http = new HttpClient()) return http.GetStringAsync($"http://127.0.0.1:{HttpPort}/state").Result;
	}

	public void Dispose()
	{
		QuitPlayer();
		try { if (!mServer.HasExited) mServer.Kill(true); } catch { }
	}

	static string FindRoot()
	{
		for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
			if (File.Exists(Path.Combine(d.FullName, "Weldaren.sln"))) return d.FullName;
		throw new Exception("Weldaren.sln not found");
	}

	sealed class BlockingQueue
	{
		readonly Queue<string> mQueue = new Queue<string>();
		bool mEnded;
		public void Add(string s) { lock (mQueue) { if (s == null) mEnded = true; else mQueue.Enqueue(s); Monitor.PulseAll(mQueue); } }
		public string Take(DateTime until)
		{
			lock (mQueue)
			{
				while (mQueue.Count == 0)
				{
					if (mEnded) return null;
					TimeSpan left = until - DateTime.Now;
					if (left <= TimeSpan.Zero) throw new TimeoutException("no answer from the player");
					Monitor.Wait(mQueue, left);
				}
				return mQueue.Dequeue();
			}
		}
	}
}
