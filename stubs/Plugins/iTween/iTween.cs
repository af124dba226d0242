// Stand-in for the iTween tweening library: each call adds an iTween component to the object, which after its
// delay moves, scales, shakes or tweens a value over its time (easing, looping, local or world space, along a
// path), then calls the named onupdate / oncomplete methods on the target's components, as a message would.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Holds only some of iTween's ease types, in its own order, so an ease given as a number maps
	/// by this order, and a name missing here falls to the easeOutExpo default.
	/// </summary>
	public enum EaseType
	{
		easeInQuad,
		easeInOutQuad,
		easeInCubic,
		easeOutCubic,
		easeInOutCubic,
		easeInQuart,
		easeOutExpo,
		easeOutElastic,
		linear,
	}

	public enum LoopType
	{
		none,
		loop,
		pingPong,
	}

	// What the tween drives ("move", "scale", "value", "shake") and how ("to", "by", "position", "rotation").
	public string type;
	public string method;

	[NonSerialized] private Hashtable m_args;
	[NonSerialized] private float m_time;
	[NonSerialized] private float m_delay;
	[NonSerialized] private EaseType m_easeType;
	[NonSerialized] private LoopType m_loopType;
	[NonSerialized] private bool m_isLocal;
	[NonSerialized] private bool m_running;
	[NonSerialized] private bool m_stopped;
	[NonSerialized] private bool m_reverse;
	[NonSerialized] private float m_waited;
	[NonSerialized] private float m_percent;
	[NonSerialized] private Vector3 m_from;
	[NonSerialized] private Vector3 m_to;
	[NonSerialized] private Vector3[] m_path;
	[NonSerialized] private object m_valueFrom;
	[NonSerialized] private object m_valueTo;
	[NonSerialized] private object m_value;

	#region calls

	// A table of the arguments given in name, value pairs.
	public static Hashtable Hash(params object[] args)
	{
		// An odd count silently drops the last argument here, where iTween's Hash logs an error
		// and returns null.
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "move", "to");
	}

	public static void MoveBy(GameObject target, Hashtable args)
	{
		Launch(target, args, "move", "by");
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "scale", "to");
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "value", "to");
	}

	public static void ShakePosition(GameObject target, Hashtable args)
	{
		Launch(target, args, "shake", "position");
	}

	public static void ShakeRotation(GameObject target, Hashtable args)
	{
		Launch(target, args, "shake", "rotation");
	}

	// Stops every tween on the object.
	public static void Stop(GameObject target)
	{
		Stop(target, null);
	}

	// Stops the object's tweens of a type ("move", "scale", ...; or type and method, as "moveto").
	public static void Stop(GameObject target, string type)
	{
		if (target == null)
		{
			return;
		}
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			if (type == null || tween.IsOfType(type))
			{
				tween.Dispose();
			}
		}
	}

	#endregion

	private static void Launch(GameObject target, Hashtable args, string type, string method)
	{
		if (target == null)
		{
			return;
		}
		Hashtable cleaned = new Hashtable();
		foreach (DictionaryEntry entry in args)
		{
			cleaned[entry.Key.ToString().ToLowerInvariant()] = entry.Value;
		}
		iTween tween = target.AddComponent<iTween>();
		tween.type = type;
		tween.method = method;
		tween.m_args = cleaned;
		tween.m_time = tween.GetFloat("time", 1.0f);
		tween.m_delay = tween.GetFloat("delay", 0.0f);
		tween.m_easeType = ParseEnum(cleaned["easetype"], EaseType.easeOutExpo);
		tween.m_loopType = ParseEnum(cleaned["looptype"], LoopType.none);
		tween.m_isLocal = cleaned.ContainsKey("islocal") && Convert.ToBoolean(cleaned["islocal"]);
	}

	private bool IsOfType(string name)
	{
		return string.Equals(type, name, StringComparison.OrdinalIgnoreCase)
			|| string.Equals(type + method, name, StringComparison.OrdinalIgnoreCase);
	}

	private void Dispose()
	{
		m_stopped = true;
		Destroy(this);
	}

	protected virtual void Update()
	{
		if (m_stopped || m_args == null)
		{
			return;
		}
		if (!m_running)
		{
			m_waited += Time.deltaTime;
			if (m_waited < m_delay)
			{
				return;
			}
			Begin();
		}
		m_percent += (m_time > 0.0f) ? Time.deltaTime / m_time : 1.0f;
		if (m_percent < 1.0f)
		{
			Apply(m_reverse ? 1.0f - m_percent : m_percent);
			CallBack("onupdate", m_value);
			return;
		}
		Apply(m_reverse ? 0.0f : 1.0f);
		CallBack("onupdate", m_value);
		if (m_loopType == LoopType.none)
		{
			Dispose();
		}
		else
		{
			m_percent = 0.0f;
			if (m_loopType == LoopType.pingPong)
			{
				m_reverse = !m_reverse;
			}
		}
		CallBack("oncomplete", null);
	}

	// Takes the starting values (now, after the delay) and ends any other tween of the same kind on the object.
	private void Begin()
	{
		foreach (iTween other in GetComponents<iTween>())
		{
			if (other != this && other.m_running && !other.m_stopped && other.type == type && other.method == method)
			{
				other.Dispose();
			}
		}
		Transform t = transform;
		switch (type)
		{
			case "move":
				m_from = m_isLocal ? t.localPosition : t.position;
				if (method == "by")
				{
					m_from = t.position;
					// MoveBy here always takes the amount in the object's own axes and ignores any
					// "space" argument, where iTween's MoveBy moves in world axes when space is
					// Space.World.
					m_to = m_from + t.rotation * GetVector("amount", Vector3.zero);
				}
				else if (m_args["path"] is Vector3[])
				{
					Vector3[] path = (Vector3[])m_args["path"];
					m_path = new Vector3[path.Length + 1];
					m_path[0] = m_from;
					Array.Copy(path, 0, m_path, 1, path.Length);
					m_to = m_path[m_path.Length - 1];
				}
				else
				{
					m_to = GetVector("position", m_from);
				}
				break;
			case "scale":
				m_from = t.localScale;
				m_to = GetVector("scale", m_from);
				break;
			case "shake":
				m_from = (method == "rotation") ? t.localEulerAngles : (m_isLocal ? t.localPosition : t.position);
				m_to = GetVector("amount", Vector3.zero);
				break;
			case "value":
				m_valueFrom = ToTweenValue(m_args["from"]);
				m_valueTo = ToTweenValue(m_args["to"]);
				break;
		}
		if (m_args.ContainsKey("speed") && type == "move")
		{
			float speed = GetFloat("speed", 0.0f);
			if (speed > 0.0f)
			{
				m_time = PathLength() / speed;
			}
		}
		m_running = true;
		m_percent = 0.0f;
		Apply(0.0f);
	}

	// Sets the driven values for progress t (0..1, before easing).
	private void Apply(float t)
	{
		float e = Ease(m_easeType, t);
		Transform tr = transform;
		switch (type)
		{
			case "move":
				Vector3 p = (m_path != null) ? PathPoint(m_path, e) : Vector3.LerpUnclamped(m_from, m_to, e);
				if (m_isLocal && method != "by")
				{
					tr.localPosition = p;
				}
				else
				{
					tr.position = p;
				}
				break;
			case "scale":
				tr.localScale = Vector3.LerpUnclamped(m_from, m_to, e);
				break;
			case "shake":
				// Random offsets within the amount, dying away; back at the start at the end.
				float left = 1.0f - t;
				Vector3 shaken = m_from + new Vector3(
					UnityEngine.Random.Range(-m_to.x, m_to.x) * left,
					UnityEngine.Random.Range(-m_to.y, m_to.y) * left,
					UnityEngine.Random.Range(-m_to.z, m_to.z) * left);
				if (method == "rotation")
				{
					tr.localEulerAngles = shaken;
				}
				else if (m_isLocal)
				{
					tr.localPosition = shaken;
				}
				else
				{
					tr.position = shaken;
				}
				break;
			case "value":
				m_value = LerpValue(m_valueFrom, m_valueTo, e);
				break;
		}
	}

	private float PathLength()
	{
		if (m_path == null)
		{
			return Vector3.Distance(m_from, m_to);
		}
		float length = 0.0f;
		for (int i = 1; i < m_path.Length; i++)
		{
			length += Vector3.Distance(m_path[i - 1], m_path[i]);
		}
		return length;
	}

	// A smooth curve (Catmull-Rom) through every point of the path, t from 0 (first point) to 1 (last).
	private static Vector3 PathPoint(Vector3[] points, float t)
	{
		int last = points.Length - 1;
		if (last <= 0)
		{
			return points[0];
		}
		float scaled = Mathf.Clamp01(t) * last;
		int i = Mathf.Min((int)scaled, last - 1);
		float u = scaled - i;
		Vector3 p0 = points[Mathf.Max(i - 1, 0)];
		Vector3 p1 = points[i];
		Vector3 p2 = points[i + 1];
		Vector3 p3 = points[Mathf.Min(i + 2, last)];
		return 0.5f * ((2.0f * p1) + (p2 - p0) * u + (2.0f * p0 - 5.0f * p1 + 4.0f * p2 - p3) * (u * u)
			+ (3.0f * p1 - p0 - 3.0f * p2 + p3) * (u * u * u));
	}

	private static float Ease(EaseType ease, float t)
	{
		switch (ease)
		{
			case EaseType.easeInQuad:
				return t * t;
			case EaseType.easeInOutQuad:
				return (t < 0.5f) ? 2.0f * t * t : 1.0f - 2.0f * (1.0f - t) * (1.0f - t);
			case EaseType.easeInCubic:
				return t * t * t;
			case EaseType.easeOutCubic:
				return 1.0f - (1.0f - t) * (1.0f - t) * (1.0f - t);
			case EaseType.easeInOutCubic:
				return (t < 0.5f) ? 4.0f * t * t * t : 1.0f - 4.0f * (1.0f - t) * (1.0f - t) * (1.0f - t);
			case EaseType.easeInQuart:
				return t * t * t * t;
			case EaseType.easeOutExpo:
				return (t >= 1.0f) ? 1.0f : 1.0f - Mathf.Pow(2.0f, -10.0f * t);
			case EaseType.easeOutElastic:
				if (t <= 0.0f || t >= 1.0f)
				{
					return Mathf.Clamp01(t);
				}
				return Mathf.Pow(2.0f, -10.0f * t) * Mathf.Sin((t - 0.075f) * (2.0f * Mathf.PI) / 0.3f) + 1.0f;
			default:
				return t;
		}
	}

	// Values a ValueTo can tween: numbers (as float), Vector2, Vector3 and Color.
	private static object ToTweenValue(object value)
	{
		// iTween's ValueTo also tweens a Rect; this stub has no Rect case, so a Rect goes on to
		// Convert.ToSingle.
		if (value is Vector2 || value is Vector3 || value is Color)
		{
			return value;
		}
		return (value == null) ? 0.0f : Convert.ToSingle(value);
	}

	private static object LerpValue(object from, object to, float e)
	{
		if (from is Vector3 && to is Vector3)
		{
			return Vector3.LerpUnclamped((Vector3)from, (Vector3)to, e);
		}
		if (from is Vector2 && to is Vector2)
		{
			Vector2 a = (Vector2)from;
			Vector2 b = (Vector2)to;
			return new Vector2(a.x + (b.x - a.x) * e, a.y + (b.y - a.y) * e);
		}
		if (from is Color && to is Color)
		{
			Color a = (Color)from;
			Color b = (Color)to;
			return new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
		}
		float f = (from is float) ? (float)from : 0.0f;
		float g = (to is float) ? (float)to : 0.0f;
		return f + (g - f) * e;
	}

	#region arguments

	private float GetFloat(string key, float defaultValue)
	{
		return m_args.ContainsKey(key) ? Convert.ToSingle(m_args[key]) : defaultValue;
	}

	// A vector argument given whole (a Vector3, or a Transform's place in the tween's space) or as x, y, z.
	private Vector3 GetVector(string key, Vector3 defaultValue)
	{
		Vector3 v = defaultValue;
		object whole = m_args[key];
		if (whole is Vector3)
		{
			v = (Vector3)whole;
		}
		else if (whole is Transform)
		{
			Transform t = (Transform)whole;
			v = (type == "scale") ? t.localScale : (m_isLocal ? t.localPosition : t.position);
		}
		if (m_args.ContainsKey("x"))
		{
			v.x = Convert.ToSingle(m_args["x"]);
		}
		if (m_args.ContainsKey("y"))
		{
			v.y = Convert.ToSingle(m_args["y"]);
		}
		if (m_args.ContainsKey("z"))
		{
			v.z = Convert.ToSingle(m_args["z"]);
		}
		return v;
	}

	private static T ParseEnum<T>(object value, T defaultValue) where T : struct
	{
		if (value is T)
		{
			return (T)value;
		}
		T parsed;
		if (value != null && Enum.TryParse<T>(value.ToString(), true, out parsed))
		{
			return parsed;
		}
		return defaultValue;
	}

	#endregion

	// Calls the method named by `key` on every component of its target (<key>target, or this object) that has
	// one, with <key>params or else `value` when the method takes an argument.
	private void CallBack(string key, object value)
	{
		string name = m_args[key] as string;
		if (string.IsNullOrEmpty(name))
		{
			return;
		}
		GameObject target = m_args[key + "target"] as GameObject;
		if (target == null)
		{
			target = gameObject;
		}
		object argument = m_args.ContainsKey(key + "params") ? m_args[key + "params"] : value;
		foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
		{
			if (behaviour == null)
			{
				continue;
			}
			MethodInfo callee = FindMethod(behaviour.GetType(), name);
			if (callee == null)
			{
				continue;
			}
			ParameterInfo[] parameters = callee.GetParameters();
			object[] callArgs = new object[parameters.Length];
			if (parameters.Length == 1)
			{
				Type wanted = parameters[0].ParameterType;
				callArgs[0] = (argument == null || wanted.IsInstanceOfType(argument) || !(argument is IConvertible))
					? argument
					: Convert.ChangeType(argument, wanted);
			}
			callee.Invoke(behaviour, callArgs);
		}
	}

	private static MethodInfo FindMethod(Type type, string name)
	{
		for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (m.Name == name && m.GetParameters().Length <= 1)
				{
					return m;
				}
			}
		}
		return null;
	}
}
