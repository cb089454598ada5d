// Stand-in for the Unity engine, not the engine: UnityEngine.EventSystems (the drag and drop interfaces).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : Behaviour { }

    public class PointerEventData
    {
        public PointerEventData() { }
    }

    public interface IEventSystemHandler { }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
