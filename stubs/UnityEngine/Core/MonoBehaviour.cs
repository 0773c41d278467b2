// Stand-in for Unity's UnityEngine.MonoBehaviour: the base of game scripts, with coroutines and delayed Invoke.
using System;
using System.Collections;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return CoroutineRunner.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            object result = Messages.CallForCoroutine(this, methodName, value);
            IEnumerator routine = result as IEnumerator;
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return CoroutineRunner.Start(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            CoroutineRunner.StopRoutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            CoroutineRunner.Stop(this, routine);
        }

        public void StopCoroutine(string methodName)
        {
            CoroutineRunner.StopNamed(this, methodName);
        }

        public void StopAllCoroutines()
        {
            CoroutineRunner.StopAll(this);
        }

        public void Invoke(string methodName, float time)
        {
            CoroutineRunner.AddInvoke(this, methodName, time);
        }

        public void CancelInvoke()
        {
            CoroutineRunner.CancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            CoroutineRunner.CancelInvoke(this, methodName);
        }
    }
}
