/// <summary>
/// System.ObjectBehaviour under the name that files without "using System;" write.
/// </summary>
public class ObjectBehaviour : System.ObjectBehaviour
{
}
