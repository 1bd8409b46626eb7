/*
 * A heat gauge whose currentHeat is clamped to 0..maxHeat and drawn as a shader progress value.
 * Setting heat above maxHeat while it already sits at maxHeat calls loseGame. Update eases the
 * displayed progress toward heat/maxHeat at progressSpeed per second and shakes the gauge while it
 * moves or is full.
 */
using UnityEngine;

public class ThermoTile : MonoBehaviour
{
    public Renderer thermoRender;

    public float progressSpeed = 5f;

    protected float _currentProgress;
    protected float _currentHeat;
    public float maxHeat = 10f;
    protected Vector3 _startPos;
    public float shakeMagnitude = 0.0625f;

    protected float _heatProgress = .5f;
    public float heatProgress
    {
        get
        {
            return _heatProgress;
        }
        set
        {
            _heatProgress = value;
        }
    }

    public float currentHeat
    {
        get
        {
            return _currentHeat;
        }
        set
        {
            // A first overflow only fills the gauge; e.g. with maxHeat 10, going from 9 to 12 sets
            // heat to 10, and any later value above 10 then loses the game.
            if (value > maxHeat && _currentHeat == maxHeat)
            {
                MatchManager.instance.loseGame();
                _currentHeat = maxHeat;
            }
            else if (value > maxHeat)
            {
                _currentHeat = maxHeat;
            }
            else
            {
                _currentHeat = value;
            }
            // Negative values are raised to 0 after the other branches, so a drop below zero only
            // empties the gauge.
            if (_currentHeat < 0f) _currentHeat = 0f;
        }
    }

    public void Start()
    {
        _startPos = transform.localPosition;
    }

    void Update()
    {
        // A heatProgress value set from outside is overwritten here every frame by the ratio from
        // currentHeat.
        _heatProgress = _currentHeat / maxHeat;

        float priorProgress = _currentProgress;

        if (_currentProgress < _heatProgress)
        {
            _currentProgress = Mathf.Min(_currentProgress + progressSpeed * Time.deltaTime, _heatProgress);
        }
        else if (_currentProgress > _heatProgress)
        {
            _currentProgress = Mathf.Max(_currentProgress - progressSpeed * Time.deltaTime, _heatProgress);
        }

        // The gauge jitters by up to shakeMagnitude around its start position while the bar is
        // moving or sits exactly at full, and it rests at _startPos otherwise.
        if (priorProgress != _currentProgress || _currentProgress == 1f)
        {
            transform.localPosition = _startPos + Random.Range(-shakeMagnitude, shakeMagnitude) * Vector3.right + Random.Range(-shakeMagnitude, shakeMagnitude) * Vector3.up;
        }
        else
        {
            transform.localPosition = _startPos;
        }

        thermoRender.material.SetFloat("_Progress", _currentProgress);
    }
}
