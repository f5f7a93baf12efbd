using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using Weldaren;
using Xunit;

// The rules the gacha and partner jobs rest on, on the shipped master data: which draw and price a tab and a
// count pick, the rates the card list shows from the weights, and the partner service's encrypted token and
// achievement bitset.
[Collection("engine")]
public class GachaRuleTests
{
	static List<object> Master(string file, string table)
	{
		var part = (Dictionary<string, object>)MiniJSON.Json.Deserialize(File.ReadAllText(Path.Combine(PlayerSession.ServerData, "master", file)));
		return (List<object>)part[table];
	}
	static object Field(object o, string name) { return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o); }
	static void SetField(object o, string name, object value) { o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value); }
	static object Invoke(object o, string name, params object[] args) { return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args); }

	static MenuGachaGachaSceneManager GachaScreen()
	{
		// the time of the last reply (the schedules on now are picked by it)
		Tools.Misc.mServerTime = Tools.Misc.mClientTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
		Network.NetworkTask<Network.Gacha>.instance.setMasterDatas(Master("gacha.json", "mst_gacha_schedule"), Master("gacha.json", "mst_gacha"), Master("gacha.json", "mst_gacha_gauge"));
		var screen = new GameObject("GachaRuleTests").AddComponent<MenuGachaGachaSceneManager>();
		SetField(screen, "mMstGachaSchedule", Network.NetworkTask<Network.Gacha>.instance.getMstGachaSchedules());
		return screen;
	}

	[Theory]
	[InlineData(2L, 10L, 5L, 50L)]  // gem tab, ten
	public void TabAndCountPickTheDrawAndItsPrice(long priceType, long count, long gachaType, long price)
	{
		MenuGachaGachaSceneManager screen = GachaScreen();
		Invoke(screen, "setNowGachaType", priceType, count);
		Assert.Equal(gachaType, (long)Field(screen, "mGachaType"));
		IDictionary gacha = Tools.Misc.recordSearch(Network.NetworkTask<Network.Gacha>.instance.getMstGacha(), "mst_gacha_id", (long)Field(screen, "mGachaId"));
		Assert.Equal(price, (long)gacha["price_object_amount"]);
		Assert.Equal(count, (long)gacha["card_amount"]);
	}

	[Fact]
	public void RatesAreTheRaritiesShareOfTheWeights()
	{
		MenuGachaGachaSceneManager screen = GachaScreen();
		Network.NetworkTask<Network.Card>.instance.setMasterDatas(Master("cards.json", "mst_card"), null, null, null, null, null, null, null, null, null, null, null, null);
		Network.NetworkTask<Network.Fighter>.instance.setMasterDatas(Master("fighters.json", "mst_fighter"), null, null, null, null, null, null, null);
		SetField(screen, "mCardListDialogFrame", new GameObject("CardListDialog"));
		FieldInfo cards = typeof(Network.Gacha).GetField("mMstGachaCards", BindingFlags.Instance | BindingFlags.NonPublic);

		// the gem set: S weight 10, A 30, C 60
		cards.SetValue(Network.NetworkTask<Network.Gacha>.instance, Master("gacha.json", "mst_gacha_card").FindAll(r => (long)((IDictionary)r)["mst_gacha_card_id"] == 2));
		Invoke(screen, "SetGachaDetailDialog", false);
		Assert.Equal(10f, (float)Field(screen, "mGachaWeightRareS"), 3);
		Assert.Equal(30f, (float)Field(screen, "mGachaWeightRareA"), 3);
		Assert.Equal(0f, (float)Field(screen, "mGachaWeightRareB"), 3);

		// the gauge set: two S cards of equal weight, kept apart from the normal rates
		cards.SetValue(Network.NetworkTask<Network.Gacha>.instance, Master("gacha.json", "mst_gacha_card").FindAll(r => (long)((IDictionary)r)["mst_gacha_card_id"] == 4));
		Invoke(screen, "SetGachaDetailDialog", true);
		Assert.Equal(100f, (float)Field(screen, "mGaugeGachaWeightRareS"), 3);
		Assert.Equal(10f, (float)Field(screen, "mGachaWeightRareS"), 3);
	}

	// What the partner service and the client exchange: a query encrypted under the common key that the key
	// request handed out (URL-safe Base64), read back only with that key; and the achievement bitset.
	[Fact]
	public void PartnerTokenRoundTripAndAchievementBits()
	{
		byte[] commonKey = Encoding.ASCII.GetBytes("0123456789abcdef");
		string sent = WeldarenBase64.SafeBase64Encode(commonKey);
		var client = new CryptManager();
		client.SetKey(WeldarenBase64.SafeBase64Decode(sent));
		string token = client.Encrypt("login_id=weldaren-taro&password=capsule-42");
		Assert.DoesNotContain("+", token);
		Assert.DoesNotContain("/", token);
		Assert.DoesNotContain("=", token);
		Assert.Equal("login_id=weldaren-taro&password=capsule-42", new CryptManager().Decrypt(token, sent));
		var other = new CryptManager();
		other.SetKey(Encoding.ASCII.GetBytes("fedcba9876543210"));
		Assert.ThrowsAny<System.Exception>(() => Assert.Equal("login_id=weldaren-taro&password=capsule-42", other.Decrypt(token)));

		// bit n of the bitset is bit n % 8 of byte n / 8; the first-login bonus is achievement 33
		var bits = new byte[6];
		Assert.True(WeldarenCommon.checkNotActiveAchievement(33, WeldarenBase64.SafeBase64Encode(bits)));
		bits[4] = 0x02;
		Assert.False(WeldarenCommon.checkNotActiveAchievement(33, WeldarenBase64.SafeBase64Encode(bits)));
		Assert.True(WeldarenCommon.checkNotActiveAchievement(32, WeldarenBase64.SafeBase64Encode(bits)));
		// an id past the bits the account has is not yet given
		Assert.True(WeldarenCommon.checkNotActiveAchievement(60, WeldarenBase64.SafeBase64Encode(bits)));
	}
}
