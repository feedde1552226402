// Stand-in for the Unity engine (UnityEngine): plain physics. Bodies move by their velocity, boxes
// aligned with the world axes touch, and the touches are sent to the scripts; nothing pushes back.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>A body that is not kinematic moves by its velocity, with gravity when on; drag slows it.</summary>
	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity = true;
		public float drag;
		public Vector3 velocity;
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		/// <summary>Its own Rigidbody or the nearest parent's.</summary>
		internal Rigidbody attachedRigidbody
		{
			get
			{
				for (var t = transform; t != null; t = t.parent)
				{
					var body = t.GetComponent<Rigidbody>();
					if (body != null)
					{
						return body;
					}
				}
				return null;
			}
		}

		internal abstract (Vector3 min, Vector3 max) Bounds { get; }
	}

	/// <summary>A box aligned with the world axes: its centre follows the transform, its size the scale.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override (Vector3 min, Vector3 max) Bounds
		{
			get
			{
				Vector3 middle = transform.TransformPoint(center), scale = transform.lossyScale;
				Vector3 half = Vector3.Scale(size, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z))) * 0.5f;
				return (middle - half, middle + half);
			}
		}
	}

	/// <summary>What was hit.</summary>
	public class Collision
	{
		public Transform transform;
		public GameObject gameObject;
	}

	public static class LayerMask
	{
		/// <summary>Unity's built-in layer names; the project names the others.</summary>
		public static readonly string[] names = Enumerable.Range(0, 32)
			.Select(i => i switch { 0 => "Default", 1 => "TransparentFX", 2 => "Ignore Raycast", 4 => "Water", 5 => "UI", _ => null }).ToArray();

		public static int NameToLayer(string layerName) => System.Array.IndexOf(names, layerName);
	}

	public static class Physics
	{
		const float Gravity = -9.81f;
		static readonly bool[,] ignored = new bool[32, 32];
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;
		}

		/// <summary>Every collider, trigger or not, that reaches within radius of the position.</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			return Colliders().Where(c =>
			{
				var (min, max) = c.Bounds;
				Vector3 nearest = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
				return (nearest - position).magnitude <= radius;
			}).ToArray();
		}

		static IEnumerable<Collider> Colliders()
		{
			return Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled);
		}

		internal static void Reset()
		{
			System.Array.Clear(ignored);
			touching.Clear();
		}

		/// <summary>
		/// Moves the bodies, then sends OnTriggerEnter (OnTriggerStay after the first frame) or
		/// OnCollisionEnter for each new touch of two colliders of which one has a Rigidbody.
		/// </summary>
		internal static void Step()
		{
			float dt = Time.deltaTime;
			foreach (var body in Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Rigidbody>().Where(b => !b.isKinematic).ToArray())
			{
				if (body.useGravity)
				{
					body.velocity.y += Gravity * dt;
				}
				body.velocity = body.velocity * System.Math.Max(0, 1 - body.drag * dt);
				body.transform.position += body.velocity * dt;
			}
			var colliders = Colliders().ToArray();
			var bodies = colliders.Select(c => c.attachedRigidbody).ToArray();
			var bounds = colliders.Select(c => c.Bounds).ToArray();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Length; i++)
			{
				for (int j = i + 1; j < colliders.Length; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					Rigidbody bodyA = bodies[i], bodyB = bodies[j];
					if (bodyA == bodyB || ignored[a.gameObject.layer, b.gameObject.layer] || !Overlap(bounds[i], bounds[j]))
					{
						continue;
					}
					now.Add((a, b));
					bool first = !touching.Contains((a, b));
					if (a.isTrigger || b.isTrigger)
					{
						string message = first ? "OnTriggerEnter" : "OnTriggerStay";
						Tell(a, bodyA, message, b);
						Tell(b, bodyB, message, a);
					}
					else if (first)
					{
						Tell(a, bodyA, "OnCollisionEnter", new Collision { transform = b.transform, gameObject = b.gameObject });
						Tell(b, bodyB, "OnCollisionEnter", new Collision { transform = a.transform, gameObject = a.gameObject });
					}
				}
			}
			touching = now;
		}

		static bool Overlap((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b)
		{
			return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z;
		}

		/// <summary>To the scripts of the Rigidbody's object, or of the collider's.</summary>
		static void Tell(Collider collider, Rigidbody body, string message, object other)
		{
			var target = body != null ? body.gameObject : collider.gameObject;
			foreach (var behaviour in target.components.OfType<MonoBehaviour>().ToArray())
			{
				if (target.activeInHierarchy)
				{
					Engine.Send(behaviour, message, other);
				}
			}
		}
	}
}
