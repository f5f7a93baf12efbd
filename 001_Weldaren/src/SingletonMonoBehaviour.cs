/// <summary>
/// System.SingletonMonoBehaviour under the name that files without "using System;" write; both names
/// share one instance.
/// </summary>
public abstract class SingletonMonoBehaviour<T> : System.SingletonMonoBehaviour<T> where T : System.SingletonMonoBehaviour<T>
{
}
