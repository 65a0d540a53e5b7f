// Temporary placeholders (camera/physics/input part); deleted when that part lands.
namespace UnityEngine
{
	public static partial class Input { internal static void BeginFrame() { } internal static void SendMouseEvents() { } internal static void ResetState() { } }
	public static partial class Physics { internal static void Simulate(float dt) { } internal static void ResetState() { } }
	public static partial class Screen { internal static void ResetState() { } }
	public partial class Camera : Behaviour { internal static void ResetState() { } }
	public partial class Collider : Component { }
	public partial class Rigidbody : Component { }
}
