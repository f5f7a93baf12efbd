namespace Network
{
	/// <summary>
	/// The server environments SceneResources can select. The values are NetworkCommon's ENV_*
	/// numbers, since SceneResources passes (int)env to NetworkCommon.setEnv.
	/// </summary>
	public enum WeldarenEnv
	{
		DEVELOP    = 1,		// ENV_DEVELOP 開発環境
		QC         = 2,		// ENV_QC 品質保証
		STAGING    = 3,		// ENV_STG ステージング
		PRODUCTION = 4,		// ENV_PROD 本番
		EXAM       = 5,		// ENV_CERT 本番(準拠性確認機関用)
		QCAUTO     = 6,		// ENV_QCAUTO 品質保証(自動実行テスト用)
	}
}
