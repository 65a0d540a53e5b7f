// Temporary placeholders (application/network/prefs part); deleted when that part lands.
namespace UnityEngine
{
	public static partial class Application { internal static void ResetState() { } }
}
