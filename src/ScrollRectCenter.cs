using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// On the scroll object above Viewport/Content: when a drag ends, centres the nearest item
/// (x = 282.5 - 230 * i) and sends SetChildIndex(i) upwards to the view.
/// </summary>
public class ScrollRectCenter : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    private Tween m_Tween;

    public void OnBeginDrag(PointerEventData eventData)
    {
        Stop();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Transform content = transform.Find("Viewport").Find("Content");
        int index = Mathf.Clamp(Mathf.RoundToInt((282.5f - content.localPosition.x) / 230f), 0, content.childCount - 1);
        m_Tween = content.DOLocalMoveX(282.5f - 230 * index, 0.2f).SetEase(Ease.OutQuad);
        gameObject.SendMessageUpwards("SetChildIndex", index);
    }

    /// <summary>Halts the snap so the caller's own move wins.</summary>
    public void Stop()
    {
        m_Tween.Kill();
        m_Tween = null;
    }
}
