/*
 * Holds the server environment as static state. setEnv takes one of the ENV_ codes and fills in
 * the host, the HTTP port and the HTTPS port, and the getters return them for building URLs.
 * setEnv has to run before any request, because until then the host is null and both ports are 0.
 */
using UnityEngine;
using Tools;


namespace Network
{
	public class NetworkCommon
	{

		//-----------------------------------------------
		public const int ENV_DEVELOP      = 1;					// 開発環境(内部DEV)
		public const int ENV_QC           = 2;					// 品質保証
		public const int ENV_STG          = 3;					// ステージング
		public const int ENV_PROD         = 4;					// 本番
		public const int ENV_CERT         = 5;					// 本番(準拠性確認機関用)
		public const int ENV_QCAUTO       = 6;					// 品質保証(自動実行テスト用)
		
		/// <summary>
		/// 0 matches no ENV_ constant, so getEnv returns 0 until setEnv runs.
		/// </summary>
		private static int   mEnv  = 0;
		private static string mHost;
		private static int   mHttpPort  = 0;
		private static int   mHttpsPort = 0;

		//-----------------------------------------------
		public static void setEnv(int env)
		{
			mEnv = env;
			// A code outside 1–6 still updates mEnv, but the host and ports keep their previous
			// values.
			switch (mEnv) {
			case ENV_DEVELOP:
				mHost      = "debug.api.example";
				mHttpPort  = 80;
				mHttpsPort = 1443;
				break;
			case ENV_QC:
				mHost      = "qa.api.example";
				mHttpPort  = 10180;
				mHttpsPort = 10543;
				break;
			case ENV_STG:
				mHost      = "stage.api.example";
				mHttpPort  = 10080;
				mHttpsPort = 10443;
				break;
			case ENV_PROD:
				mHost      = "api.example";
				mHttpPort  = 80;
				mHttpsPort = 443;
				break;
			case ENV_CERT:
				mHost      = "exam.api.example";
				mHttpPort  = 10280;
				mHttpsPort = 10643;
				break;
			case ENV_QCAUTO:
				mHost      = "autotest.api.example";
				mHttpPort  = 10080;
				mHttpsPort = 10443;
				break;
			}
		}

		public static string getHost()
		{
			return mHost;
		}

		public static int getEnv()
		{
			return mEnv;
		}

		public static int getHttpPort()
		{
			return mHttpPort;
		}

		public static int getHttpsPort()
		{
			return mHttpsPort;
		}
	}
}
