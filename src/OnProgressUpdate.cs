/*
 * Registers itself once with the scene manager's progress and stage lists, then fires InvokeEvent
 * and Vector3Event with Vector when the manager reports a matching stage and progress. An entry
 * with Progress 0 fires on entering its stage, because OnStageChange handles that case.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class OnProgressUpdate : MonoBehaviour, IUpdateProgress, IStageChange
{
    public int Progress;

    public StageType Stage;

    public float Delay;

    public BaseSceneManager SceneManager;
    
    [Header("OnProgressMatch")]
    public UnityEvent InvokeEvent;

    public Vector3 Vector;
    
    public Vector3Event Vector3Event;
    
    private void Awake()
    {
        // The Contains checks keep the same component from being added twice.
        var progressList = SceneManager.UpdateProgressList;
        
        if (!progressList.Contains(this))
        {
            progressList.Add(this);
        }
        
        var stateList = SceneManager.StageChangeList;
        
        if (!stateList.Contains(this))
        {
            stateList.Add(this);
        }
    }

    public void OnUpdateProgress(StageType currentStage, int progress)
    {
        // Both the stage and the exact progress must match; progress beyond the target does not
        // fire.
        if(currentStage == Stage && progress == Progress)
        {
            Invoke();
        }
    }

    public void OnStageChange(StageType stage)
    {
        if (stage == Stage && Progress == 0)
        {
            Invoke();
        }
    }

    private void Invoke()
    {
        // Without a delay both events fire immediately within this call; otherwise a coroutine
        // first waits Delay seconds.
        if (Delay > 0)
        {
            StartCoroutine(StartInvokeEvent());
        }
        else
        {
            InvokeEvent.Invoke();
            
            Vector3Event.Invoke(Vector);
        }
    }

    private IEnumerator StartInvokeEvent()
    {
        yield return new WaitForSeconds(Delay);
        
        InvokeEvent.Invoke();
        
        Vector3Event.Invoke(Vector);
    }
}
