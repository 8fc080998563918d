// Stand-in for UnityEngine (Unity is not on these machines): objects, components and the parts the
// scripts use. Engine.cs runs them as Unity's player loop would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return base.Equals(o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		// Clones the original's whole object, active, with Awake run; a component gives the clone's own.
		public static Object Instantiate(Object original)
		{
			Component component = original as Component;
			GameObject source = component != null ? component.gameObject : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			Copy(source, null, map);
			foreach (Object copy in map.Values)
			{
				for (Type t = copy.GetType(); t != null; t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						Object value = f.GetValue(copy) as Object, mapped;
						if ((object)value != null && map.TryGetValue(value, out mapped)) { f.SetValue(copy, mapped); }
					}
				}
			}
			Engine.Awaken();
			return map[original];
		}

		static void Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = (GameObject)source.MemberwiseClone();
			go.components = new List<Component>();
			go.keep = false;
			map[source] = go;
			foreach (Component c in source.components)
			{
				Component copy = (Component)c.MemberwiseClone();
				Renderer renderer = copy as Renderer;
				if (renderer != null) { renderer.material = new Material { color = renderer.material.color }; }
				go.components.Add(copy);
				map[c] = copy;
			}
			Transform transform = (Transform)map[source.transform];
			transform.children = new List<Transform>();
			if (parent != null) { parent.children.Add(transform); }
			Engine.objects.Add(go);
			foreach (Transform child in source.transform.children) { Copy(child.gameObject, transform, map); }
		}

		public static void Destroy(Object obj, float t = 0f) { Engine.Later(t, null, () => Engine.Kill(obj)); }

		public static void DontDestroyOnLoad(Object target)
		{
			Component component = target as Component;
			(component != null ? component.gameObject : (GameObject)target).keep = true;
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool active = true, keep;

		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			active = value;
			if (value) { Engine.Awaken(); }
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			Engine.Awaken();
			return component;
		}

		public static GameObject FindWithTag(string tag) { return Engine.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }
		public static GameObject Find(string name) { return Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy); }

		// Calls the method on every script of this object, disabled ones too.
		public void SendMessage(string methodName, object value = null)
		{
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray()) { Engine.Call(b, methodName, value); }
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>(gameObject.components.OfType<T>());
			foreach (Transform child in transform.children) { found.AddRange(child.GetComponentsInChildren<T>()); }
			return found.ToArray();
		}
	}

	public class Transform : Component
	{
		internal List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;

		// Keeps the world position and rotation, as Unity's parent setter does.
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				if (parentTransform != null) { parentTransform.children.Remove(this); }
				parentTransform = value;
				if (value != null) { value.children.Add(this); }
				position = p;
				rotation = r;
			}
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
			set { localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Transform GetChild(int index) { return children[index]; }
		public Transform FindChild(string name) { return children.FirstOrDefault(c => c.name == name); }
		public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public void StartCoroutine(IEnumerator routine) { Engine.Step(this, routine); }
		public void Invoke(string methodName, float time) { Engine.Later(time, this, () => Engine.Call(this, methodName)); }
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class Camera : Behaviour
	{
		public static Camera main { get { GameObject g = GameObject.FindWithTag("MainCamera"); return g == null ? null : g.GetComponent<Camera>(); } }
	}

	public class Rigidbody : Component
	{
		public float mass = 1;
		public bool isKinematic;
		public Vector3 velocity, angularVelocity, centerOfMass;
		internal Vector3 force;

		public void AddForce(Vector3 force) { this.force += force; }
	}

	public class Collider : Component { }

	// A box in world axes; contacts look at x and z.
	public class BoxCollider : Collider
	{
		public Vector3 size = new Vector3(1, 1, 1);
	}

	public class WheelCollider : Collider
	{
		public float radius = 0.5f, steerAngle, motorTorque, brakeTorque;
		public float rpm { get; internal set; }
		internal float sidewaysSlip;

		// The road is everywhere, so the wheel is always grounded.
		public bool GetGroundHit(out WheelHit hit)
		{
			hit = new WheelHit { sidewaysSlip = sidewaysSlip };
			return true;
		}
	}

	public struct WheelHit
	{
		public float sidewaysSlip;
	}

	public class Collision
	{
		public GameObject gameObject;
		public Vector3 relativeVelocity;
	}

	public class Material
	{
		public Color color = new Color(1, 1, 1);
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
		public bool isVisible { get; internal set; }
	}

	public class ParticleSystem : Component { }

	public class Canvas : Behaviour { }

	public class AudioClip : Object
	{
		public float length = 1;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1, time, minDistance = 1, maxDistance = 500, dopplerLevel = 1;
		public bool loop;
		// The volume scale of the last PlayOneShot.
		public float oneShotVolume;
		bool playing;
		float startTime;

		// A clip that does not loop stops after its length.
		public bool isPlaying { get { return playing && (loop || clip == null || Time.time < startTime + clip.length); } }

		public void Play() { playing = true; startTime = Time.time; }
		public void Pause() { playing = false; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { oneShotVolume = volumeScale; }
	}

	public class Animator : Behaviour
	{
		Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { bool value; bools.TryGetValue(name, out value); return value; }
		public bool IsInTransition(int layerIndex) { return false; }
	}

	public class HideInInspector : Attribute { }
	public class SerializeField : Attribute { }
	public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}
