/*
 * Sows seeds on a plot while a dragged seed bag overlaps it. Touching a Dropzone trigger starts a
 * coroutine that shows the seed effect and adds frame time to that plot's SeedItem until
 * SeedDropTime is reached, then fires the plot's OnDropEvent. Leaving the current plot, or
 * touching another collider mid-sowing, cancels it through DeactivateSeeds. While sowing, the
 * drag's IsReturnOnFail is off so an ended drag does not revert the bag; the coroutine does that
 * at the end instead.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SeedBehaviour : MonoBehaviour
{
    public BoxCollider2D BoxCollider2D;
    public BaseSceneManager SceneManager;
    public DragBehaviour DragBehaviour;
    public GameObject DropSeeds;
    public AnimationCurveBehaviour AnimationCurveBehaviour;
    public float SeedDropTime = 1;
    public List<SeedItem> SeedItems = new List<SeedItem>();
    private GameObject _currentSeedItem;
    private bool _isSeedActive = false;
    private bool _isDrag = false;

    private void Awake()
    {
        DragBehaviour.OnBeginDragEvent.AddListener(OnBeginDrag);
        DragBehaviour.OnEndDragEvent.AddListener(OnEndDrag);
    }

    private void OnBeginDrag()
    {
        AnimationCurveBehaviour.StartAnimate();
        _isDrag = true;
    }

    private void OnEndDrag()
    {
        _isDrag = false;
        if (!DragBehaviour.IsReturnOnFail)
            return;

        AnimationCurveBehaviour.Revert();
    }

    public void ActivateSeeds(Dropzone dropzone)
    {
        if (_isSeedActive)
            return;

        _isSeedActive = true;

        // Progress is kept per plot, so leaving and re-entering a plot resumes from its stored
        // time instead of starting over.
        var seedItem = SeedItems.FirstOrDefault(x => x.Obj == dropzone.gameObject);
        if (seedItem == null)
        {
            seedItem = new SeedItem { Obj = dropzone.gameObject };
            SeedItems.Add(seedItem);
        }

        _currentSeedItem = dropzone.gameObject;

        StartCoroutine(_ActivateSeeds(dropzone, seedItem));
    }

    IEnumerator _ActivateSeeds(Dropzone dropzone, SeedItem item)
    {
        DragBehaviour.IsReturnOnFail = false;
        DropSeeds.gameObject.SetActive(true);
        GameManager.Instance.PlayFarmSound("SeedsSoundLong");
        // Time carries over from earlier partial visits: with SeedDropTime 1 and 0.4 already
        // stored, about 0.6 more seconds are needed. An item already at or past the limit skips
        // the loop and fires at once.
        while (item.Time < SeedDropTime)
        {
            item.Time += Time.deltaTime;
            yield return null;
        }

        DropSeeds.gameObject.SetActive(false);
        BoxCollider2D.enabled = true;
        _isSeedActive = false;


        // If the drag ended during sowing, the bag is sent back here, because OnEndDrag skipped
        // its own revert while IsReturnOnFail was off.
        if(!_isDrag)
        {
            AnimationCurveBehaviour.Revert();
            DragBehaviour.Return();
        }

        dropzone.OnDropEvent.Invoke();
        DragBehaviour.IsReturnOnFail = true;
    }

    public void DeactivateSeeds()
    {
        GameManager.Instance.StopSound(SoundType.Farm);
        _currentSeedItem = null;
        StopAllCoroutines();
        _isSeedActive = false;
        BoxCollider2D.enabled = true;
        DragBehaviour.IsReturnOnFail = true;
        DropSeeds.gameObject.SetActive(false);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (!_isDrag)
            return;

        // Touching any collider mid-sowing cancels the current sowing first.
        if (_isSeedActive)
            DeactivateSeeds();

        if (collision.CompareTag("Dropzone"))
        {
            StopAllCoroutines();
            ActivateSeeds(collision.GetComponent<Dropzone>());
        }
    }

    /// <summary>
    /// Restarts sowing while still overlapping a plot after a previous sowing was cancelled; a
    /// plot already sown is left alone.
    /// </summary>
    void OnTriggerStay2D(Collider2D collision)
    {
        if (!_isSeedActive)
            if (collision.CompareTag("Dropzone")
                && !SeedItems.Any(x => x.Obj == collision.gameObject && x.Time >= SeedDropTime))
            {
                StopAllCoroutines();
                ActivateSeeds(collision.GetComponent<Dropzone>());
            }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Dropzone"))
        {
            if (_currentSeedItem != collision.gameObject)
                return;

            DeactivateSeeds();
        }
    }
}

public class SeedItem
{
    public GameObject Obj;
    public float Time;
}
