/*
 * Keeps a column of caught-fish icons under Transform and shows their count in CounterText. Add
 * instantiates the BoardShip prefab matching a FishType at the local origin. To shift the column,
 * items are reparented under PlaneTransform, Plane moves it by ItemSize, and OnMoveDone puts every
 * item back under Transform.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class FishListItem
{
    public BoardShip Item;
    public FishType Type;
}
public class FishList : MonoBehaviour
{
    public TextMesh CounterText;
    public List<BoardShip> Items;
    public List<FishListItem> FishItems;
    public Move Plane;
    public Transform Transform;
    public Transform PlaneTransform;
    public Transform FishPoint;
    public Transform FishFlipPoint;
    public float ItemSize = 0.2f;

    private void Awake()
    {
    }
    public void Clear()
    {
        Items.Clear();

        // PlaneTransform is skipped so it survives to carry later moves; its own children are
        // destroyed in the next loop and its offset is cleared.
        foreach (Transform child in Transform)
        {
            if (child != PlaneTransform)
            {
                Destroy(child.gameObject);
            }
        }
        foreach (Transform child in PlaneTransform)
        {
            Destroy(child.gameObject);
        }

        PlaneTransform.localPosition = Vector3.zero;

        UpdateCounterText();
    }
    public Vector3 GetFishPosition()
    {
        Vector3 returnVector = Transform.position;
        returnVector.z = returnVector.z - 1;
        return returnVector;
    }
    public void ActivateFishes()
    {
        foreach (var item in Items)
        {
            item.Activate();
        }
    }
    public void Add(FishType fishType)
    {
        // First throws if FishItems has no entry for fishType.
        var fish = Instantiate(FishItems.First(x => x.Type == fishType).Item,Transform);
        fish.transform.localPosition = Vector3.zero;
        fish.gameObject.SetActive(true);

        Items.Add(fish);
        UpdateCounterText();
    }
    public void Remove(BoardShip item)
    {
        MoveUp(item);
        UpdateCounterText();
    }
    public void MoveDown()
    {
        foreach (var item in Items)
        {
            item.Transform.SetParent(PlaneTransform);
        }

        Vector3 planePositionTarget = PlaneTransform.position;
        planePositionTarget.y = planePositionTarget.y - ItemSize;
        Plane.StartMove(planePositionTarget);
    }
    public void MoveUp(BoardShip itemTransform = null)
    {
        if (itemTransform != null)
        {
            // Only items ahead of itemTransform in Items are moved under PlaneTransform. The loop
            // breaks on the match, so items from that one onward stay where they are; e.g. with
            // [A, B, C] and B removed, only A rises by ItemSize.
            bool isPositionMatch = false;
            foreach (var item in Items)
            {
                if (item == itemTransform)
                {
                    isPositionMatch = true;
                }
                if (isPositionMatch) break;
                item.Transform.SetParent(PlaneTransform);
            }
            Items.Remove(itemTransform);
        }
        else
        {
            // With no item given, the whole column rises.
            foreach (var item in Items)
            {
                item.Transform.SetParent(PlaneTransform);
            }
        }

        Vector3 planePositionTarget = PlaneTransform.position;
        planePositionTarget.y = planePositionTarget.y + ItemSize;

        Plane.StartMove(planePositionTarget);
    }
    public void OnMoveDone()
    {
        foreach (var item in Items)
        {
            item.Transform.SetParent(Transform);
        }
    }
    private void UpdateCounterText()
    {
        CounterText.text = Items.Count.ToString();
    }
}
