/*
 * Serialized entry for StartEffectMap: which effector plays which effect, for how long, and
 * whether it loops or is forced.
 */
using UnityEngine;

[System.Serializable]
public class TbIllustEffectMap
{
	public TbIllustEffector EffectorObject;
	public ILLUST_EFFECT	Effect;
	public float			EffectDuration;
	public bool				Loop;
	public bool				ForceStart;
}
