/*
 * Static Unity wrapper that forwards in-app billing calls to a Java class on Android through
 * AndroidJavaClass. Each public method delegates to a private underscore-prefixed counterpart,
 * which calls a static Java method of the same or a similar name. All of these share one AjcLib
 * handle that only Setup creates, so Setup must run before any other call that reaches Java. The
 * CallDialog and Destroy paths make no Java call.
 */
using UnityEngine;

public static class FennefenStoreKit
{
	/// <summary>
	/// Call this first, because it creates the shared Java class handle that the other Java-bound
	/// methods use.
	/// </summary>
	public static void Setup(string reserved, string objectName)
	{
		FennefenStoreKit._FennefenStoreKitSetup(reserved, objectName);
	}

	public static void Destroy()
	{
		FennefenStoreKit._FennefenStoreKitDestroy();
	}

	public static void AddProduct(string productName)
	{
		FennefenStoreKit._FennefenStoreKitAddProduct(productName);
	}

	public static bool CanPurchase()
	{
		return FennefenStoreKit._FennefenStoreKitCanPurchase();
	}

	public static void CallDialog(string title, string message)
	{
		FennefenStoreKit._FennefenStoreKitCallDialog(title, message);
	}

	/// <summary>
	/// Returns nothing here; the Java side is only told to start its product check.
	/// </summary>
	public static void RequestCheckProduct()
	{
		FennefenStoreKit._FennefenStoreKitRequestCheckProduct();
	}

	public static bool IsProductEnable(string productName)
	{
		return FennefenStoreKit._FennefenStoreKitIsProductEnable(productName);
	}

	public static int GetProductPrice(string productName)
	{
		return FennefenStoreKit._FennefenStoreKitGetProductPrice(productName);
	}

	public static void Buy(string productName)
	{
		FennefenStoreKit._FennefenStoreKitBuy(productName);
	}

	public static void FinishBuy(string transactionId)
	{
		FennefenStoreKit._FennefenStoreKitFinishBuy(transactionId);
	}

	private static void _FennefenStoreKitSetup(string reserved, string objectName)
	{
		// The handle is created once and then reused, so calling Setup again only repeats the Java
		// Setup call.
		if (FennefenStoreKit.AjcLib == null)
		{
			FennefenStoreKit.AjcLib = new AndroidJavaClass("jp.co.fennefen.iab.library.proxy.UnityProxyFennefenIAB");
		}
		// Each of the four LK fields is decoded through LKEncoder.Decrypt, with LK5 as the XOR
		// key.
		string text = LKEncoder.Decrypt(FennefenStoreKit.LK1, FennefenStoreKit.LK5);
		string text2 = LKEncoder.Decrypt(FennefenStoreKit.LK2, FennefenStoreKit.LK5);
		string text3 = LKEncoder.Decrypt(FennefenStoreKit.LK3, FennefenStoreKit.LK5);
		string text4 = LKEncoder.Decrypt(FennefenStoreKit.LK4, FennefenStoreKit.LK5);
		string lk = FennefenStoreKit.LK;
		// The Java Setup call receives LK and objectName exactly as given.
		FennefenStoreKit.AjcLib.CallStatic("Setup", new object[]
		{
			lk,
			objectName
		});
	}

	private static void _FennefenStoreKitAddProduct(string productName)
	{
		FennefenStoreKit.AjcLib.CallStatic("AddProduct", new object[]
		{
			productName
		});
	}

	private static bool _FennefenStoreKitCanPurchase()
	{
		// The Java method queried is IsUseInAppBilling, not a method named CanPurchase.
		return FennefenStoreKit.AjcLib.CallStatic<bool>("IsUseInAppBilling", new object[0]);
	}

	private static void _FennefenStoreKitCallDialog(string title, string message)
	{
	}

	private static void _FennefenStoreKitRequestCheckProduct()
	{
		FennefenStoreKit.AjcLib.CallStatic("RequestCheckProduct", new object[0]);
	}

	private static bool _FennefenStoreKitIsProductEnable(string productName)
	{
		return FennefenStoreKit.AjcLib.CallStatic<bool>("IsProductEnable", new object[]
		{
			productName
		});
	}

	private static int _FennefenStoreKitGetProductPrice(string productName)
	{
		return FennefenStoreKit.AjcLib.CallStatic<int>("GetProductPrice", new object[]
		{
			productName
		});
	}

	private static void _FennefenStoreKitBuy(string productName)
	{
		// The bool returned by the Java Buy call is discarded, so callers get no success flag from
		// this method.
		FennefenStoreKit.AjcLib.CallStatic<bool>("Buy", new object[]
		{
			productName
		});
	}

	private static void _FennefenStoreKitFinishBuy(string transactionId)
	{
		FennefenStoreKit.AjcLib.CallStatic("FinishBuy", new object[]
		{
			transactionId
		});
	}

	private static void _FennefenStoreKitDestroy()
	{
	}

	/// <summary>
	/// Null until Setup runs, so any method that calls through it before then throws
	/// NullReferenceException.
	/// </summary>
	private static AndroidJavaClass AjcLib;

	private static string LK1 = "000000000000";

	private static string LK2 = "000000000000";

	private static string LK3 = "000000000000";

	private static string LK4 = "000000000000";

	/// <summary>
	/// XOR key passed to LKEncoder.Decrypt when LK1 to LK4 are decoded.
	/// </summary>
	private static string LK5 = "LK5_KEY_PLACEHOLDER";

	/// <summary>
	/// Value handed to the Java Setup call.
	/// </summary>
	private static string LK = "YOUR_BILLING_LICENSE_PUBLIC_KEY";
}
