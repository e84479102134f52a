// Stand-in for the Unity engine's 2D physics (UnityEngine): a plain simulation. Bodies that are not
// kinematic move by their velocity, gravity and forces each fixed step, with no collision
// response; colliders are axis-aligned boxes whose overlaps send the trigger and collision
// messages to both sides when one of them has a body. Joints and effectors keep their settings.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Gravity is fixed at Unity's default here and cannot be set, unlike Unity's
	/// Physics2D.gravity.
	/// </summary>
	public enum ForceMode2D { Force, Impulse }

	public struct LayerMask
	{
		static readonly string[] _layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Trigger", "Slot", "Wind", "Ground", "Rope" };
		public static int NameToLayer(string layerName) { return System.Array.IndexOf(_layers, layerName); }
	}

	public class Collider2D : Behaviour
	{
		public Vector2 offset;
		public bool isTrigger;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		internal Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
		public bool OverlapPoint(Vector2 point) { return bounds.Contains(point); }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public override Bounds bounds
		{
			get
			{
				var scale = transform.lossyScale;
				// Only scale goes into the box here and rotation is ignored, unlike Unity, whose
				// bounds enclose the rotated box.
				return new Bounds(transform.TransformPoint(offset), new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), 0));
			}
		}
	}

	public class Collision2D
	{
		public Collider2D collider;
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public bool isKinematic;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public float gravityScale = 1f;
		Vector2 _force;

		public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
		public float rotation { get { return transform.eulerAngles.z; } set { transform.eulerAngles = new Vector3(0, 0, value); } }

		public void AddForce(Vector2 force, ForceMode2D mode)
		{
			if (mode == ForceMode2D.Impulse) velocity += force / mass;
			else _force += force;
		}

		internal void Integrate(float dt)
		{
			// Only position moves here: angularVelocity and angularDrag are never applied, unlike
			// Unity, which turns the body by them.
			if (!isKinematic)
			{
				velocity += (Physics2D.gravity * gravityScale + _force / mass) * dt;
				velocity *= 1f / (1f + drag * dt);
				position += velocity * dt;
			}
			_force = Vector2.zero;
		}
	}

	public class Joint2D : Behaviour
	{
		public Rigidbody2D connectedBody;
	}
	public class FixedJoint2D : Joint2D { }
	public class DistanceJoint2D : Joint2D { }
	public class HingeJoint2D : Joint2D
	{
		public Vector2 anchor;
		public bool autoConfigureConnectedAnchor = true;
	}
	public class AreaEffector2D : Behaviour { }

	public static class Physics2D
	{
		internal static readonly Vector2 gravity = new Vector2(0, -9.81f);
		static readonly HashSet<(Collider2D, Collider2D)> _touching = new HashSet<(Collider2D, Collider2D)>();
		static readonly HashSet<(int, int)> _ignored = new HashSet<(int, int)>();

		internal static void Reset() { _touching.Clear(); _ignored.Clear(); }

		/// <summary>The project's layer collision matrix: pairs of layers that never touch.</summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (ignore) { _ignored.Add((layer1, layer2)); _ignored.Add((layer2, layer1)); }
			else { _ignored.Remove((layer1, layer2)); _ignored.Remove((layer2, layer1)); }
		}

		static IEnumerable<Collider2D> Colliders()
		{
			return Engine.FindAll(typeof(Collider2D)).Cast<Collider2D>().Where(c => c.enabled);
		}

		public static Collider2D OverlapPoint(Vector2 point, int layerMask)
		{
			return Colliders().LastOrDefault(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.OverlapPoint(point));
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;
		}

		internal static void Simulate(float dt)
		{
			foreach (Rigidbody2D body in Engine.FindAll(typeof(Rigidbody2D))) body.Integrate(dt);
			var colliders = Colliders().ToList();
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider2D a = colliders[i], b = colliders[j];
					Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if ((ra == null && rb == null) || ra == rb || _ignored.Contains((a.gameObject.layer, b.gameObject.layer))) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					bool dynamic = (ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic);
					if ((trigger || dynamic) && Overlap(a.bounds, b.bounds)) now.Add((a, b));
				}
			foreach (var pair in now.Where(p => !_touching.Contains(p)).ToList())
			{
				if (pair.Item1.isTrigger || pair.Item2.isTrigger)
				{
					Tell(pair.Item1, "OnTriggerEnter2D", pair.Item2);
					Tell(pair.Item2, "OnTriggerEnter2D", pair.Item1);
				}
				else
				{
					Tell(pair.Item1, "OnCollisionEnter2D", new Collision2D { collider = pair.Item2 });
					Tell(pair.Item2, "OnCollisionEnter2D", new Collision2D { collider = pair.Item1 });
				}
			}
			// Only trigger pairs get an exit message here, and no stay messages are sent at all;
			// Unity also sends OnCollisionExit2D and the Stay messages.
			foreach (var pair in _touching.Where(p => !now.Contains(p) && p.Item1 && p.Item2 && (p.Item1.isTrigger || p.Item2.isTrigger)).ToList())
			{
				Tell(pair.Item1, "OnTriggerExit2D", pair.Item2);
				Tell(pair.Item2, "OnTriggerExit2D", pair.Item1);
			}
			_touching.Clear();
			_touching.UnionWith(now);
		}

		static void Tell(Collider2D to, string message, object other)
		{
			if (!to) return;
			var targets = new List<GameObject> { to.gameObject };
			var body = to.attachedRigidbody;
			if (body != null && body.gameObject != to.gameObject) targets.Add(body.gameObject);
			foreach (var go in targets)
				foreach (var b in go.GetComponents<MonoBehaviour>()) Engine.Send(b, message, other);
		}
	}
}
