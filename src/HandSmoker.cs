/*
 * Lets a smoker drive bees away. While activated, touching a Bee-tagged collider that belongs to
 * one of the listed bees replays the smoke dissolve and flips the bee horizontally. It also stops
 * the bee's flying, moves it to its stored position and advances scene progress. Each bee counts
 * once, because it is removed from the list afterwards.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class HandSmoker : MonoBehaviour
{
    public BaseSceneManager SceneManager;
    public List<Reset> Bees;

    public Disolve Smoke;
    
    private List<Reset> _bees;
    private bool _isActive;

    private void Awake()
    {
        // This is the same list instance as Bees, not a copy, so removals below also shrink Bees.
        _bees = Bees;
    }

    public void Activate()
    {
        _isActive = true;
    }

    public void Deactivate()
    {
        _isActive = false;
    }


    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!_isActive)
        {
            return;
        }

        if (collision.CompareTag("Bee"))
        {
            var bee = _bees
                .FirstOrDefault(x => x.gameObject == collision.gameObject);

            if (bee == null)
            {
                return;
            }

            Smoke.ResetToDefault();
            GameManager.Instance.PlayFarmSound("ActiveSmoke");
            bee.Transform.localScale = new Vector3(bee.Transform.localScale.x * -1, bee.Transform.localScale.y, bee.Transform.localScale.z);
            bee.GetComponent<Fly>().Stop();
            bee.GetComponent<Move>().StartMove(bee.Position);
            SceneManager.UpdateProgress();
            _bees.Remove(bee);
            Smoke.gameObject.SetActive(true);
            Smoke.StartDisolve();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Bee"))
        {
        }
    }
}
