/*
 * Spawns copies of Prefab as children at points drawn without repeat from a working copy of
 * Positions, each with an optional one-second particle effect. On enable the copy is refilled.
 * Unless IsSpawnManually is set, old children are destroyed and a coroutine spawns one item every
 * Delay seconds until Count is reached. In manual mode the caller calls SpawnNext.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ItemSpawner : MonoBehaviour
{
    public int Count = 1;
    public float Delay = 1;
    public GameObject Prefab;
    public GameObject SpawnParticles;
    public bool IsSpawnManually;
    public float OffsetZ = -3;
    public bool IsUseOffsetZ = true;
    private int _currentCount;
    public List<Vector3> Positions = new List<Vector3>();
    public List<Vector3> CurrentPositions;
    private Transform _transform;

  
    public void Awake()
    {
        if (!_transform)
        {
            _transform = GetComponent<Transform>();
        }
    }

    public void OnEnable()
    {
        if (!IsSpawnManually)
        {
            foreach (Transform item in _transform)
            {
                Destroy(item.gameObject);
            }
        }
        // A copy is made so that removals during spawning leave Positions whole for the next
        // enable.
        CurrentPositions = Positions.ToList();
        Activate();
    }
    public void Activate()
    {
        _currentCount = 0;
        if (!IsSpawnManually)
        {
            StartCoroutine(Spawn());
        }
    }
    public void Reset()
    {
        if (!_transform)
        {
            _transform = GetComponent<Transform>();
        }
        foreach (Transform item in _transform)
        {
            Destroy(item.gameObject);
        }
    }
    public void SpawnNext()
    {
        var randomPosition = _transform.position;
        if (CurrentPositions != null && CurrentPositions.Count > 0)
        {
            randomPosition = CurrentPositions[Random.Range(0, CurrentPositions.Count)];
            // Remove takes out the first equal vector, so duplicate entries can each be used once;
            // once the list is empty, the spawner's own position is used.
            CurrentPositions.Remove(randomPosition);
        }             
                
        if (IsUseOffsetZ)
        {
            randomPosition.z = OffsetZ;
        }

		if (SpawnParticles) {
			GameObject particles = Instantiate (SpawnParticles, randomPosition, Quaternion.identity, transform);
			Destroy (particles, 1);
		}

		GameObject go = Instantiate (Prefab, randomPosition, Quaternion.identity, transform);
		go.SetActive (true);

        _currentCount++;
    }

    private IEnumerator Spawn()
    {
        SpawnNext();
        yield return new WaitForSeconds(Delay);
        // The first item appears at once, so Count 3 with Delay 1 spawns at 0, 1 and 2 seconds; a
        // Count of 0 still spawns one.
        if (_currentCount < Count)
        {
            StartCoroutine(Spawn());
        }
    }
}
