// Stand-in for Unity's coroutine and yield types (Coroutine, YieldInstruction, WaitForSeconds,
// WaitForSecondsRealtime, WaitUntil, WaitForEndOfFrame, CustomYieldInstruction, AsyncOperation).
// EngineHost runs them each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _routine;
        internal object _current;
        internal bool _finished;
        internal int _yieldFrame, _endOfFrame = -1;
        internal float _resumeAt;
        internal readonly List<Coroutine> _waiters = new List<Coroutine>();

        internal Coroutine() { }

        // Whether a yielded value lets the coroutine go on in this frame's coroutine pass.
        internal bool Ready()
        {
            switch (_current)
            {
                case WaitForSeconds _: return Time.time >= _resumeAt;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                case Coroutine inner: return inner._finished;
                case WaitForEndOfFrame _: return false;
                default: return true;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;
        public WaitForSecondsRealtime(float time) { _until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < _until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// The host completes a load without reading allowSceneActivation, unlike Unity, where
        /// false holds the load back from activating.
        /// </summary>
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
