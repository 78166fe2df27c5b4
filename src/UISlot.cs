/*
 * Binds a UI slot to one player equipment or inventory position, given by Kind and Index, and
 * reads and writes items through Player. Clicking a quick potion slot uses the potion. Dragging
 * from a filled slot shows a ghost icon that follows the pointer, and dropping it on another slot
 * swaps the two items if the target accepts the dragged one. The drag state lives in static fields
 * shared by all slots, so only one drag is tracked at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Dungeon.Game;

/// <summary>
/// Слот экипировки/инвентаря с Drag & Drop и кликом-использованием для зелий.
/// Вешается на Button + Image в Canvas.
/// </summary>
public class UISlot : MonoBehaviour,
    IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler, IPointerClickHandler
{
    public SlotKind Kind;
    /// <summary>
    /// Index is only read for ring, quick potion and backpack slots.
    /// </summary>
    public int Index;

    // Призрак, следующий за курсором во время перетаскивания
    private static GameObject ghost;
    private static UISlot dragSrc;
    private static RectTransform canvasRT;

    // ===== Инициализация =====
    public void Init(SlotKind kind, int index)
    {
        Kind  = kind;
        Index = index;
    }

    public Item GetItem()
    {
        Player p = Player.Instance;
        if (p == null) return null;
        return Kind switch
        {
            SlotKind.Melee      => p.MeleeSlot,
            SlotKind.Ranged     => p.RangedSlot,
            SlotKind.Ring       => p.RingSlots[Index],
            SlotKind.QuickPotion => p.QuickPotions[Index],
            SlotKind.Backpack   => p.BackpackGrid[Index],
            _ => null
        };
    }

    public bool CanAccept(Item item)
    {
        if (item == null) return true;
        // Backpack slots accept any type; each equipment slot accepts only its matching item type.
        return Kind switch
        {
            SlotKind.Melee      => item.Type == ItemType.Melee,
            SlotKind.Ranged     => item.Type == ItemType.Ranged,
            SlotKind.Ring       => item.Type == ItemType.Ring,
            SlotKind.QuickPotion => item.Type == ItemType.Potion,
            SlotKind.Backpack   => true,
            _ => false
        };
    }

    // Взять предмет из слота (без callbacks — только данные)
    public Item TakeItem()
    {
        Item item = GetItem();
        if (item == null) return null;
        Player.Instance?.DirectClearSlot(Kind, Index);
        return item;
    }

    // Положить предмет в слот
    public void PutItem(Item item)
    {
        if (item == null) return;
        Player.Instance?.DirectSetSlot(Kind, Index, item);
    }

    // ===== Клик (зелья) =====
    public void OnPointerClick(PointerEventData data)
    {
        // A click that ends a drag is ignored, so a drop does not also use a potion.
        if (data.dragging) return;
        if (Kind == SlotKind.QuickPotion)
            Player.Instance?.UseQuickPotion(Index);
    }

    // ===== Перетаскивание =====
    public void OnBeginDrag(PointerEventData data)
    {
        // Clearing pointerDrag cancels the drag for an empty slot, so no drag or drop events
        // follow.
        if (GetItem() == null) { data.pointerDrag = null; return; }

        dragSrc = this;
        canvasRT = GetComponentInParent<Canvas>().GetComponent<RectTransform>();

        // Призрак
        ghost = new GameObject("Ghost", typeof(RectTransform));
        ghost.transform.SetParent(canvasRT, false);
        ghost.transform.SetAsLastSibling();
        ghost.GetComponent<RectTransform>().sizeDelta = new Vector2(54f, 54f);
        var img = ghost.AddComponent<Image>();

        // Если у слота есть дочерний Icon с спрайтом — копируем, иначе берём цвет
        var iconChild = transform.Find("Icon");
        var srcImg    = iconChild != null ? iconChild.GetComponent<Image>() : null;
        if (srcImg != null && srcImg.sprite != null)
        {
            img.sprite   = srcImg.sprite;
            img.color    = new Color(1f, 1f, 1f, 0.85f);
        }
        else
        {
            img.color = new Color(0.85f, 0.85f, 0.95f, 0.85f);
        }
        img.raycastTarget = false;

        // Полупрозрачность исходного слота
        var cg = gameObject.GetComponent<CanvasGroup>();
        if (cg == null) cg = gameObject.AddComponent<CanvasGroup>();
        cg.alpha = 0.4f;
        // Raycasts are off on the source here and on the ghost above. The pointer can then reach
        // the slot underneath, so OnDrop fires there.
        cg.blocksRaycasts = false;
    }

    public void OnDrag(PointerEventData data)
    {
        if (ghost == null) return;
        // A null camera fits a screen space overlay canvas.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            canvasRT, data.position, null, out Vector2 localPt);
        ghost.GetComponent<RectTransform>().anchoredPosition = localPt;
    }

    public void OnEndDrag(PointerEventData data)
    {
        if (ghost != null) Destroy(ghost);
        ghost = null;

        CanvasGroup cg = GetComponent<CanvasGroup>();
        // The CanvasGroup is removed after its values are restored, so the next drag adds a fresh
        // one.
        if (cg != null) { cg.alpha = 1f; cg.blocksRaycasts = true; Destroy(cg); }

        dragSrc = null;
    }

    // Цель дропа — этот слот
    public void OnDrop(PointerEventData data)
    {
        // dragSrc is still set here because the event system sends the drop to the target before
        // it sends the end of the drag to the source.
        if (dragSrc == null || dragSrc == this) return;

        // Both items are read first, and both slots are emptied before either is filled. A ring
        // dragged from a backpack cell onto a worn ring moves in, and the old ring goes back to
        // that cell. If a ring is dragged out of a ring slot onto a cell holding a potion, the
        // potion cannot enter the ring slot, so it is added to the backpack instead.
        Item fromItem = dragSrc.GetItem();
        Item toItem   = GetItem();

        // Проверяем совместимость
        if (!CanAccept(fromItem)) return;

        // Swap
        dragSrc.TakeItem();
        TakeItem();
        PutItem(fromItem);
        if (toItem != null)
        {
            if (dragSrc.CanAccept(toItem))
                dragSrc.PutItem(toItem);
            else
                Player.Instance?.AddToBackpack(toItem); // fallback
        }
    }
}
