// Stand-in for the iTween asset: MoveTo and ValueTo tween over frames on a component added to the
// target, call onupdate with the value and oncomplete when done; Stop ends an object's tweens.
using UnityEngine;
using System.Collections;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only these three ease types exist here; iTween itself defines many more.
	/// </summary>
	public enum EaseType
	{
		linear,
		easeInSine,
		easeOutExpo
	}

	const float DEFAULT_TIME = 1f;
	const EaseType DEFAULT_EASE = EaseType.easeOutExpo;

	Hashtable _args;
	bool _isMove;
	bool _running;
	float _delayLeft;
	float _duration;
	float _elapsed;
	Vector3 _moveFrom;
	Vector3 _moveTo;
	object _valueFrom;
	object _valueTo;
	EaseType _ease;
	bool _ignoreTimeScale;
	bool _isLocal;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		// An odd trailing argument is dropped here, while iTween logs an error and returns null
		// for an odd count.
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		launch(target, args, true);
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		launch(target, args, false);
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
			tween.finish(false);
	}

	static void launch(GameObject target, Hashtable args, bool isMove)
	{
		iTween tween = target.AddComponent<iTween>();
		tween._args = args;
		tween._isMove = isMove;
		tween._delayLeft = args.Contains("delay") ? toFloat(args["delay"]) : 0f;
		tween._ignoreTimeScale = args.Contains("ignoretimescale") && (bool)args["ignoretimescale"];
		tween._isLocal = args.Contains("islocal") && (bool)args["islocal"];
		tween._ease = DEFAULT_EASE;
		// Only an EaseType value works here; iTween also accepts the ease's name as a string,
		// which this cast rejects.
		if (args.Contains("easetype"))
			tween._ease = (EaseType)args["easetype"];
		if (tween._delayLeft <= 0f)
			tween.begin();
	}

	/// <summary>
	/// Takes the start values when the delay is over; a newer tween of the same kind on the object
	/// ends the ones already running.
	/// </summary>
	void begin()
	{
		foreach (iTween other in GetComponents<iTween>())
		{
			if (other != this && other._running && other._isMove == _isMove)
				other.finish(false);
		}
		_running = true;
		if (_isMove)
		{
			_moveFrom = _isLocal ? transform.localPosition : transform.position;
			_moveTo = _moveFrom;
			if (_args.Contains("x"))
				_moveTo.x = toFloat(_args["x"]);
			if (_args.Contains("y"))
				_moveTo.y = toFloat(_args["y"]);
			if (_args.Contains("z"))
				_moveTo.z = toFloat(_args["z"]);
			if (_args.Contains("speed"))
				_duration = Vector3.Distance(_moveFrom, _moveTo) / toFloat(_args["speed"]);
			else
				_duration = _args.Contains("time") ? toFloat(_args["time"]) : DEFAULT_TIME;
		}
		else
		{
			_valueFrom = _args["from"];
			_valueTo = _args["to"];
			_duration = _args.Contains("time") ? toFloat(_args["time"]) : DEFAULT_TIME;
		}
	}

	void Update()
	{
		if (_args == null)
			return;
		float delta = _ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!_running)
		{
			_delayLeft -= delta;
			if (_delayLeft > 0f)
				return;
			begin();
		}
		_elapsed += delta;
		float t = _duration <= 0f ? 1f : Mathf.Min(_elapsed / _duration, 1f);
		apply(ease(_ease, t));
		if (t >= 1f)
			finish(true);
	}

	void apply(float t)
	{
		if (_isMove)
		{
			Vector3 position = _moveFrom + (_moveTo - _moveFrom) * t;
			if (_isLocal)
				transform.localPosition = position;
			else
				transform.position = position;
			return;
		}
		object value = interpolate(_valueFrom, _valueTo, t);
		if (_args.Contains("onupdate"))
			callbackTarget("onupdatetarget").SendMessage((string)_args["onupdate"], value, SendMessageOptions.DontRequireReceiver);
	}

	void finish(bool completed)
	{
		if (_args == null)
			return;
		_running = false;
		Hashtable args = _args;
		_args = null;
		Destroy(this);
		if (completed && args.Contains("oncomplete"))
		{
			GameObject target = args.Contains("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject;
			target.SendMessage((string)args["oncomplete"], args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
		}
	}

	GameObject callbackTarget(string key)
	{
		return _args.Contains(key) ? (GameObject)_args[key] : gameObject;
	}

	/// <summary>
	/// Only Color and plain numbers are blended here; iTween's ValueTo also handles Vector2,
	/// Vector3 and Rect.
	/// </summary>
	static object interpolate(object from, object to, float t)
	{
		if (from is Color)
		{
			Color a = (Color)from, b = (Color)to;
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
		float f = toFloat(from);
		return f + (toFloat(to) - f) * t;
	}

	static float toFloat(object value)
	{
		return System.Convert.ToSingle(value);
	}

	static float ease(EaseType type, float t)
	{
		switch (type)
		{
			case EaseType.linear:
				return t;
			case EaseType.easeInSine:
				return 1f - Mathf.Cos(t * Mathf.PI / 2f);
			default:
				return t >= 1f ? 1f : 1f - (float)System.Math.Pow(2.0, -10.0 * t);
		}
	}
}
