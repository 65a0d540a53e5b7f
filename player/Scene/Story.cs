// The parts of the 3D pages' story events and touchable props, used by PageN.cs. A story event is a child of
// the page root named "StoryMove_start", "StoryMove", "StoryMove_sub1".."_sub4" or "StoryMove_end", inactive until
// TbPage.SetEvent activates it, holding a TbTalkingController (it finds the page as its parent), a
// TbCameraSceneControl and TbNPCStartPoint children (unrotated, unscaled: their control points' local positions are
// used as positions under the character's root, which SetEvent puts on the start point). Each start point's chain of
// TbNPCControlPoint children starts with a stand point (so the first point is played where the character appears);
// every point has a non-null m_strText, its camera mode (1 follow, 2 move to m_cameraTrans, 3 turn to a target,
// 4 keep, 5 stop, 6 move while turning to a target) and, with a line of text, its voice clip. Story objects of a
// scripted object (TbObjectControl) hold its TbObjectWayPoints as direct children. Triggers that start the next
// event are BoxColliders tagged "EventTrigger" named after the event, kept under the page's scene so that
// SetEvent's FindChild on the root finds the story object, not the trigger. A page's own TbCameraSceneControl (on
// "Scene_0N", the first child) takes the camera onto the page when the 3D part starts.
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public sealed partial class SceneBuilder
	{
		/// <summary>A story event of the page, inactive until SetEvent.</summary>
		private static GameObject StoryEvent(GameObject page, string name)
		{
			GameObject story = Child(page, name, typeof(TbTalkingController), typeof(TbCameraSceneControl));
			story.SetActive(false);
			return story;
		}

		/// <summary>A start point of character index, which starts its chain fStartTime seconds after the event.</summary>
		private static TbNPCStartPoint StartPoint(GameObject story, string name, int character, Vector3 position, float fStartTime)
		{
			TbNPCStartPoint start = Child(story, name, position, typeof(TbNPCStartPoint)).GetComponent<TbNPCStartPoint>();
			start.m_iCharacterID = character;
			start.m_fStartTime = fStartTime;
			return start;
		}

		/// <summary>
		/// Appends a control point to the start point's chain: a stand point (walkTo null) where the character plays
		/// its motion for fTime seconds, or a walk to walkTo (local to the start point) over fTime. A line of text
		/// comes with a voice clip of voiceSeconds; an empty point ends the character's talk.
		/// </summary>
		private static TbNPCControlPoint Point(TbNPCStartPoint start, string name, string motion, float fTime, Vector3? walkTo = null,
			int camera = 4, string line = null, float voiceSeconds = 2f)
		{
			TbNPCControlPoint point = Child(start.gameObject, name, walkTo ?? Vector3.zero, typeof(TbNPCControlPoint)).GetComponent<TbNPCControlPoint>();
			point.m_strMotion = motion;
			point.m_fTime = fTime;
			point.m_bStand = walkTo == null;
			point.m_iCameraMode = camera;
			point.m_strText = new List<string>();
			point.m_additionalWaitWayPointList = new List<TbNPCControlPoint>();
			if (line != null)
			{
				point.m_strText.Add(line);
				point.m_script = Sound("voice_" + name, voiceSeconds);
			}
			if (start.m_head == null)
			{
				start.m_head = point;
			}
			else
			{
				TbNPCControlPoint last = start.m_head;
				while (last.m_next != null) last = last.m_next;
				last.m_next = point;
				// A stand point keeps the place of the point before it.
				if (point.m_bStand) point.transform.localPosition = last.transform.localPosition;
			}
			return point;
		}

		/// <summary>Camera mode 1: the camera follows the point's character from direction type (1 front, 2 behind, 3 left, 4 right).</summary>
		private static TbNPCControlPoint Follow(TbNPCControlPoint point, int type, float distance, float speed, float height)
		{
			point.m_iCameraMode = 1;
			point.m_iFollowType = type;
			point.m_fCameraDis = distance;
			point.m_fCameraSpeed = speed;
			point.m_fCameraHeight = height;
			return point;
		}

		/// <summary>A camera pose of the story event, for camera modes 2 and 6.</summary>
		private static Transform CameraPose(GameObject story, string name, Vector3 position, Vector3 euler)
		{
			Transform pose = Child(story, name, position).transform;
			pose.localRotation = Quaternion.Euler(euler);
			return pose;
		}

		/// <summary>A trigger that starts the story event of its name when Alice walks into it.</summary>
		private static GameObject EventTrigger(GameObject parent, string eventName, Vector3 position, Vector3 size)
		{
			GameObject trigger = Child(parent, eventName, position, typeof(BoxCollider));
			trigger.tag = "EventTrigger";
			BoxCollider box = trigger.GetComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = size;
			return trigger;
		}

		/// <summary>A scripted object: TbObjectControl moving obj to each of the points (world positions) in turn.</summary>
		private static TbObjectControl ObjectMove(GameObject story, string name, GameObject obj, params (string name, Vector3 position, float time, string sound)[] points)
		{
			TbObjectControl control = Child(story, name, typeof(TbObjectControl)).GetComponent<TbObjectControl>();
			control.m_goObj = obj;
			TbObjectWayPoint prev = null;
			foreach (var p in points)
			{
				TbObjectWayPoint point = Child(story, p.name, p.position, typeof(TbObjectWayPoint)).GetComponent<TbObjectWayPoint>();
				point.m_fTime = p.time;
				point.m_goGameObjectArry = new GameObject[0];
				if (p.sound != null) point.m_effectSound = Sound(p.sound, 1f);
				if (prev == null) control.m_head = point; else prev.m_next = point;
				prev = point;
			}
			return control;
		}

		/// <summary>
		/// A touchable prop (TbMediaArtObject) on a placeholder panel with a box collider: a tap prop sprays one of its
		/// particles with the matching sound and plays clip; a hold prop plays clip forward while held, with its sound.
		/// </summary>
		private static TbMediaArtObject MediaArt(GameObject parent, string name, Vector3 position, bool bTap, (string name, float length) clip,
			params string[] sounds)
		{
			GameObject go = Child(parent, name, position);
			Panel(go);
			go.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 1f);
			TbMediaArtObject prop = go.AddComponent<TbMediaArtObject>();
			prop.m_bEventOnTap = bTap;
			prop.m_bEventOnTouchDown = !bTap;
			prop.m_animeClip = AnimationClip.Blank(clip.name, clip.length);
			prop.m_soundClipArry = new AudioClip[sounds.Length];
			prop.m_particleArry = new ParticleSystem[bTap ? sounds.Length : 0];
			for (int i = 0; i < sounds.Length; i++)
			{
				prop.m_soundClipArry[i] = Sound(sounds[i], bTap ? 1f : 3f);
				if (!bTap) continue;
				GameObject particle = Child(go, name + "Particle" + i, typeof(ParticleSystem));
				particle.GetComponent<ParticleSystem>().loop = false;
				particle.SetActive(false);
				prop.m_particleArry[i] = particle.GetComponent<ParticleSystem>();
			}
			return prop;
		}
	}
}
