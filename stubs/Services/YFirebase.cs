// Plain stand-in for the Firebase analytics service, which can't be reached here: nothing is sent.
using UnityEngine;

public static class YFirebase
{
    public static void Init()
    {
        Debug.Log("YFirebase: started; nothing is sent");
    }
}
