/*
 * When this object wakes, it clones slotPrefab count times as its own children, names each clone
 * by its index, and passes the configured kind and that index to any UISlot on the clone.
 */
using UnityEngine;
using Dungeon.Game;

public class SlotSpawner : MonoBehaviour
{
    [SerializeField] private int count = 10;

    [SerializeField] private GameObject slotPrefab;

    [SerializeField] private SlotKind kind;

    private void Awake()
    {
        if (slotPrefab == null)
        {
            Debug.LogWarning("SlotSpawner на " + name + ": slotPrefab не назначен!");
            return;
        }

        for (int i = 0; i < count; i++)
        {
            var go = Instantiate(slotPrefab, transform);
            go.name = $"Slot_{i}";

            // Clones without a UISlot stay spawned but get no Init call.
            var slot = go.GetComponent<UISlot>();
            if (slot != null)
            {
                slot.Init(kind, i);
            }
        }
    }
}
