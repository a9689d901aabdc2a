/*
 * Defines a Timeline track whose clips add or remove a ProCamera2D camera target when playback
 * crosses a clip's start. The track's mixer factory hands each clip asset its TimelineClip. Each
 * clip asset then builds a behaviour from its template, passing that clip on and resolving the
 * target Transform through the graph's resolver. Each frame, the mixer compares the previous root
 * time with the current one and, in play mode, applies each input's action once per forward
 * crossing of its start.
 */
using System;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

#region PlayableAsset

[System.Serializable]
public class PC2DAddOrRemoveCameraTargetClip : PlayableAsset, ITimelineClipAsset
{
	public PC2DAddOrRemoveCameraTargetBehaviour template = new PC2DAddOrRemoveCameraTargetBehaviour();
	public ExposedReference<Transform> cameraTarget;

	public ClipCaps clipCaps
	{
		// With no clip capabilities, these clips don't blend, loop or extrapolate.
		get { return ClipCaps.None; }
	}

	public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
	{
		// The clip and the resolved target are set on the behaviour held by the playable, not on
		// template.
		var playable = ScriptPlayable<PC2DAddOrRemoveCameraTargetBehaviour>.Create(graph, template);
		var clone = playable.GetBehaviour();
		clone.ClipReference = ClipReference;	
		
		clone.cameraTarget = cameraTarget.Resolve(graph.GetResolver());

		return playable;
	}

	public TimelineClip ClipReference { get; set; }
}

#endregion

#region PlayableBehaviour

[Serializable]
public class PC2DAddOrRemoveCameraTargetBehaviour : PlayableBehaviour
{
	public Transform cameraTarget;
	public PC2DAddOrRemoveCameraTarget action;

	public TimelineClip ClipReference { get; set; }

	public float ClipStartTime
	{
		// Depends on ClipReference, which CreatePlayable copies from the clip asset after the
		// track has assigned it.
		get { return (float)ClipReference.start; }
	}
		

    public override void OnGraphStart(Playable playable)
    {		
		// Labels the clip in the Timeline window by its action.
		ClipReference.displayName = (action == PC2DAddOrRemoveCameraTarget.Add) ? "Add Camera Target" : "Remove Camera Target";
		
		base.OnGraphStart(playable);
    }
}

#endregion

#region PlayableMixerBehaviour

public class PC2DAddOrRemoveCameraTargetMixerBehaviour : PlayableBehaviour
{
	private float _currentTime;
	public override void ProcessFrame(Playable playable, FrameData info, object playerData)
	{
		var inputCount = playable.GetInputCount ();

		// Uses the root playable's time rather than the input's local time, so it can be compared
		// with absolute clip start times.
		var time = (float)playable.GetGraph().GetRootPlayable(0).GetTime();

		for (int i = 0; i < inputCount; i++)
		{
			var inputPlayable = (ScriptPlayable<PC2DAddOrRemoveCameraTargetBehaviour>)playable.GetInput(i);
			var input = inputPlayable.GetBehaviour();

			// Fires only when the start lies in [previous time, current time); e.g. start 2.0,
			// previous 1.98, current 2.01. Scrubbing backwards or staying past the start doesn't
			// fire again, and edit-mode preview never changes targets.
			if (Application.isPlaying && _currentTime <= input.ClipStartTime && time > input.ClipStartTime)
			{	
				if(input.action == PC2DAddOrRemoveCameraTarget.Add)
					ProCamera2D.Instance.AddCameraTarget(input.cameraTarget);
				else
					ProCamera2D.Instance.RemoveCameraTarget(input.cameraTarget);
			}
		}

		// Saved for the next frame's crossing test; it starts at 0.
		_currentTime = time;
	}
}

#endregion

#region TrackAsset

[TrackColor(1f, 0f, .3403339f)]
[TrackClipType(typeof(PC2DAddOrRemoveCameraTargetClip))]
public class PC2DAddOrRemoveCameraTargetTrack : TrackAsset
{
	/// <summary>
	/// Gives every clip asset its TimelineClip, so behaviours can read the start time and set the
	/// display name.
	/// </summary>
	public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
	{
		foreach (var clip in GetClips()) 
		{
			var thisClip = clip.asset as PC2DAddOrRemoveCameraTargetClip;
			if (thisClip != null) 
			{
				thisClip.ClipReference = clip;
			}
		}

		return ScriptPlayable<PC2DAddOrRemoveCameraTargetMixerBehaviour>.Create(graph, inputCount);
	}
}

#endregion
