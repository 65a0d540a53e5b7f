using UnityEngine;

/// <summary>
/// The motions a character can take along a sketched path or from a gesture: for each motion its
/// animation clip, its type, its speed and the colour of its strip, and the play time of a
/// section.
///
/// Clips the characters' Animation must hold (the host gives the prefabs these names):
/// - Alice (prefab 1, TbAlice): "idle", "walk", "run", "jump", "dance", "shaketail", and the jump
///   chain "jump_ready", "jump_run", "jump_landing" (SetJumpState). Her input jump and crouch
///   also read "jump" and "bend" by name.
/// - NPCs given int motions (SetAnimation(int), tutorial rabbit sections): "idle", "walk", "run",
///   "jump"; TbRacingPlayerMove's motion 5 is "walk".
/// </summary>
public static class TbMotionInfo
{
	/// <summary>
	/// Values fixed by callers: 0 is the rest pose ("idle"), 5 the walk that follows a fall
	/// (TbRacingPlayerMove, as TbCaucusPlayers plays "walk"), 7 the travelling motion of the
	/// play-mode path (TbTestInput key Z), and 11 IDLE, a path part with no motion yet
	/// (TbBasicMover.ConnectSketchObject's default). IDLE shows the rest clip, is laid out like a
	/// walk and is skipped when the path plays. Other numbers are not motions.
	/// </summary>
	public enum MotionIndex
	{
		STAND = 0,
		DANCE = 1,
		SHAKETAIL = 2,
		JUMP = 3,
		WALK = 5,
		RUN = 7,
		IDLE = 11
	}

	/// <summary>
	/// WALK moves along the path, JUMP runs the jump chain over the section, SPOT plays in place
	/// for the recorded time.
	/// </summary>
	public enum MotionType
	{
		WALK = 0,
		JUMP = 1,
		SPOT = 2
	}

	/// <summary>
	/// Stages of a path jump, indexing the names SetJumpState gives: take-off, the airborne part
	/// stretched over the section, and the landing.
	/// </summary>
	public enum JumpState
	{
		READY = 0,
		RUN = 1,
		RUMP = 2
	}

	/// <summary>
	/// The clip for a motion. Numbers that are not motions give the rest clip "idle".
	/// </summary>
	public static string GetMotionString(int iMotion)
	{
		switch ((MotionIndex)iMotion)
		{
		case MotionIndex.DANCE:
			return "dance";
		case MotionIndex.SHAKETAIL:
			return "shaketail";
		case MotionIndex.JUMP:
			return "jump";
		case MotionIndex.WALK:
			return "walk";
		case MotionIndex.RUN:
			return "run";
		default:
			// STAND and IDLE both stand still.
			return "idle";
		}
	}

	public static string GetMotionString(MotionIndex motion)
	{
		return GetMotionString((int)motion);
	}

	/// <summary>
	/// The motion for a clip or gesture name ("walk", "run", "jump", "dance", "shaketail", "idle").
	/// "idle" gives STAND; an unknown name gives IDLE, no motion.
	/// </summary>
	public static MotionIndex GetMotionIndex(string strMotion)
	{
		switch (strMotion)
		{
		case "idle":
			return MotionIndex.STAND;
		case "dance":
			return MotionIndex.DANCE;
		case "shaketail":
			return MotionIndex.SHAKETAIL;
		case "jump":
			return MotionIndex.JUMP;
		case "walk":
			return MotionIndex.WALK;
		case "run":
			return MotionIndex.RUN;
		default:
			return MotionIndex.IDLE;
		}
	}

	/// <summary>
	/// Returns a MotionType as int. Walk, run and IDLE are WALK and jump is JUMP whatever the flag.
	/// Dance and shaketail can be done either way: travelling along the path (WALK) when
	/// bMoveForward is set, in place (SPOT) otherwise. The rest pose and unknown numbers are SPOT.
	/// </summary>
	public static int GetMotionType(int iMotion, bool bMoveForward = false)
	{
		switch ((MotionIndex)iMotion)
		{
		case MotionIndex.WALK:
		case MotionIndex.RUN:
		case MotionIndex.IDLE:
			return (int)MotionType.WALK;
		case MotionIndex.JUMP:
			return (int)MotionType.JUMP;
		case MotionIndex.DANCE:
		case MotionIndex.SHAKETAIL:
			return bMoveForward ? (int)MotionType.WALK : (int)MotionType.SPOT;
		default:
			return (int)MotionType.SPOT;
		}
	}

	/// <summary>
	/// Path speed in units per second; never 0, since callers divide by it. Walk 1 and run 1.5 are
	/// the rates TbNPCharacter uses for the same clips; a jump travels at run speed.
	/// </summary>
	public static float GetMotionVelocity(int iMotion)
	{
		switch ((MotionIndex)iMotion)
		{
		case MotionIndex.RUN:
		case MotionIndex.JUMP:
			return 1.5f;
		default:
			return 1.0f;
		}
	}

	/// <summary>
	/// Speed by clip name, as waypoints name their motion. Unknown names give 1.
	/// </summary>
	public static float GetMotionVelocity(string strMotion)
	{
		return GetMotionVelocity((int)GetMotionIndex(strMotion));
	}

	/// <summary>
	/// Colour of a motion's strip on the path and bar on the timeline. IDLE is the light grey of an
	/// unassigned path. Pink and green are left to TbPickedSequenceMesh's blink.
	/// </summary>
	public static Color GetMotionColor(int iMotion)
	{
		switch ((MotionIndex)iMotion)
		{
		case MotionIndex.STAND:
			return Color.white;
		case MotionIndex.DANCE:
			return new Color(0.6f, 0.3f, 0.9f);
		case MotionIndex.SHAKETAIL:
			return new Color(1.0f, 0.85f, 0.2f);
		case MotionIndex.JUMP:
			return new Color(0.2f, 0.4f, 1.0f);
		case MotionIndex.WALK:
			return new Color(0.0f, 0.8f, 0.8f);
		case MotionIndex.RUN:
			return new Color(1.0f, 0.5f, 0.0f);
		default:
			return new Color(0.7f, 0.7f, 0.7f);
		}
	}

	/// <summary>
	/// Seconds a section takes when TbAlice plays it.
	/// - WALK: drawn points are 0.5 apart, so (End - Start) * 0.5 / Velocity; 20 points at 2 give
	///   5 s.
	/// - SPOT: Appendix, the recorded seconds.
	/// - JUMP: the airborne time, plus the take-off clip and the landing clip less 0.3 s when the
	///   mover's Animation holds them. Airborne is the walk rule, or in play mode the straight
	///   chord from the section's first to last path point over Velocity.
	/// The mover is read only for jumps and may be null.
	/// </summary>
	public static float GetSectionTime(TbSectionData sectionData, TbAlice mover)
	{
		float fVelocity = sectionData.Velocity;
		if (fVelocity <= 0.0f)
			fVelocity = GetMotionVelocity(sectionData.Motion);

		int iMotionType = GetMotionType(sectionData.Motion, sectionData.GestureEnd);
		if (iMotionType == (int)MotionType.SPOT)
			return sectionData.Appendix;

		float fTime = (sectionData.End - sectionData.Start) * 0.5f / fVelocity;
		if (iMotionType != (int)MotionType.JUMP || mover == null)
			return fTime;

		Vector3[] positions = mover.m_vPositionArray;
		if (TbWorldManager.WorldManager != null
		    && TbWorldManager.WorldManager.WorldState == TBWORLD_STATE.TWS_PLAY_MODE
		    && positions != null && sectionData.End < positions.Length - 2)
		{
			// Same points as TbAlice: the start of the window after the padding point, and the
			// end of the window at End.
			Vector3[] splineArray;
			Vector3 vFrom;
			Vector3 vTo;
			TbCalcSpline.SetSplineArray(out splineArray, positions, sectionData.Start + 1);
			TbCalcSpline.CalcBSpline(splineArray, out vFrom, 0.0f);
			TbCalcSpline.SetSplineArray(out splineArray, positions, sectionData.End);
			TbCalcSpline.CalcBSpline(splineArray, out vTo, 1.0f);
			fTime = (vTo - vFrom).magnitude / fVelocity;
		}

		string[] jumpStateName;
		SetJumpState(sectionData.Motion, out jumpStateName);
		Animation anim = mover.animation;
		if (anim != null)
		{
			AnimationState ready = anim[jumpStateName[(int)JumpState.READY]];
			AnimationState landing = anim[jumpStateName[(int)JumpState.RUMP]];
			if (ready != null)
				fTime += ready.length;
			if (landing != null)
				fTime += Mathf.Max(0.0f, landing.length - 0.3f);
		}
		return fTime;
	}

	/// <summary>
	/// The three clips of a path jump, indexed by JumpState: "jump_ready", "jump_run" and
	/// "jump_landing". A motion that is not a jump gets the same chain.
	/// </summary>
	public static void SetJumpState(int iMotion, out string[] jumpStateName)
	{
		string strJump = GetMotionString(MotionIndex.JUMP);
		if (GetMotionType(iMotion) == (int)MotionType.JUMP)
			strJump = GetMotionString(iMotion);

		jumpStateName = new string[3];
		jumpStateName[(int)JumpState.READY] = strJump + "_ready";
		jumpStateName[(int)JumpState.RUN] = strJump + "_run";
		jumpStateName[(int)JumpState.RUMP] = strJump + "_landing";
	}
}
