// Stand-in for the Unity engine's yield instructions and Coroutine handle (not the real engine): the Host frame loop resumes them.
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    // Waits this many seconds of scaled game time.
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, Fixed, EndOfFrame, Child, Www }

        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal bool nested;          // started by yielding an IEnumerator: stops with its parent
        internal Coroutine parent;     // the coroutine waiting for this one
        internal Coroutine child;      // the coroutine this one waits for
        internal Wait wait;
        internal int readyFrame;
        internal int readyFixed;
        internal double readyTime;
        internal WWW www;

        internal Coroutine() { }
    }
}
