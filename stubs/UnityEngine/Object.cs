// Stand-in for the Unity engine (UnityEngine): the object model. A plain replacement written from the
// game's calls, so that its scripts run without Unity; it draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute
	{
		/// <summary>
		/// The header text is dropped in this stub; Unity's HeaderAttribute keeps it in its public
		/// header field.
		/// </summary>
		public HeaderAttribute(string header) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	public class Object
	{
		public virtual string name { get; set; }

		public static GameObject Instantiate(GameObject original) => Engine.Copy(original, null);

		public static GameObject Instantiate(GameObject original, Transform parent) => Engine.Copy(original, parent);

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object obj) => Engine.pendingDestroys.Add((GameObject)obj);

		public static T FindObjectOfType<T>() where T : Object
		{
			return Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
		}
	}

	public sealed class GameObject : Object
	{
		public string tag = "Untagged";
		public int layer;
		internal readonly List<Component> components = new List<Component>();
		internal bool destroyed;

		public GameObject(string name)
		{
			this.name = name;
			Engine.objects.Add(this);
			Engine.Attach(this, new Transform());
		}

		public bool activeSelf { get; internal set; } = true;

		public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public Transform transform => (Transform)components[0];

		public void SetActive(bool value)
		{
			activeSelf = value;
			if (value)
			{
				Engine.AwakeAll();
			}
			else
			{
				Engine.StopCoroutines(this);
			}
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public T AddComponent<T>() where T : Component, new() => (T)Engine.Attach(this, new T());

		/// <summary>
		/// A tag that no object carries just gives null here, unlike Unity, which throws when the
		/// tag is not defined in the project's tag list.
		/// </summary>
		public static GameObject FindWithTag(string tag) => Engine.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject => owner;

		public Transform transform => owner.transform;

		public string tag => owner.tag;

		public override string name { get => owner.name; set => owner.name = value; }

		public T GetComponent<T>() => owner.GetComponent<T>();

		public T[] GetComponents<T>() => owner.components.OfType<T>().ToArray();

		public bool CompareTag(string tag) => owner.tag == tag;
	}

	public class Behaviour : Component { }

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		/// <summary>Runs the routine to its first yield at once.</summary>
		public void StartCoroutine(IEnumerator routine) => Run(new Coroutine { routine = routine });

		/// <summary>Starts the method of that name; the value is converted to its parameter's type.</summary>
		public void StartCoroutine(string methodName, object value = null)
		{
			var method = Engine.FindMethod(GetType(), methodName);
			var parameters = method.GetParameters();
			object[] args = parameters.Length == 0 ? null : new[] { Convert.ChangeType(value, parameters[0].ParameterType) };
			Run(new Coroutine { routine = (IEnumerator)method.Invoke(this, args), name = methodName });
		}

		public void StopCoroutine(string methodName) => coroutines.RemoveAll(c => c.name == methodName);

		void Run(Coroutine coroutine)
		{
			coroutines.Add(coroutine);
			Step(coroutine);
		}

		internal void Step(Coroutine coroutine)
		{
			coroutine.frame = Time.frameCount;
			bool more;
			try
			{
				more = coroutine.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				more = false;
			}
			if (!more)
			{
				coroutines.Remove(coroutine);
				return;
			}
			switch (coroutine.routine.Current)
			{
				case WaitForSeconds wait:
					coroutine.realTime = false;
					coroutine.resumeAt = Time.time + wait.seconds;
					break;
				case WaitForSecondsRealtime wait:
					coroutine.realTime = true;
					coroutine.resumeAt = Time.realtime + wait.seconds;
					break;
				// Any other yielded value, a nested IEnumerator included, resumes the routine on
				// the next frame in this stub; Unity runs a yielded IEnumerator as a nested
				// coroutine and resumes only when that one has finished.
				default:
					coroutine.resumeAt = 0;
					break;
			}
		}
	}

	internal class Coroutine
	{
		internal IEnumerator routine;
		internal string name;
		internal int frame;
		internal bool realTime;
		internal double resumeAt;

		internal bool Ready => frame < Time.frameCount && (realTime ? Time.realtime : Time.time) + 1e-6 >= resumeAt;
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public class WaitForSecondsRealtime
	{
		internal readonly float seconds;

		public WaitForSecondsRealtime(float seconds) => this.seconds = seconds;
	}

	public enum Space { Self }

	public class Transform : Component
	{
		public Vector3 localPosition;
		internal Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		/// <summary>Setting it keeps the world position, rotation and scale.</summary>
		public Transform parent { get => parentTransform; set => SetParent(value); }

		public void SetParent(Transform newParent) => SetParent(newParent, true);

		/// <summary>With worldPositionStays false the local position, rotation and scale are kept instead.</summary>
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == parentTransform)
			{
				return;
			}
			Vector3 worldPosition = position, worldScale = lossyScale;
			Quaternion worldRotation = rotation;
			Attach(newParent);
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				localScale = newParent == null ? worldScale : Vector3.Divide(worldScale, newParent.lossyScale);
			}
			Engine.AwakeAll();
		}

		internal void Attach(Transform newParent)
		{
			parentTransform?.children.Remove(this);
			parentTransform = newParent;
			newParent?.children.Add(this);
		}

		public Vector3 position
		{
			get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
			set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
			set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

		public Vector3 forward => rotation * Vector3.forward;

		internal Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

		public int childCount => children.Count;

		public Transform GetChild(int index) => children[index];

		/// <summary>A direct child by name.</summary>
		public Transform Find(string childName) => children.FirstOrDefault(c => c.name == childName);

		/// <summary>Moves along the transform's own axes.</summary>
		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += rotation * translation;
		}

		public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position);

		internal Vector3 TransformPoint(Vector3 point)
		{
			Vector3 inParent = localPosition + localRotation * Vector3.Scale(localScale, point);
			return parentTransform == null ? inParent : parentTransform.TransformPoint(inParent);
		}

		internal Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 inParent = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
			return Vector3.Divide(Quaternion.Inverse(localRotation) * (inParent - localPosition), localScale);
		}
	}
}
