/*
 * Runs tweens, tween group sets, active toggling, render-to-texture effects, the particle manager
 * and the observer, command and FSM samples frame by frame inside the test process. The last test
 * instead plays the tile tool through a whole game run. Views come from prefab JSON text through
 * Assets.LoadPrefab. Recorder wraps a shared log in a UnityEvent, so finish events are recorded in
 * the order they fire. Private reads non-public fields by reflection to check internal lists and
 * state. The frame counts fit about a sixtieth of a second per frame: 31 frames finish the
 * half-second Panel tween.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

/// <summary>Tweens, render-to-texture effects and the sample scripts, run frame by frame in process.</summary>
[Collection("UnityPlayer")]
public class EffectsTests
{
    /// <summary>
    /// Each child carries one tween whose fields are set by name. Fade waits half a second and then
    /// eases in, and Pulse ping-pongs twice, so the four tweens finish at different times.
    /// </summary>
    const string TweenView = @"{""name"": ""Tweens"", ""components"": [{""type"": ""RectTransform""}], ""children"": [
        {""name"": ""Fade"", ""components"": [{""type"": ""RectTransform""}, {""type"": ""UnityEngine.UI.Image""},
            {""type"": ""TweenAlphaUGUI"", ""fields"": {""from_"": 1, ""to_"": 0, ""duration_"": 1, ""delay_"": 0.5, ""easingType_"": ""easeInQuad""}}]},
        {""name"": ""Tint"", ""components"": [{""type"": ""RectTransform""}, {""type"": ""UnityEngine.UI.Image""},
            {""type"": ""TweenColorUGUI"", ""fields"": {""from_"": {""r"": 1, ""a"": 1}, ""to_"": {""b"": 1, ""a"": 1}, ""duration_"": 1}}]},
        {""name"": ""Panel"", ""components"": [{""type"": ""UnityEngine.CanvasGroup""}, {""type"": ""TweenAlphaCanvasUGUI"", ""fields"": {""from_"": 0, ""to_"": 1, ""duration_"": 0.5}}]},
        {""name"": ""Pulse"", ""components"": [{""type"": ""LeanTweenScale"", ""fields"": {""from_"": {""x"": 1, ""y"": 1, ""z"": 1}, ""to_"": {""x"": 2, ""y"": 2, ""z"": 2},
            ""duration_"": 0.5, ""loopType_"": ""pingPong"", ""repeat_"": 2}}]}]}";

    /// <summary>
    /// This builds a group of the given duration whose single child fades an alpha from 0 to 1 over
    /// the tween time.
    /// </summary>
    static string Group(string name, float duration, float tween) =>
        @"{""name"": """ + name + @""", ""components"": [{""type"": ""RectTransform""}, {""type"": ""UnityEngine.UI.Image""}, {""type"": ""TweenGroup"", ""fields"": {""duration_"": " + duration + @"}}],
          ""children"": [{""name"": ""Tween"", ""components"": [{""type"": ""TweenAlphaUGUI"", ""fields"": {""from_"": 0, ""to_"": 1, ""duration_"": " + tween + "}}]}]}";

    static GameObject View(string name, string json) { return UnityEngine.Object.Instantiate(Assets.LoadPrefab(name, json)); }

    static T Private<T>(object target, string field)
    {
        // If the field does not exist, GetField returns null and GetValue throws a
        // NullReferenceException.
        return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    static UnityEvent Recorder(List<string> log, string entry)
    {
        var e = new UnityEvent();
        e.AddListener(() => log.Add(entry));
        return e;
    }

    [Fact]
    public void TweensOnAViewPlayForTheirDurationWithEasingDelayAndRepeat()
    {
        UnityPlayer.Reset();
        var root = View("Tweens", TweenView);
        var done = new List<string>();
        // Each finish event is replaced by a recorder named after its object, so done lists
        // completions in order.
        foreach (var t in root.GetComponentsInChildren<TweenBase>()) t.finishEvent_ = Recorder(done, t.name);
        Image fade = root.transform.Find("Fade").GetComponent<Image>(), tint = root.transform.Find("Tint").GetComponent<Image>();
        CanvasGroup panel = root.transform.Find("Panel").GetComponent<CanvasGroup>();
        Transform pulse = root.transform.Find("Pulse");

        UnityPlayer.RunFrames(16);
        // After 16 frames the half-second Panel fade is about halfway, while Fade is still inside
        // its 0.5 second delay.
        Assert.Equal(0.5f, panel.alpha, 0.05f);
        Assert.Equal(1f, fade.color.a);
        UnityPlayer.RunFrames(15);
        Assert.Equal(new[] { "Panel" }, done);
        Assert.Equal(0.5f, tint.color.r, 0.05f);
        Assert.Equal(0.5f, tint.color.b, 0.05f);
        Assert.Equal(2f, pulse.localScale.x, 0.05f);
        UnityPlayer.RunFrames(30);
        // At about 1.02 seconds, Fade has run about 0.52 of its second, which eases in to about
        // 0.27, so its alpha is about 0.73.
        Assert.Equal(0.75f, fade.color.a, 0.05f);
        UnityPlayer.RunFrames(3);
        Assert.Equal(new[] { "Panel", "Pulse", "Tint" }, done.OrderBy(n => n));
        // Pulse rose to 2 over half a second and came back to 1 in the second half, finishing at
        // about one second together with Tint.
        Assert.Equal(1f, pulse.localScale.y, 0.001f);
        Assert.Equal(Color.blue, tint.color);
        UnityPlayer.RunFrames(32);
        Assert.Equal(0f, fade.color.a);
        Assert.Equal("Fade", done.Last());
    }

    (TweenGroupSet set, List<string> log) GroupSet()
    {
        // The set lists A, then C marked not sequential, then B, and play starts from A. C shares
        // A's start, B waits for A's one-second duration, and the timeout is 3 seconds.
        UnityPlayer.Reset();
        var log = new List<string>();
        TweenGroup a = View("A", Group("A", 1, 0.5f)).GetComponent<TweenGroup>(), b = View("B", Group("B", 1, 0.5f)).GetComponent<TweenGroup>(), c = View("C", Group("C", 1, 0.25f)).GetComponent<TweenGroup>();
        // Clones are named like "A(Clone)", so the first letter is logged.
        foreach (var g in new[] { a, b, c }) g.TweenArray[0].finishEvent_ = Recorder(log, g.name.Substring(0, 1));
        var set = new TweenGroupSet
        {
            groupList_ = { new TweenGroupElement { groupObject_ = a }, new TweenGroupElement { groupObject_ = c, isSequence_ = false }, new TweenGroupElement { groupObject_ = b } },
            timeoutDuration_ = 3f,
            groupFinishAction_ = Recorder(log, "finish"),
            groupTimeoutAction_ = Recorder(log, "timeout"),
        };
        set.StartGroupPlay(a);
        return (set, log);
    }

    [Fact]
    public void AGroupSetPlaysParallelGroupsAtOnceAndSequentialOnesAfterEachOthersDurationThenTimesOut()
    {
        var (set, log) = GroupSet();
        var times = new Dictionary<string, float>();
        // The first time each entry appears is recorded; the run stops at the timeout or after a
        // cap of 400.
        UnityPlayer.RunUntil(() => { foreach (var e in log) times.TryAdd(e, Time.time); return log.Contains("timeout"); }, 400);

        Assert.Equal(new[] { "C", "A", "B", "finish", "timeout" }, log);
        Assert.Equal(0.25f, times["C"], 0.05f);
        Assert.Equal(0.5f, times["A"], 0.05f);
        Assert.Equal(1.5f, times["B"], 0.05f);
        Assert.Equal(2f, times["finish"], 0.05f);
        // C finishes at 0.25 and A at 0.5, both from 0. B starts when A's one-second group ends
        // and fades by 1.5. The finish comes at 2, after B's own second, and the timeout at 3.
        Assert.Equal(3f, times["timeout"], 0.05f);
        // From index 1, the parallel C, the next sequential element is B at 2; past the end there
        // is none.
        Assert.Equal(2, set.FindNextSyncElementIndex(1));
        Assert.Equal(-1, set.FindNextSyncElementIndex(3));
    }

    [Fact]
    public void SkippingAGroupSetEndsEveryGroupInOrderWithinFrames()
    {
        var (set, log) = GroupSet();
        UnityPlayer.RunFrames(1);

        set.SkipGroupPlay();
        UnityPlayer.RunFrames(3);

        Assert.Equal(new[] { "A", "B", "C", "finish", "timeout" }, log.OrderBy(e => e));
        Assert.True(log.IndexOf("A") < log.IndexOf("B") && log.IndexOf("A") < log.IndexOf("finish"));
        // The Image on B's root ends fully opaque after the skip.
        Assert.Equal(1f, UnityPlayer.LiveObjects().First(g => g.name == "B(Clone)").GetComponent<Image>().color.a);
    }

    [Fact]
    public void AGroupSetPlayedAgainAfterASkipPlaysItsGroupsForTheirDuration()
    {
        var (set, log) = GroupSet();
        UnityPlayer.RunFrames(1);
        set.SkipGroupPlay();
        UnityPlayer.RunFrames(3);
        log.Clear();

        set.StartGroupPlay(set.groupList_[0].groupObject_);
        UnityPlayer.RunFrames(20);
        // After the replay, 20 frames finish only C's quarter-second fade, so the groups run for
        // their full time again rather than ending at once.
        Assert.Equal(new[] { "C" }, log);
        UnityPlayer.RunUntil(() => log.Contains("timeout"), 400);
        Assert.Equal(new[] { "C", "A", "B", "finish", "timeout" }, log);
    }

    [Fact]
    public void ActiveControlSwitchesObjectsOnAndBackAfterItsDuration()
    {
        UnityPlayer.Reset();
        GameObject shown = new GameObject("Shown"), kept = new GameObject("Kept"), hidden = new GameObject("Hidden");
        var control = new GameObject("Control").AddComponent<TweenActiveControl>();
        control.activeList_ = new List<ActiveToggleElement> { new ActiveToggleElement { gameObject_ = shown }, new ActiveToggleElement { gameObject_ = kept, endRevert_ = false } };
        control.deactiveList_ = new List<ActiveToggleElement> { new ActiveToggleElement { gameObject_ = hidden } };

        UnityPlayer.RunFrames(1);
        // One frame in, the objects in the active list are on and the one in the deactivate list
        // is off.
        Assert.Equal((true, true, false), (shown.activeSelf, kept.activeSelf, hidden.activeSelf));
        UnityPlayer.RunFrames(58);
        Assert.True(shown.activeSelf);
        UnityPlayer.RunFrames(3);
        // Near the one-second mark the switch reverts: Shown goes off, Hidden comes back on, and
        // Kept stays on because its endRevert_ is false.
        Assert.Equal((false, true, true), (shown.activeSelf, kept.activeSelf, hidden.activeSelf));
    }

    [Fact]
    public void ActiveControlRestartedOrDelayedWhilePausedSwitchesAndRevertsOnTime()
    {
        UnityPlayer.Reset();
        GameObject shown = new GameObject("Shown"), paused = new GameObject("Paused");
        var control = new GameObject("Control").AddComponent<TweenActiveControl>();
        control.activeList_ = new List<ActiveToggleElement> { new ActiveToggleElement { gameObject_ = shown } };
        control.deactiveList_ = new List<ActiveToggleElement>();
        UnityPlayer.RunFrames(30);
        // Restarting 30 frames in resets the timer, so Shown is still on 45 frames later and off
        // by 65.
        control.OnStart();
        UnityPlayer.RunFrames(45);
        Assert.True(shown.activeSelf);
        UnityPlayer.RunFrames(20);
        Assert.False(shown.activeSelf);

        var delayed = new GameObject("Delayed").AddComponent<TweenActiveControl>();
        delayed.activeList_ = new List<ActiveToggleElement> { new ActiveToggleElement { gameObject_ = paused } };
        delayed.deactiveList_ = new List<ActiveToggleElement>();
        (delayed.delay_, delayed.ignoreTimeScale_, Time.timeScale) = (0.5f, true, 0f);
        UnityPlayer.RunFrames(45);
        Time.timeScale = 1f;
        Assert.True(paused.activeSelf);
    }

    [Fact]
    public void RenderEffectsCreateTheirTexturesOnEnableAndFollowTheMainCamera()
    {
        UnityPlayer.Reset();
        var main = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var mirror = new GameObject("RTT Camera") { tag = "RTTCamera" }.AddComponent<Camera>();
        // The renderer is added before the effect so that the effect finds it, and the renderer's
        // material is returned to read the texture.
        Material Effect<T>(string name) where T : Component { var go = new GameObject(name); go.AddComponent<MeshRenderer>(); go.AddComponent<T>(); return go.GetComponent<Renderer>().sharedMaterial; }
        Material blur = Effect<RTTBlurObject>("Blur"), glow = Effect<RTTGlowObject>("Glow"), distort = Effect<RTTDistortObject>("Distort");

        var blurTexture = (RenderTexture)blur.GetTexture("_RenderTex");
        Assert.Same(blurTexture, UnityPlayer.LiveObjects().First(g => g.name == "Blur").GetComponent<RTTBlurObject>().RenderedTexture);
        Assert.Equal((128, 128, 16), (blurTexture.width, blurTexture.height, blurTexture.depth));
        var glowTexture = (RenderTexture)glow.GetTexture("_RenderTex");
        Assert.Equal((128, 4), (glowTexture.width, glowTexture.depth));
        var distortTexture = (RenderTexture)distort.GetTexture("_RenderTex");
        Assert.Equal((32, 32), (distortTexture.width, distortTexture.depth));
        // The distort texture becomes the target of the camera tagged RTTCamera.
        Assert.Same(distortTexture, mirror.targetTexture);

        main.transform.position = new Vector3(1, 2, 3);
        main.fieldOfView = 30f;
        main.orthographicSize = 7f;
        UnityPlayer.RunFrames(1);
        Assert.Equal(new Vector3(1, 2, 3), mirror.transform.position);
        // After one frame the RTT camera copies the main camera's position, field of view,
        // orthographic size and aspect.
        Assert.Equal((30f, 7f, main.aspect), (mirror.fieldOfView, mirror.orthographicSize, mirror.aspect));

        var blurObject = UnityPlayer.LiveObjects().First(g => g.name == "Blur");
        blurObject.SetActive(false);
        blurObject.SetActive(true);
        // Re-enabling creates a new texture, and the camera's target follows it.
        Assert.NotSame(blurTexture, blur.GetTexture("_RenderTex"));
        Assert.Same(blur.GetTexture("_RenderTex"), mirror.targetTexture);
    }

    [Fact]
    public void RenderEffectsDestroyTheTexturesTheyReplaceAndFollowTheMainCameraWithTheirRendererOff()
    {
        UnityPlayer.Reset();
        var main = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        new GameObject("RTT Camera") { tag = "RTTCamera" }.AddComponent<Camera>();
        var mirrors = new Dictionary<Type, Camera>();
        foreach (var type in new[] { typeof(RTTBlurObject), typeof(RTTGlowObject), typeof(RTTDistortObject) })
        {
            var on = new GameObject(type.Name);
            on.AddComponent<MeshRenderer>();
            on.AddComponent(type);
            var texture = on.GetComponent<Renderer>().sharedMaterial.GetTexture("_RenderTex");
            on.SetActive(false);
            on.SetActive(true);
            UnityPlayer.RunFrames(1);
            // The comparison uses Unity's overloaded equality, which treats a destroyed object as
            // null, so the replaced texture must be destroyed.
            Assert.True(texture == null, type.Name);

            var off = new GameObject(type.Name + " Off");
            // The object is made inactive before the effect is added, so OnEnable waits until the
            // private camera has been set by reflection.
            off.SetActive(false);
            off.AddComponent<MeshRenderer>().enabled = false;
            type.GetField("fractionCamera", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(off.AddComponent(type), mirrors[type] = new GameObject(type.Name + " Mirror").AddComponent<Camera>());
            off.SetActive(true);
        }

        main.transform.position = new Vector3(4, 5, 6);
        UnityPlayer.RunFrames(1);
        // Each effect whose renderer is off still moves its own camera to the main camera.
        Assert.All(mirrors.Values, m => Assert.Equal(new Vector3(4, 5, 6), m.transform.position));
    }

    [Fact]
    public void TheParticleManagerShowsABreakTemplateInPlaceAndLeavesNoTouchHandlerAfterAResetAndDestroy()
    {
        UnityPlayer.Reset();
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var mgr = View("ParticleMgr", System.IO.File.ReadAllText(System.IO.Path.Combine(Assets.Root, "AssetBundles", "particlemgr_bundle", "ParticleMgr.prefab.json"))).GetComponent<ParticleMgr>();
        UnityPlayer.RunFrames(1);
        mgr.StartParticleBreakAni(PARTICLE_STYLE.DISC_TAP, Vector3.one, false);
        // A DISC_TAP break turns on the template at index 2.
        Assert.True(mgr.particleObjects[2].activeSelf);

        mgr.Reset();
        mgr.StartParticleDownAni(Vector3.zero);
        UnityEngine.Object.Destroy(mgr.gameObject);
        UnityPlayer.RunFrames(1);
        // This reads EasyTouch's private static touch-start delegate; a null delegate counts as
        // having no handlers.
        var handlers = (Delegate)typeof(EasyTouch).GetField("On_TouchStart", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        // None of the remaining handlers may belong to the destroyed manager.
        Assert.DoesNotContain(handlers?.GetInvocationList() ?? new Delegate[0], d => ReferenceEquals(d.Target, mgr));
    }

    class Probe : IObserver
    {
        /// <summary>
        /// Every position passed to Notify is recorded in order.
        /// </summary>
        public readonly List<Vector2> Seen = new List<Vector2>();
        public void Notify(Vector2 vPos) { Seen.Add(vPos); }
    }

    [Fact]
    public void TheObserverSampleRegistersTwoObserversThatEachGetBothNotifications()
    {
        UnityPlayer.Reset();
        var go = new GameObject("SampleObserver");
        var subject = go.AddComponent<ConcreteSubject>();
        go.AddComponent<SampleObserver>().m_subject = subject;
        var probe = new Probe();
        subject.AddObserver(probe);

        UnityPlayer.RunFrames(1);

        var observers = Private<List<IObserver>>(subject, "_observerList");
        // The sample's start adds two ConcreteObservers beside the probe, and the probe receives
        // both notifications in order.
        Assert.Equal(3, observers.Count);
        Assert.Equal(2, observers.OfType<ConcreteObserver>().Count());
        Assert.Equal(new[] { new Vector2(1, 2), new Vector2(2, 3) }, probe.Seen);
        subject.RemoveObserver(probe);
        // The list read earlier is the subject's own list, so it shows the removal.
        Assert.Equal(2, observers.Count);
    }

    [Fact]
    public void TheCommandSampleLeavesItsDrawsInTheRedoList()
    {
        UnityPlayer.Reset();
        new GameObject("TestCommand").AddComponent<TestCommand>();

        UnityPlayer.RunFrames(1);

        var manager = MonoSingleton<CommandManager>.instance;
        Assert.Empty(Private<LinkedList<interfaceCommand>>(manager, "history"));
        // After one frame the history is empty and both draws are in the redo list.
        Assert.Equal(2, Private<LinkedList<interfaceCommand>>(manager, "redoList").Count);
        Assert.All(Private<LinkedList<interfaceCommand>>(manager, "redoList"), c => Assert.IsType<DrawCommand>(c));
    }

    class State : FSM_STATE
    {
        /// <summary>
        /// Each callback logs its state's name, so the order of enter, exit and execute can be
        /// checked.
        /// </summary>
        readonly string name; readonly List<string> log;
        public State(string name, List<string> log) { this.name = name; this.log = log; }
        public override void execute() { log.Add(name + " execute"); }
        public override void enter() { log.Add(name + " enter"); }
        public override void exit() { log.Add(name + " exit"); }
    }

    [Fact]
    public void TheFsmSampleCreatesItsMachineWhoseChangesExitThenEnterAndIgnoreTheSameState()
    {
        UnityPlayer.Reset();
        var sample = new GameObject("TestFSM").AddComponent<TestFSM>();
        UnityPlayer.RunFrames(1);
        var fsm = Private<InGameFSM>(sample, "ingameFSM");
        var log = new List<string>();
        State a = new State("a", log), b = new State("b", log);

        fsm.ChangeState(a);
        // Changing to the current state again logs nothing.
        fsm.ChangeState(a);
        fsm.ChangeState(b);
        // Update runs execute on the current state only.
        fsm.Update();

        Assert.Equal(new[] { "a enter", "a exit", "b enter", "b execute" }, log);
        Assert.Same(b, fsm.CurrentState);
    }

    [Fact]
    public void AnFsmLeftWithoutAStateRemembersThePreviousAndCannotUpdate()
    {
        var fsm = new InGameFSM();
        var log = new List<string>();
        var a = new State("a", log);
        // A new machine has no state, so Update throws.
        Assert.Throws<NullReferenceException>(() => fsm.Update());

        fsm.ChangeState(a);
        // Changing to null still exits a, and a is kept as the previous state in the base class's
        // private field.
        fsm.ChangeState(null);

        Assert.Equal(new[] { "a enter", "a exit" }, log);
        Assert.Null(fsm.CurrentState);
        Assert.Same(a, typeof(FSM<InGameFSM>).GetField("m_PreviousState", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(fsm));
        Assert.Throws<NullReferenceException>(() => fsm.Update());
    }
}

/// <summary>The tile editor tool, on the tile world, through the start as the README gives it.</summary>
public class TileToolTests
{
    [Fact]
    public void TheToolsButtonsPrintSaveRemoveAndLoadTheLayoutAndOpenTheTileList()
    {
        // Both the server and the game are disposed at the end of the test.
        using var server = new GameServer().Start();
        using var game = new Game(server.Url) { Scene = "TileTest" };

        // The script prints the layout, saves it, removes it, prints, loads, prints again and
        // opens the tile list before taking a screen dump.
        string output = game.Play("wait 0.5", "click ConfirmButton", "wait 3", "click print tile", "wait 0.1", "click save tile", "wait 0.1",
            "click remove tile", "wait 0.1", "click print tile", "wait 0.1", "click load tile", "wait 0.1", "click print tile", "wait 0.1",
            "click open tiles", "wait 0.1", "screen");

        // The output is split at each print click, and each piece is cut at the next "> " prompt.
        // Skip(1) drops the text before the first print.
        string[] prints = output.Split("> click print tile").Skip(1).Select(p => p.Substring(0, p.IndexOf("> "))).ToArray();
        // Carriage returns are removed, so the check holds with either line ending.
        Assert.Contains("uid : \n1\n2\n3\n4\n5\nzone id : \n200\n", prints[0].Replace("\r", ""));
        Assert.Contains("uid : \nzone id : \nid : \nx : \ny : \n", prints[1].Replace("\r", ""));
        // After the load, the printout matches the one taken before the save, and the removal in
        // between left only empty headings.
        Assert.Equal(prints[0], prints[2]);
        Assert.Contains("[tile_tree] (gui button)", output);
        // The saved layout is found through the ObjectTileInfoEdit entry in the game's PlayerPrefs
        // file.
        Assert.Contains("ObjectTileInfoEdit", System.IO.File.ReadAllText(System.IO.Path.Combine(game.DataDir, "PlayerPrefs.json")));
    }
}
