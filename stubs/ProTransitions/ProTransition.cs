// Stand-in for the ProTransitions plug-in: the screen-transition image effect on a camera. Nothing is
// drawn; a transition runs for its time (after its delay) on the frame loop, then calls its callback.
using System;
using System.Collections;
using UnityEngine;

namespace ProTransitions
{
    public enum TransitionType { PIXELART_SQUARE, FADE_RIGHTTOLEFT, FADE_LEFTTORIGHT }

    /// <summary>The effect component of a camera; it runs the camera's transitions.</summary>
    public class ProTransition : MonoBehaviour
    {
        public ProTransitions.TransitionType type;
        public bool transitionIn;
        public bool running;

        internal void Run(float time, TransitionType t, bool into, float delay, Action callback)
        {
            type = t;
            transitionIn = into;
            running = true;
            StartCoroutine(Wait(time + delay, callback));
        }

        IEnumerator Wait(float seconds, Action callback)
        {
            yield return new WaitForSeconds(seconds);
            running = false;
            if (callback != null) callback();
        }
    }
}

/// <summary>The plug-in's Camera extensions, in the global namespace as the callers use them.</summary>
public static class CameraTransitionExtensions
{
    public static void TransitionOut(this Camera camera, float time, ProTransitions.TransitionType type, float delay = 0f, Action callback = null)
    {
        Effect(camera).Run(time, type, false, delay, callback);
    }

    public static void TransitionIn(this Camera camera, float time, ProTransitions.TransitionType type, float delay = 0f, Action callback = null)
    {
        Effect(camera).Run(time, type, true, delay, callback);
    }

    static ProTransitions.ProTransition Effect(Camera camera)
    {
        return camera.GetComponent<ProTransitions.ProTransition>() ?? camera.gameObject.AddComponent<ProTransitions.ProTransition>();
    }
}
