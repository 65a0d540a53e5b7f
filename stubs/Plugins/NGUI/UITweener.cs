// Stand-in for NGUI's UITweener: the base of the tweens. The scripts only name it as the argument of a tween-finished handler.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
}
