// Stand-in for Unity's object model (Object, GameObject, Component, MonoBehaviour, Transform, SerializeField):
// only what the game's scripts call, plus the engine's side: live objects, prefab clones, destroying.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool mDestroyed;

		public virtual string name { get; set; }

		// As in Unity, a destroyed object compares equal to null and converts to false.
		public static implicit operator bool(Object o) => !(o is null) && !o.mDestroyed;
		public static bool operator ==(Object a, Object b) => a ? (object)a == b : !b;
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => base.Equals(o);
		public override int GetHashCode() => base.GetHashCode();

		// A clone gets fresh private state; public and [SerializeField] fields are copied, with
		// references into the original pointed at the clone's own parts. Awake runs before it returns.
		public static T Instantiate<T>(T original) where T : Object
		{
			var map = new Dictionary<Object, Object>();
			// Only a GameObject can be cloned here: passing a component fails this cast, whereas
			// Unity clones that component's GameObject and returns the copied component.
			GameObject clone = Clone((GameObject)(Object)original, null, map);
			clone.name += "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component from && !(from is Transform))
					for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
						foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							if (f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Object).Assembly)
							{
								object v = f.GetValue(from);
								f.SetValue(pair.Value, v is Object o && map.TryGetValue(o, out Object own) ? own : v);
							}
			Engine.Send(clone.Hierarchy(), "Awake");
			return (T)(Object)clone;
		}

		static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var g = new GameObject(source.name) { tag = source.tag, layer = source.layer };
			g.transform.parent = parent;
			g.transform.localPosition = source.transform.localPosition;
			g.transform.localScale = source.transform.localScale;
			map[source] = g;
			map[source.transform] = g.transform;
			foreach (Component c in source.mComponents.Skip(1))
				map[c] = g.AddComponent(c.GetType());
			foreach (Transform child in source.transform.mChildren)
				Clone(child.gameObject, g.transform, map);
			return g;
		}

		public static void DestroyObject(Object obj)
		{
			// This destroys at once, takes only a GameObject and sends no OnDestroy; Unity delays
			// destruction until after the current Update loop and also destroys single components.
			var g = (GameObject)obj;
			g.transform.parent?.mChildren.Remove(g.transform);
			foreach (GameObject h in g.Hierarchy().ToList())
			{
				Engine.sObjects.Remove(h);
				h.mDestroyed = true;
				h.mComponents.ForEach(c => c.mDestroyed = true);
			}
		}

		// Keeps the object's root, and all below it, through scene loads.
		public static void DontDestroyOnLoad(Object target)
		{
			Transform t = target is Component c ? c.transform : ((GameObject)target).transform;
			while (t.parent != null)
				t = t.parent;
			t.gameObject.mKeep = true;
		}
	}

	public class GameObject : Object
	{
		internal List<Component> mComponents = new List<Component>();
		internal bool mKeep;

		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; }

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.sObjects.Add(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			// No Awake is sent here when a MonoBehaviour is added, whereas Unity runs Awake inside
			// AddComponent on an active object.
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			mComponents.Add(c);
			return c;
		}

		public T GetComponent<T>() => mComponents.OfType<T>().FirstOrDefault();

		// A name with '/' is a path from a root object down through its children.
		public static GameObject Find(string name)
		{
			string[] path = name.Split('/');
			GameObject found = Engine.sObjects.FirstOrDefault(g => g.name == path[0] && (path.Length == 1 || g.transform.parent == null));
			for (int i = 1; i < path.Length && found != null; i++)
				found = found.transform.mChildren.Select(t => t.gameObject).FirstOrDefault(g => g.name == path[i]);
			return found;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.sObjects.Where(g => g.tag == tag).ToArray();

		internal IEnumerable<GameObject> Hierarchy() => transform.mChildren.SelectMany(t => t.gameObject.Hierarchy()).Prepend(this);
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }

		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class MonoBehaviour : Component
	{
		internal bool mStarted;

		public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);

		public void InvokeRepeating(string methodName, float time, float repeatRate) =>
			Engine.sInvokes.Add(new Engine.Invocation { target = this, method = methodName, time = Time.time + time, rate = repeatRate });

		public void CancelInvoke(string methodName) => Engine.sInvokes.RemoveAll(i => i.target == this && i.method == methodName);
	}

	// Children follow their parent, and mirror with a negative scale.x.
	public class Transform : Component
	{
		internal List<Transform> mChildren = new List<Transform>();
		Transform mParent;

		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);

		Vector3 Scale => mParent == null ? localScale : Mul(mParent.Scale, localScale);

		static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

		public Vector3 position
		{
			get => mParent == null ? localPosition : mParent.position + Mul(mParent.Scale, localPosition);
			set
			{
				Vector3 s = mParent == null ? new Vector3(1, 1, 1) : mParent.Scale;
				localPosition = Mul(mParent == null ? value : value - mParent.position, new Vector3(1 / s.x, 1 / s.y, 1 / s.z));
			}
		}

		// Keeps the world position, as Unity's parent setter does.
		public Transform parent
		{
			get => mParent;
			set
			{
				Vector3 p = position;
				mParent?.mChildren.Remove(this);
				mParent = value;
				mParent?.mChildren.Add(this);
				position = p;
			}
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}
}
