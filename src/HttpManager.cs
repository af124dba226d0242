/*
 * Reports whether the ApiRequester singleton is busy and whether the device has network
 * reachability, and restarts a coroutine on each reachability check.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Networking;
using System.Security.Cryptography;

public class HttpManager : Singleton<HttpManager>
{
    protected override void Initialize()
    {
    }

    public bool isWorking
    {
        get
        {
            return Drarivan.SingletonBehaviour<Drarivan.Networking.ApiRequester>.Instance.isWorking;
        }
    }


    public bool IsNetwork()
    {
        Debug.Log("NetWorkHealth:" + Application.internetReachability);
        // Only NotReachable counts as offline, so both carrier and local-area reachability return
        // true.
        bool bResult = Application.internetReachability != NetworkReachability.NotReachable;

        // Any running coroutine is stopped before a new one starts, so repeated calls keep at most
        // one running.
        if (testRoutine != null)
            StopCoroutine(testRoutine);
        testRoutine = StartCoroutine(test());

        return bResult;
    }

    private Coroutine testRoutine;

    IEnumerator test()
    {
        while (true)
        {
            yield return 10;
        }
    }       
}
