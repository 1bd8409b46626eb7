/*
 * Turns a sprite into a pressable button driven by InputMan and InputCamera. Update presses it
 * when the mouse goes down over its collider and releases it when the pointer leaves; releasing
 * over it sends messageName to targetObject. While pressed, it shows the down sprite, scales to
 * targetScale and can shift a child text mesh or its first child. buttonUp undoes these changes
 * using values saved in Start and buttonDown. In hold mode, the message fires on press and then
 * repeats while the button is held.
 */
using UnityEngine;

/// <summary>
/// A button which can send a message on a given button press.
/// Makes the button change sprites if it has two sprites, and makes it grow in size when pressed.
/// </summary>
public class SelranexButton : MonoBehaviour {

    public Sprite buttonDownSprite;
    public Sprite buttonUpSprite;

    public GameObject targetObject;

    public string messageName;

    /// <summary>
    /// This uniform scale is applied while the button is pressed; Start saves the original scale
    /// and release restores it.
    /// </summary>
    public float targetScale;

    protected SpriteRenderer _spriteRender;

    protected bool _buttonPressed;

    protected Vector3 _oldScale;

    public bool moveText;
    public Vector2 moveTextAmount;
    protected Vector3 _textNormalPos;
    protected Vector3 _textDownPos;
    public tk2dTextMesh _textToMove;

    public bool moveChild;
    public Vector2 moveChildAmount;
    protected Vector3 _childNormalPos;
    protected Vector3 _childDownPos;

    public bool allowHoldButton;
    public float buttonRepeatTime = .5f;
    protected float _buttonRepeatCounter;

    void Start () {
        _oldScale = transform.localScale;
        _spriteRender = GetComponent<SpriteRenderer>();

        // If there is no collider, a box collider is added, sized to this object's sprite or to
        // the first child sprite when this object has none.
        if(collider2D == null)
        {
            BoxCollider2D c = gameObject.AddComponent<BoxCollider2D>();

            if(_spriteRender == null)
            {
                Vector2 size = GetComponentInChildren<SpriteRenderer>().sprite.bounds.size;
                c.size = size;
            }
            else
            {
                Vector2 size = _spriteRender.sprite.bounds.size;
                c.size = size;
            }
        }

        if(_spriteRender != null)
        {
            // A missing up or down sprite defaults to the current sprite, so the swap shows no
            // visible change.
            if(buttonUpSprite == null)
            {
                buttonUpSprite = _spriteRender.sprite;
            }
            if(buttonDownSprite == null)
            {
                buttonDownSprite = _spriteRender.sprite;
            }
        }

        if(moveText)
        {
            _textToMove = GetComponentInChildren<tk2dTextMesh>();
            _textNormalPos = _textToMove.transform.localPosition;

            _textDownPos = _textNormalPos + (Vector3)moveTextAmount;
        }
    }

    void Update () {
        if(!_buttonPressed)
        {
            if(mouseDown() && mouseOver())
            {
                buttonDown();
            }
        }
        else
        {
            // Moving the pointer off the button releases it without a click, which cancels the
            // press.
            if(!mouseOver())
            {
                buttonUp();
            }
            else if(mouseUp())
            {
                buttonUp();
                // In hold mode the click already fired on press, so releasing sends nothing more.
                if(!allowHoldButton)
                {
                    buttonClicked();
                }
            }
            else if(allowHoldButton)
            {
                // With buttonRepeatTime 0.5, the message fires on press, again 2 seconds later
                // (the 4x delay set in buttonDown), and then every 0.5 seconds while held.
                _buttonRepeatCounter -= Time.deltaTime;
                if(_buttonRepeatCounter <= 0)
                {
                    buttonClicked();
                    _buttonRepeatCounter = buttonRepeatTime;
                }
            }
        }
    }

    public virtual void buttonDown()
    {
        _buttonPressed = true;

        if(moveText)
        {
            _textToMove.transform.localPosition = _textDownPos;
        }

        if(moveChild)
        {
            // Only the first child moves. Its rest position is saved here on each press and
            // restored by buttonUp.
            foreach(Transform child in this.transform)
            {
                _childNormalPos = child.localPosition;
                _childDownPos = child.localPosition + (Vector3)moveChildAmount;

                child.localPosition = _childDownPos;
                break;
            }
        }

        if(_spriteRender != null)
        {
            _spriteRender.sprite = buttonDownSprite;
        }
        transform.localScale = Vector3.one*targetScale;

        if(allowHoldButton)
        {
            buttonClicked();
            _buttonRepeatCounter = buttonRepeatTime * 4;
        }
    }

    public virtual void buttonUp()
    {
        _buttonPressed = false;

        if(moveText)
        {
            _textToMove.transform.localPosition = _textNormalPos;
        }

        if(moveChild)
        {
            foreach(Transform child in this.transform)
            {
                child.localPosition = _childNormalPos;
                break;
            }
        }

        if(_spriteRender != null)
        {
            _spriteRender.sprite = buttonUpSprite;
        }
        transform.localScale = _oldScale;
    }

    public virtual void buttonClicked()
    {
        if(targetObject != null)
        {
            targetObject.SendMessage(messageName);
        }
    }

    void OnDisable()
    {
        // Releasing on disable restores the sprite, scale and positions, so the button is not left
        // looking pressed.
        if(_buttonPressed)
        {
            buttonUp();
        }
    }

    protected bool mouseUp()
    {
        return InputMan.mouseUp;
    }

    protected bool mouseDown()
    {
        return InputMan.mouseDown;
    }

    protected bool mouseOver()
    {
		// Converts the screen mouse position through InputCamera.main and tests that point against
		// this object's 2D collider.
		Vector2 point = InputCamera.main.ScreenToWorldPoint(InputMan.mousePosition);
        return collider2D.OverlapPoint(point);
    }
}
