// Stand-in for Unity's uGUI namespace UnityEngine.UI. The game only names the namespace in a
// using directive (it draws its UI with NGUI), so one type is enough to keep the namespace in being.
namespace UnityEngine.UI
{
	public abstract class Graphic
	{
	}
}
