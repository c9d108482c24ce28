/*
 * Sprite button for objects outside a Canvas. Each frame it polls the first touch, or the mouse
 * when there are no touches, converts the screen point to world space with the main camera and
 * tests it against the BoxCollider2D's bounds. A press inside marks the button and shows the
 * highlight sprite, and a release inside after such a press fires both events. Interactable gates
 * this polling and swaps between the default and disabled sprites.
 */
using UnityEngine;
using UnityEngine.Events;

public class NonCanvasButton : MonoBehaviour
{
    [SerializeField]
    private bool _interactable = false;
    public Sprite defaultSprite;
    public Sprite highlightSprite;
    public Sprite disableSprite;
    public BoxCollider2D bound;
    public UnityEvent onButtonPress;
    public UnityEvent onButtonRelease;

    private bool isTouchedIn = false;

    /// <summary>
    /// Setting this before Awake has cached the SpriteRenderer throws when there is a sprite to
    /// show; a missing sprite leaves the current one in place.
    /// </summary>
    public bool Interactable
    {
        get { return _interactable; }
        set
        {
            _interactable = value;
            if (_interactable)
            {
                if (defaultSprite)
                    sprite.sprite = defaultSprite;
            }
            else
            {
                if (disableSprite)
                    sprite.sprite = disableSprite;
            }
        }
    }

    private SpriteRenderer sprite;
	void Awake()
    {
        sprite = GetComponent<SpriteRenderer>();
        // Falls back to the renderer's scene sprite, so the release and enable paths have
        // something to restore.
        if (defaultSprite == null)
            if (sprite.sprite != null)
                defaultSprite = sprite.sprite;
        Interactable = _interactable;
    }
	void Update ()
    {
        if (!Interactable) return;
        
        // Mouse input is checked only when there are no touches, and only touch 0 is followed.
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
                // The cast to Vector2 drops z, so the containment test is done at z = 0.
                if (bound.bounds.Contains((Vector2)GetWorldPosition(touch.position)))
                {
                    OnTouchPressed();
                }    
            }
            else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                // Lifting the touch anywhere restores the default sprite; the press fires only if it
                // also began inside this button.
                sprite.sprite = defaultSprite;
                if (bound.bounds.Contains((Vector2)GetWorldPosition(touch.position)) && isTouchedIn)
                {
                    OnTouchRelease();                    
                }
                isTouchedIn = false;
            }
        }
        else if (Input.GetMouseButtonDown(0))
        {
            if (bound.bounds.Contains((Vector2)GetWorldPosition (Input.mousePosition)))
            {
		        OnTouchPressed();			  			   
            }
	    }
		else if (Input.GetMouseButtonUp(0))
		{
		    sprite.sprite = defaultSprite;
		    if (bound.bounds.Contains((Vector2)GetWorldPosition(Input.mousePosition)) && isTouchedIn)
            {
		        OnTouchRelease();			  		
            }
            isTouchedIn = false;
		}		
	}

    public void OnTouchPressed()
    {
        if (highlightSprite)
        {
            sprite.sprite = highlightSprite;
        }
        isTouchedIn = true;
    }

    /// <summary>
    /// Fires onButtonPress, then onButtonRelease. Calling it directly skips both the Interactable
    /// and the bounds checks.
    /// </summary>
    public void OnTouchRelease()
    {
        sprite.sprite = defaultSprite;
        onButtonPress.Invoke();
        onButtonRelease.Invoke();
    }

    public void Hello()
    {
        Debug.Log("Hello");
    }

    Vector3 GetWorldPosition(Vector3 position)
    {
        return Camera.main.ScreenToWorldPoint(position);
    }
}
