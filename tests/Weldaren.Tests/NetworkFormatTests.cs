using System;
using System.Collections;
using System.Collections.Generic;
using Network;
using Tools;
using Xunit;

// The request and reply format of the game API, through the project's own codec (Tools.Misc, Library.Aes128).
[Collection("engine")]
public class NetworkFormatTests
{
	static readonly byte[] Key = Misc.stringToByte("0123456789abcdef");

	[Fact]
	public void EncryptedPayloadRoundTripsWithItsChecksum()
	{
		var sent = new Dictionary<string, object> { { "user_key", "abc" }, { "card_ids", new List<long> { 3, 70000 } } };
		byte[] wire = Misc.encryptAes(Misc.encodeMessagePack(sent), Key);

		var back = (Dictionary<string, object>)Misc.decodeMessagePack(Misc.decryptAes(wire, Key));

		Assert.Equal("abc", back["user_key"]);
		Assert.Equal(new List<object> { 3L, 70000L }, back["card_ids"]);
	}

	[Fact]
	public void ReplyFailingItsChecksumIsRecordedAsACriticalError()
	{
		// the reply came altered: its checksum block no longer matches (a reply under another key fails the same
		// way, or earlier in the unpadding, as its random last byte decides)
		byte[] reply = Misc.encryptAes(Misc.encodeMessagePack(new Dictionary<string, object> { { "server_time", "2026-01-01 00:00:00" } }), Key);
		reply[3] ^= 0x01;
		// a free port may be taken by another test's server before this listener starts: take another then
		System.Net.HttpListener listener = null;
		int port = 0;
		for (int tries = 0; listener == null; tries++)
		{
			var l = new System.Net.HttpListener();
			port = FreePort();
			l.Prefixes.Add("http://127.0.0.1:" + port + "/");
			try { l.Start(); listener = l; }
			catch (System.Net.HttpListenerException) when (tries < 5) { }
		}
		listener.GetContextAsync().ContinueWith(t =>
		{
			t.Result.Response.Headers["X-BINARY-STATUS"] = "Crypted";
			t.Result.Response.OutputStream.Write(reply, 0, reply.Length);
			t.Result.Response.Close();
		});
		try
		{
			HttpErrorManager.instance.clear();
			var www = new UnityEngine.WWW("http://127.0.0.1:" + port + "/auth/login", new byte[0], null);
			while (!www.isDone) System.Threading.Thread.Sleep(10);

			Assert.Throws<HttpException>(() => Misc.postResult(www, Key));
			Assert.Equal(HttpError.ERROR.SYSTEM_CRITICAL, HttpErrorManager.instance.peek().mError);
			Assert.Contains("aes crc error.", HttpErrorManager.instance.peek().mErrorMessage);
		}
		finally { listener.Stop(); }
	}

	static int FreePort()
	{
		var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		l.Start();
		int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	[Fact]
	public void DecodedRecordsMergeIntoTheHeldCardsById()
	{
		// A reply's lists come back as List<object> of Dictionary<string,object> with long ids, as the record helpers cast them.
		object Decode(object o) => Misc.decodeMessagePack(Misc.encodeMessagePack(o));
		var held = (IList)Decode(new List<object> {
			new Dictionary<string, object> { { "card_id", 1L }, { "level", 1L } },
			new Dictionary<string, object> { { "card_id", 2L }, { "level", 1L } } });
		var changed = (IList)Decode(new List<object> {
			new Dictionary<string, object> { { "card_id", 2L }, { "level", 5L } },
			new Dictionary<string, object> { { "card_id", 3L }, { "level", 1L } } });

		NetworkTask<Card>.instance.setUserDatas(held);
		NetworkTask<Card>.instance.updateUserDatas(new List<long> { 2, 3 }, changed);

		IList cards = NetworkTask<Card>.instance.getCards();
		Assert.Equal(new List<long> { 1, 2, 3 }, Misc.recordGather(cards, "card_id"));
		Assert.Equal(5L, Misc.recordSearch(cards, "card_id", 2)["level"]);
	}
}
