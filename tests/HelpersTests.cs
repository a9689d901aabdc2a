/*
 * Drives four scene helpers by hand: a camera-target timeline track fed through a playable graph
 * built in the test, the event hub's listener list, a rotation pivot, and the sample wheel's
 * keyboard-driven spin. Each test builds its objects with Make or plain GameObjects on the fresh
 * engine GameTest provides. It then steps time through Host or the mixer's own time and checks the
 * resulting state.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Xunit;

// Scene helpers outside the chapters: the camera-target timeline track, the event hub, the rotation pivot and the sample wheel.
public class HelpersTests : GameTest
{
    [Fact]
    public void CameraTargetClipAddsOrRemovesItsTargetWhenTheTimelinePassesItsStart()
    {
        ProCamera2D camera = Make<ProCamera2D>();
        Transform hero = new GameObject("hero").transform;
        Transform old = new GameObject("old").transform;
        camera.AddCameraTarget(old);
        PC2DAddOrRemoveCameraTargetTrack track = new PC2DAddOrRemoveCameraTargetTrack();
        TimelineClip add = track.CreateClip<PC2DAddOrRemoveCameraTargetClip>();
        // The add clip starts at 1 s and the remove clip at 2 s, so the camera should gain hero
        // after the first start and lose old after the second.
        add.start = 1;
        ((PC2DAddOrRemoveCameraTargetClip)add.asset).cameraTarget.defaultValue = hero;
        TimelineClip remove = track.CreateClip<PC2DAddOrRemoveCameraTargetClip>();
        remove.start = 2;
        ((PC2DAddOrRemoveCameraTargetClip)remove.asset).template.action = PC2DAddOrRemoveCameraTarget.Remove;
        ((PC2DAddOrRemoveCameraTargetClip)remove.asset).cameraTarget.defaultValue = old;

        // The engine's part: the track's mixer, each clip's playable as its input, graph start, then frames.
        GameObject director = new GameObject("director");
        PlayableGraph graph = PlayableGraph.Create();
        Playable mixer = track.CreatePlayable(graph, director);
        int port = 0;
        foreach (TimelineClip clip in track.GetClips())
        {
            // Each clip's input goes to the next mixer port in clip order, so port 0 is the add
            // clip and port 1 the remove clip.
            Playable input = ((PlayableAsset)clip.asset).CreatePlayable(graph, director);
            graph.Connect(input, 0, mixer, port++);
            ((ScriptPlayable<PC2DAddOrRemoveCameraTargetBehaviour>)input).GetBehaviour().OnGraphStart(input);
        }
        PC2DAddOrRemoveCameraTargetMixerBehaviour mix = ((ScriptPlayable<PC2DAddOrRemoveCameraTargetMixerBehaviour>)mixer).GetBehaviour();
        // Steps of 0.25 are exact in binary, so this loop ends on t = 1.0 exactly, and the test
        // expects the camera to still hold only old at that point.
        for (double t = 0; t <= 1.0; t += 0.25)
        {
            mixer.SetTime(t);
            mix.ProcessFrame(mixer, new FrameData(), null);
        }
        Assert.Single(camera.CameraTargets);
        // From 1.25 to 3.0 the time passes both starts: hero is added and old removed, leaving
        // hero as the single target.
        for (double t = 1.25; t <= 3.0; t += 0.25)
        {
            mixer.SetTime(t);
            mix.ProcessFrame(mixer, new FrameData(), null);
        }
        CameraTarget target = Assert.Single(camera.CameraTargets);
        Assert.Same(hero, target.TargetTransform);
    }

    [Fact]
    public void AnEventReachesEveryListenerWhenOneStopsListeningAsItRuns()
    {
        new GameObject("EventManager").AddComponent<MyEventManager>();
        int later = 0;
        MyEventManager.ListenHandler once = null;
        // once is declared before the lambda so the lambda can pass itself to StopListening; it
        // removes itself during the trigger, and the second listener must still run exactly once.
        once = () => MyEventManager.StopListening("Cover2Open", once);
        MyEventManager.StartListening("Cover2Open", once);
        MyEventManager.StartListening("Cover2Open", () => later++);
        MyEventManager.TriggerEvent("Cover2Open");
        Assert.Equal(1, later);
    }

    [Fact]
    public void RotationPivotTurnsAndCarriesItsTargetWithBothParentsRestored()
    {
        RotationPivot pivot = Make<RotationPivot>();
        Transform holder = new GameObject("holder").transform;
        Transform other = new GameObject("other").transform;
        holder.position = new Vector3(10, 0, 0);
        pivot.transform.SetParent(holder);
        // Pivot at (1,1) and target at (3,1): the target lies 2 units to the right, and a 90° turn
        // about z puts it 2 units above, at (1,3).
        pivot.transform.position = new Vector3(1, 1, 0);
        // The target hangs under a different parent than the pivot, so the asserts can tell that
        // both parents are put back after the turn.
        pivot.target.SetParent(other);
        pivot.target.position = new Vector3(3, 1, 0);

        pivot.SetRotation(Quaternion.Euler(0, 0, 90));
        Assert.Same(holder, pivot.transform.parent);
        Assert.Same(other, pivot.target.parent);
        Assert.True(pivot.transform.position == new Vector3(1, 1, 0));
        Assert.True(pivot.transform.rotation == Quaternion.Euler(0, 0, 90));
        Assert.True(pivot.target.position == new Vector3(1, 3, 0));
        Assert.True(pivot.target.rotation == Quaternion.Euler(0, 0, 90));
    }

    [Fact]
    public void ArrowKeysSpinTheExampleWheelAndFeedItsSpeedIntoTheMotionAmount()
    {
        ExampleWheelController wheel = Make<ExampleWheelController>();
        Rigidbody body = wheel.gameObject.AddComponent<Rigidbody>();
        wheel.acceleration = 5f;
        Host.SetKey(KeyCode.UpArrow, true);
        // The expected values fit a change of 5 per 1/60 s step: three steps give -15, and the
        // motion amount reads 0.15, a hundredth of the speed.
        Host.Run(3 / 60f);
        Assert.Equal(-15f, body.angularVelocity.x, 3);
        Assert.Equal(0.15f, wheel.motionVectorRenderer.material.GetFloat("_MotionAmount"), 3);

        // Another second at that rate would reach -315, so -100 is a cap, and the amount stops at
        // 0.25 rather than reaching 1.
        Host.Run(1f);
        Assert.Equal(-100f, body.angularVelocity.x, 3);
        Assert.Equal(0.25f, wheel.motionVectorRenderer.material.GetFloat("_MotionAmount"), 3);
        Host.SetKey(KeyCode.UpArrow, false);
        Host.SetKey(KeyCode.DownArrow, true);
        // Down arrow: 18 steps of 5 bring -100 back to -10, and the amount falls to 0.1, again a
        // hundredth of the speed.
        Host.Run(18 / 60f);
        Assert.Equal(-10f, body.angularVelocity.x, 3);
        Assert.Equal(0.1f, wheel.motionVectorRenderer.material.GetFloat("_MotionAmount"), 3);
    }
}
