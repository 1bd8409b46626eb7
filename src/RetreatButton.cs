/*
 * A retreat button that is charged with energy and triggers a full retreat from the match once
 * full. Each press either spends a full charge on fullRetreat, or moves as much match energy as
 * still fits into _retreatCharge and starts the enemy turn. Update redraws the label and eases a
 * fill bar toward charge divided by needed. Two effects share barSprite's colour: a one-off iTween
 * pulse whenever the charge rises, and a continuous sine glow while the bar is full and no one-off
 * pulse is running.
 */
using UnityEngine;

public class RetreatButton : MonoBehaviour
{
    public GameObject energySymbolPrefab;
    protected int _retreatCharge;
    public int neededRetreatCharge = 16;
    protected int _currentEnergy;
    protected int _lastEnergy;
    protected float _currentProgress;
    public float fillSpeed = 1f;

    //Bar color
    public tk2dTextMesh retreatButtonText;
    public SpriteRenderer barSprite;
    public Color gainEnergyColor;
    protected Color _frameStartColor;
    public float pulseTime = 0.5f;
    protected bool _pulsing;
    protected Color _pulseColor;
    protected float _omega;
    protected float _startHighEnergyPulseTime;
    protected bool _highEnergyPulsing;

    public void updateOurColor(Color color)
    {
        barSprite.color = color;
    }

    void Awake()
    {
        // The button exists only after retreat is unlocked; Destroy takes effect at the end of the
        // frame.
        if (!PersistentHubManager.instance.hasUnlockedRetreat)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        _frameStartColor = barSprite.color;
        // _omega makes one full sine cycle last pulseTime seconds; the default 0.5 gives 4π, about
        // 12.57 radians per second.
        _omega = 2f * Mathf.PI / pulseTime;
    }

    void Update()
    {
        if (_retreatCharge >= neededRetreatCharge)
        {
            retreatButtonText.text = "retreat";
        }
        else
        {
            retreatButtonText.text = string.Format("retreat:\n{0}/{1}", _retreatCharge, neededRetreatCharge);
        }
        retreatButtonText.Commit();

        int energy = 0;
        energy = _retreatCharge;
        // Comparing against last frame's charge starts one pulse on any increase; startPulse
        // ignores calls while a pulse is running.
        if (energy > _lastEnergy)
        {
            startPulse(gainEnergyColor);
        }
        _lastEnergy = energy;

        // E.g. a charge of 8 out of 16 gives a goal of 0.5, and the bar moves toward it by at most
        // fillSpeed × deltaTime per frame without overshooting.
        float goalProgress = (float)energy / neededRetreatCharge;
        if (_currentProgress < goalProgress)
        {
            _currentProgress = Mathf.Min(goalProgress, _currentProgress + Time.deltaTime * fillSpeed);
        }
        else if (_currentProgress > goalProgress)
        {
            _currentProgress = Mathf.Max(goalProgress, _currentProgress - Time.deltaTime * fillSpeed);
        }

        // The full-bar glow waits for any one-off pulse to end. It is timed with unscaledTime, so
        // its speed does not follow timeScale.
        if (energy >= neededRetreatCharge && !_pulsing)
        {
            if (!_highEnergyPulsing)
            {
                _startHighEnergyPulseTime = Time.unscaledTime;
                _highEnergyPulsing = true;
            }

            float timePassed = Time.unscaledTime - _startHighEnergyPulseTime;
            // The sine is shifted from -1..1 into 0..1 so it can blend between the frame colour
            // and gainEnergyColor.
            float modProgress = (Mathf.Sin(timePassed * _omega) + 1f) / 2f;
            updateOurColor(Color.Lerp(_frameStartColor, gainEnergyColor, modProgress));
        }
        else
        {
            _highEnergyPulsing = false;
            updateOurColor(_frameStartColor);
        }

        barSprite.material.SetFloat("_Progress", _currentProgress);
    }

    public void retreatButtonPressed()
    {
        // Presses are ignored unless the player can move and the match is in RUN_STATE.
        if (!MatchManager.instance.playerCanMove || MatchManager.instance.currentState != MatchManager.GameState.RUN_STATE)
        {
            return;
        }

        if (_retreatCharge >= neededRetreatCharge)
        {
            MatchManager.instance.playClickSound();
            MatchManager.instance.fullRetreat();
            // After a retreat the charge is reset, so the next retreat must be charged again from
            // zero.
            _retreatCharge = 0;
        }
        else
        {
            if (MatchManager.instance.energy <= 0)
            {
                MatchManager.instance.playNothingSound();
                return;
            }

            MatchManager.instance.playClickSound();

            // Only the energy still needed is taken; e.g. 10 energy with a charge of 12 out of 16
            // takes 4, leaving 6 energy and a full charge.
            int energyAmt = Mathf.Min(MatchManager.instance.energy, (neededRetreatCharge - _retreatCharge));
            MatchManager.instance.energy -= energyAmt;
            _retreatCharge += energyAmt;

            // One flying energy symbol is spawned per unit taken, starting near the energy text,
            // each delayed 0.2 seconds more than the last, so they reach this button in sequence.
            for (int i = 0; i < energyAmt; i++)
            {
                GameObject energyObject = Instantiate(energySymbolPrefab) as GameObject;
                energyObject.transform.position = new Vector3(MatchManager.instance.energyText.transform.position.x + 4f, MatchManager.instance.energyText.transform.position.y - 1.5f, energyObject.transform.position.z);
                FlySprite flyScript = energyObject.GetComponent<FlySprite>();
                flyScript.target = gameObject;
                flyScript.targetFunction = null;
                flyScript.delay += i * 0.2f;
            }

            // Charging ends the player's move by starting the enemy turn, while the full-retreat
            // branch does not call startEnemyTurn here.
            MatchManager.instance.startEnemyTurn();
        }
    }

    public void startPulse(Color color)
    {
        if (_pulsing)
        {
            return;
        }

        _pulsing = true;
        _pulseColor = color;
        // The pulse is two tweens of pulseTime/2 each: out to the colour, then pulseHalfway back
        // to the frame colour, after which finishPulse clears _pulsing. iTween calls these methods
        // by name, so renaming them breaks the chain.
        iTween.ValueTo(gameObject, iTween.Hash("from", _frameStartColor, "to", color, "time", pulseTime/2f, "onupdatetarget", gameObject, "onupdate", "updateOurColor", "oncompletetarget", gameObject, "oncomplete", "pulseHalfway"));
    }

    public void pulseHalfway()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", _pulseColor, "to", _frameStartColor, "time", pulseTime/2f, "onupdatetarget", gameObject, "onupdate", "updateOurColor", "oncompletetarget", gameObject, "oncomplete", "finishPulse"));
    }

    public void finishPulse()
    {
        updateOurColor(_frameStartColor);
        _pulsing = false;
    }
}
