//DATA
public class MenuGachaGachaSceneData : SingletonMonoBehaviour<MenuGachaGachaSceneData>
{
	public enum BeforeScene
	{
		TAB_CAMPAINGN = 0,
		TAB_GEM,
		TAB_FRIEND,
	}

	/// <summary>
	/// Static, so any code can read or set the previous tab without an instance.
	/// </summary>
	public static BeforeScene mBeforeScene{ get; set; }
	
	private MenuGachaGachaSceneData()
	{
		
	}
}
