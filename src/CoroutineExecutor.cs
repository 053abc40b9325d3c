/*
 * Starts a coroutine on the shared singleton; Execute always returns null.
 */
using UnityEngine;
using System.Collections;

public class CoroutineExecutor : Singleton<CoroutineExecutor>
{

    public Object Execute(IEnumerator execMethod)
    {
        StartCoroutine(execMethod);
        return null;
    }
}
