// ReSharper disable once CheckNamespace

using System.Collections;
using UnityEngine;

namespace CielaSpike
{
    #region class ThreadNinjaMonoBehaviourExtensions

    public static class ThreadNinjaMonoBehaviourExtensions
    {
        /// <summary>
        /// Wraps the routine in a Task and passes that Task to StartCoroutine as its enumerator, so
        /// Unity steps the Task; the same Task is returned through the out parameter.
        /// </summary>
        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine, 
            out Task task)
        {
            task = new Task(routine);

            return behaviour.StartCoroutine(task);
        }

        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine)
        {
            Task task;

            // Delegates to the overload above and discards its Task.
            return behaviour.StartCoroutineAsync(routine, out task);
        }
    }

    #endregion
}
