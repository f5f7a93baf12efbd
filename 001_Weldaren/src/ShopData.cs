/*
 * Keeps the shop's shared state in the static ShopData instance and drives the store-kit product
 * check. Init must run first; it creates the flags and empty lists. After the info list is filled,
 * setupFennefenStoreKit registers each product ID and copies the IDs into ProductList in the same
 * order. RequestCheckProduct then shows the loading dialog, clears earlier results and starts the
 * check. successCheckProduct or failedCheckProduct records the outcome, and callers poll
 * productCheck, which reports WAIT until one of them has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopData : MonoBehaviour {

    // ジェム所持制限
    public enum JemNum {
        MAX = 9999
    }

    /// <summary>
    /// Result of productCheck: WAIT while no outcome is recorded, OK when every listed product is
    /// enabled, and ERROR otherwise.
    /// </summary>
    public enum CheckStatus {
		WAIT = 0,
		OK,
		ERROR
	}

    /// <summary>
    /// Shop progress flags. Init sets all four to false; the product check here changes only
    /// IsProductInfoEarned and IsPurchaseSetuped.
    /// </summary>
    public class Flag {

        private bool isPurchaseSetuped;
        private bool isProductInfoEarned;
        private bool isProductDoing;
        private bool isTransaction;

        public Flag(){}

        public bool IsPurchaseSetuped
		{
			get { return isPurchaseSetuped; }
			set { isPurchaseSetuped = value; }
		}

		public bool IsProductInfoEarned
		{
			get { return isProductInfoEarned; }
			set { isProductInfoEarned = value; }
		}

        public bool IsProductDoing
        {
            get { return isProductDoing; }
            set { isProductDoing = value; }
        }

        public bool IsTransaction
        {
            get { return isTransaction; }
            set { isTransaction = value; }
        }

    }

    public class Info {

        private string product_id;
        private bool enable;
        private int price;
        private int gem_num;

        public Info(){}

        public string Product_id
        {
            get { return product_id; }
            set { product_id = value; }
        }

        public bool Enable
        {
            get { return enable; }
            set { enable = value; }
        }

        public int Price
        {
            get { return price; }
            set { price = value; }
        }

        public int Gem_num
        {
            get { return gem_num; }
            set { gem_num = value; }
        }
        
        // gem_num についてソート
        public static int Compare(Info a, Info b)
        {
           // Orders by ascending gem count for List.Sort: a with 50 gems against b with 100 gives
           // -50, so a sorts first.
           return a.gem_num - b.gem_num;
        }
    }


    public static ShopData data = null;

    /// <summary>
    /// Product IDs kept in the same order as info, so index i here and info[i] describe the same
    /// product.
    /// </summary>
    private List<string> productList;
    public List<string> ProductList
    {
        get { return productList; }
        set { productList = value; }
    }

    private int buyNum;    
    public int BuyNum
    {
        get { return buyNum; }
        set { buyNum = value; }
    }

    public Flag flag;
    public List<Info> info;

    /*
	 * Init
	 */
	public static void Init ()
	{
        data = new ShopData ();
        data.flag = new Flag();
        data.info = new List<Info> ();
        data.productList = new List<string> ();
        
        data.flag.IsPurchaseSetuped = false;
        data.flag.IsProductInfoEarned = false;
        data.flag.IsProductDoing = false;
        data.flag.IsTransaction = false;      
    }

    // 返却用 商品情報取得 
    public static string GetProductFromID(int payment_id){
        // payment_id is an index into info; an index at or past the end gives an empty string
        // here, and 0 in GetPriceFromID, instead of throwing.
        if (data.info.Count <= payment_id) return string.Empty;
        return data.info[payment_id].Product_id;
    }

    // 返却用 価格情報取得
    public static int GetPriceFromID(int payment_id){
        if (data.info.Count <= payment_id) return 0;
        return data.info[payment_id].Price;
    }

    // 情報取得リセット

    public static void ResetProductInfo(){    
        
        // Clearing the flag makes productCheck report WAIT again. Disabling every entry means a
        // later failed check leaves all of them unavailable.
        data.flag.IsProductInfoEarned = false;
        for (int i=0; i<data.info.Count;i++){
            data.info[i].Enable = false;
            data.info[i].Price = 0;
        }
    }


    // product性チェック実行
    public static void RequestCheckProduct(){

        if(data == null) {
            PaymentManager paymanager = (PaymentManager)GameObject.Find ("paymentObject").GetComponent (typeof(PaymentManager));
            paymanager.GetPaymentList ();
        }        

        // ローディング表示
        GameObject DialogPanel = GameObject.Find ("DialogPanel");	
        GameObject LoadingDialog = DialogPanel.transform.FindChild ("LoadingDialog").gameObject; 
        // The dialog is switched on only when it exists and is not already showing.
        if((LoadingDialog != null) && !LoadingDialog.activeSelf) LoadingDialog.SetActive(true);
        
        // 返却用 セットアップされたリストをチェック
        ResetProductInfo();
        FennefenStoreKit.RequestCheckProduct();

    }
    
    // 返却用 FennefenStoreKitセットアップ
    public static void setupFennefenStoreKit(){

        FennefenStoreKit.Setup (string.Empty, "paymentObject");
        data.ProductList.Clear ();
        foreach (var item in data.info) {
            data.productList.Add (item.Product_id);
            FennefenStoreKit.AddProduct (item.Product_id);
        }
    }


    // 返却用 
    public static CheckStatus productCheck() {

        if (data.flag.IsProductInfoEarned) {
            // Walks ProductList's indices over info, so an empty list skips the loop and passes.
            // After failedCheckProduct every entry is still disabled from ResetProductInfo, so any
            // listed product yields ERROR.
            for (int i =0; i < data.ProductList.Count; i++) {                
                if (!data.info [i].Enable) return CheckStatus.ERROR;    
            }
            data.flag.IsPurchaseSetuped = true;
            return CheckStatus.OK;            
        } else {
            return CheckStatus.WAIT;
        }
    }

    public static void successCheckProduct(){

        for (int i =0; i < data.productList.Count; i++) {

            // Relies on productList and info sharing the order set by setupFennefenStoreKit.
            data.info [i].Enable = FennefenStoreKit.IsProductEnable (data.productList [i]);
            data.info [i].Price = FennefenStoreKit.GetProductPrice (data.productList [i]);
        }
        data.flag.IsProductInfoEarned = true;
    }

    public static void failedCheckProduct(){
       
        // Marks the check finished without touching the entries, so productCheck turns this into
        // ERROR.
        data.flag.IsProductInfoEarned = true;
    }
}
