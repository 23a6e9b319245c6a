// Stand-ins for the asset packages the scripts call: Loom (main-thread queue), LeanTween,
// EasyTween, HorizontalScrollSnap (UnityEngine.UI.Extensions), HedgehogTeam.EasyTouch and
// Prime31.TransitionKit. Only the members the scripts and the start call.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>Runs work on a worker thread, and hands work back to the frame loop.</summary>
public static class Loom
{
    private static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

    public static void QueueOnMainThread(Action action) { queue.Enqueue(action); }

    public static void RunAsync(Action action)
    {
        ThreadPool.QueueUserWorkItem(_ =>
        {
            try { action(); }
            catch (Exception e) { Debug.Log(e); }
        });
    }

    // Runs what was queued before this frame's turn; what those queue runs next frame.
    internal static void Drain()
    {
        Action action;
        for (int n = queue.Count; n > 0 && queue.TryDequeue(out action); n--)
        {
            try { action(); }
            catch (Exception e) { Debug.Log(e); }
        }
    }

    internal static void Clear() { queue.Clear(); }
}

public class LTDescr
{
    internal GameObject target;
    internal float end;
    internal Vector3? scaleTo;
    internal bool loop;
    internal Action onComplete;

    public LTDescr setLoopClamp() { loop = true; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
}

/// <summary>A tween sets its end value and calls its completion when its time has passed.</summary>
public static class LeanTween
{
    internal static readonly List<LTDescr> tweens = new List<LTDescr>();

    private static LTDescr Add(GameObject target, float time, Vector3? scaleTo)
    {
        var tween = new LTDescr { target = target, end = Time.time + time, scaleTo = scaleTo };
        tweens.Add(tween);
        return tween;
    }

    public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time) { return Add(gameObject, time, null); }
    public static LTDescr rotateY(GameObject gameObject, float to, float time) { return Add(gameObject, time, null); }
    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) { return Add(gameObject, time, to); }

    public static void cancel(GameObject gameObject) { tweens.RemoveAll(t => t.target == gameObject); }

    internal static void Step()
    {
        foreach (LTDescr tween in tweens.ToList())
        {
            // A tween whose object is gone, or that an earlier completion cancelled, ends unseen.
            if (tween.target == null || !tweens.Contains(tween))
            {
                tweens.Remove(tween);
                continue;
            }
            if (tween.loop || tween.end > Time.time) continue;
            tweens.Remove(tween);
            if (tween.scaleTo.HasValue) tween.target.transform.localScale = tween.scaleTo.Value;
            if (tween.onComplete == null) continue;
            try { tween.onComplete(); }
            catch (Exception e) { Debug.Log(e); }
        }
    }
}

/// <summary>Opens or closes its panel.</summary>
public class EasyTween : MonoBehaviour
{
    public GameObject panel;

    public void OpenCloseObjectAnimation() { panel.SetActive(!panel.activeSelf); }
}

namespace UnityEngine.UI.Extensions
{
    /// <summary>Its children are the pages.</summary>
    public class HorizontalScrollSnap : MonoBehaviour
    {
        public UnityEvent<int> OnSelectionPageChangedEvent = new UnityEvent<int>();
        public float transitionSpeed = 200f;
        public int CurrentPage { get; private set; }

        public void GoToScreen(int screenIndex)
        {
            CurrentPage = Math.Max(0, Math.Min(screenIndex, transform.childCount - 1));
            OnSelectionPageChangedEvent.Invoke(CurrentPage);
        }
    }
}

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public EasyTouch.SwipeDirection swipe;
    }

    public class EasyTouch : MonoBehaviour
    {
        public enum SwipeDirection { None, Left, Right }

        public delegate void SwipeEndHandler(Gesture gesture);

        public static event SwipeEndHandler On_SwipeEnd;

        /// <summary>What the touch screen raises at the end of a swipe.</summary>
        public static void RaiseSwipeEnd(Gesture gesture)
        {
            SwipeEndHandler handler = On_SwipeEnd;
            if (handler != null) handler(gesture);
        }
    }
}

namespace Prime31.TransitionKit
{
    public class DoorwayTransition
    {
        public int nextScene;
        public float duration, perspective, depth;
        public bool runEffectInReverse;
    }

    /// <summary>Plays no effect: it loads the transition's next scene.</summary>
    public class TransitionKit
    {
        public static readonly TransitionKit instance = new TransitionKit();

        public void transitionWithDelegate(DoorwayTransition transition)
        {
            SceneManager.LoadSceneAsync(transition.nextScene);
        }
    }
}
