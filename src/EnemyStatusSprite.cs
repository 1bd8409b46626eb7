/*
 * Copies a target sprite onto this object's child renderer each frame, sets an invincibility
 * shader value, and shakes shakeObj on request. shake starts a countdown, and Update moves
 * shakeObj's local x and y to random offsets within ±shakeMagnitude until the countdown runs out.
 * It then puts shakeObj back at its saved position.
 */
using UnityEngine;

public class EnemyStatusSprite : MonoBehaviour
{
    protected float _shakeCounter;
    public float shakeTime = .3f;
    public float shakeMagnitude = .125f;

    protected Vector3 _shakeStartPos;
    public Transform shakeObj;

    protected SpriteRenderer _spriteRender;

    public bool invincible;

    public SpriteRenderer targetRender;

    void Start ()
    {
        _spriteRender = GetComponentInChildren<SpriteRenderer>();
        if(invincible)
        {
            _spriteRender.material.SetFloat("_Invincible", 1);
        }
    }

    public void removeInvincibility()
    {
        _spriteRender.material.SetFloat("_Invincible", 0);
    }

    void Update ()
    {
        if(targetRender != null)
        {
            _spriteRender.sprite = targetRender.sprite;
        }

        if(_shakeCounter > 0)
        {
            _shakeCounter -= Time.deltaTime;
            shakeObj.localPosition = new Vector3
                (Random.Range(-shakeMagnitude, shakeMagnitude),
                 Random.Range(-shakeMagnitude, shakeMagnitude),
                 shakeObj.localPosition.z);

            if(_shakeCounter <= 0)
            {
                shakeObj.localPosition = _shakeStartPos;
            }
        }
    }

    public void shake(float time)
    {
        // The rest position is saved only when no shake is running, so calling again mid-shake
        // restarts the timer without saving a jittered position.
        if(_shakeCounter <= 0)
        {
            _shakeStartPos = shakeObj.localPosition;
        }
        _shakeCounter = time;
    }

    public void shake()
    {
        shake(shakeTime);
    }
}
