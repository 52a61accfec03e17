// Stand-in for ThreadNinja's Task, TaskState and Ninja: the routine's "background" parts run at once on the frame loop, its Unity parts as a coroutine.
using System;
using System.Collections;
using UnityEngine;

namespace CielaSpike
{
    public enum TaskState { Init, Running, Done, Error }

    public static class Ninja
    {
        public static readonly object JumpToUnity = new object();
        public static readonly object JumpBack = new object();
    }

    public class Task : IEnumerator
    {
        readonly IEnumerator m_Routine;
        bool m_InBackground = true;
        object m_Current;

        public Task(IEnumerator routine) { m_Routine = routine; }

        public TaskState State { get; private set; }
        public object Current => m_Current;

        // Runs background steps until the routine jumps to Unity or ends; in Unity mode each step is one coroutine step.
        public bool MoveNext()
        {
            if (State == TaskState.Done || State == TaskState.Error) return false;
            State = TaskState.Running;
            try
            {
                while (true)
                {
                    if (!m_Routine.MoveNext()) { State = TaskState.Done; m_Current = null; return false; }
                    var y = m_Routine.Current;
                    if (y == Ninja.JumpBack) { m_InBackground = true; continue; }
                    if (y == Ninja.JumpToUnity) { if (m_InBackground) { m_InBackground = false; m_Current = null; return true; } continue; }
                    if (m_InBackground) continue;
                    m_Current = y;
                    return true;
                }
            }
            catch (Exception e)
            {
                State = TaskState.Error;
                Debug.LogException(e);
                return false;
            }
        }

        public void Reset() => throw new NotSupportedException();

        public IEnumerator Wait()
        {
            while (State == TaskState.Init || State == TaskState.Running) yield return null;
        }
    }
}
