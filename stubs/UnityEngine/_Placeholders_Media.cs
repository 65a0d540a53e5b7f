// Temporary placeholders (animation/audio/rendering part); deleted when that part lands.
namespace UnityEngine
{
	public static partial class RenderSettings { internal static void ResetState() { } }
	public partial class Animation : Behaviour { internal static void Tick(float dt) { } internal static void ResetState() { } }
	public partial class AudioSource : Behaviour { internal static void Tick(float dt) { } internal static void ResetState() { } }
	public partial class Renderer : Component { }
	public partial class ParticleSystem : Component { }
}
