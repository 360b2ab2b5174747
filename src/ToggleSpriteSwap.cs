/*
 * A Toggle that shows StateOnSprite while on and its starting sprite while off, and hands drag and
 * scroll events to the ScrollRect on itself or a parent, so a list can still be scrolled by
 * dragging over the toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ToggleSpriteSwap : Toggle, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
 {
    [SerializeField]
    public Sprite StateOnSprite;

    private Sprite _stateOffSprite;

    private ScrollRect MainScroll;

	protected override void Start()
	{
		base.Start();

        MainScroll = GetComponentInParent<ScrollRect>();
        // Whatever the image shows at start becomes the off sprite, even if the toggle starts on.
        _stateOffSprite = image.sprite;
        onValueChanged.AddListener(val => image.sprite = val ? StateOnSprite : _stateOffSprite);
	}

    public void OnBeginDrag(PointerEventData eventData)
    {
        MainScroll.OnBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        MainScroll.OnDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        MainScroll.OnEndDrag(eventData);
    }

    public void OnScroll(PointerEventData data)
    {
        MainScroll.OnScroll(data);
    }
}
