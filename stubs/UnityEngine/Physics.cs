// Stand-in for the engine's input (set by the host), camera and physics: Input, Touch, Camera,
// Rigidbody, colliders, Physics.Raycast against box colliders, and a plain integration step. Written
// from the scripts' calls and the engine's documented behaviour.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	/// <summary>Every value is set by the host; button and key presses last one frame.</summary>
	public static class Input
	{
		public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
		public static readonly HashSet<int> MouseDown = new HashSet<int>(), MouseUp = new HashSet<int>();
		public static readonly HashSet<string> KeysDown = new HashSet<string>();
		public static Touch[] touches { get; set; } = new Touch[0];
		public static Vector3 mousePosition { get; set; }
		public static int touchCount => touches.Length;
		/// <summary>
		/// An axis name never set by the host reads as 0 here, unlike Unity, which throws an
		/// ArgumentException for an axis not set up in the input settings.
		/// </summary>
		public static float GetAxis(string name) => Axes.TryGetValue(name, out float v) ? v : 0;
		public static bool GetMouseButtonDown(int button) => MouseDown.Contains(button);
		public static bool GetMouseButtonUp(int button) => MouseUp.Contains(button);
		public static bool GetKeyDown(string name) => KeysDown.Contains(name);
		internal static void EndFrame()
		{
			MouseDown.Clear(); MouseUp.Clear(); KeysDown.Clear();
			Axes.Remove("Mouse ScrollWheel");
			touches = touches.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
				.Select(t => { t.phase = t.phase == TouchPhase.Began ? TouchPhase.Stationary : t.phase; return t; }).ToArray();
		}
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask m) => m.value;
		public static implicit operator LayerMask(int v) => new LayerMask { value = v };
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform => collider.attachedRigidbody ? collider.attachedRigidbody.transform : collider.transform;
	}

	public class Collision
	{
		public Collider collider;
		public GameObject gameObject => collider.gameObject;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public static Camera main => Engine.AllObjects().Where(g => g.activeInHierarchy && g.tag == "MainCamera")
			.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);
		float Focal => Screen.height / 2f / Mathf.Tan(fieldOfView * Mathf.PI / 360);
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float z = Math.Abs(l.z) < 1e-5f ? 1e-5f : l.z;
			return new Vector3(Screen.width / 2f + l.x / z * Focal, Screen.height / 2f + l.y / z * Focal, l.z);
		}
		public Ray ScreenPointToRay(Vector3 s) =>
			new Ray(transform.position, transform.rotation * new Vector3(s.x - Screen.width / 2f, s.y - Screen.height / 2f, Focal));
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
		public bool isKinematic;
		public float drag, angularDrag = 0.05f, mass = 1;
		/// <summary>
		/// The torque goes straight into angular velocity, scaled only by the force mode, unlike
		/// Unity, which divides it by the body's inertia tensor.
		/// </summary>
		public void AddRelativeTorque(Vector3 torque, ForceMode mode) => angularVelocity += transform.TransformDirection(torque) * Scale(mode);
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			velocity += force * Scale(mode);
			// Unity measures the lever arm from the centre of mass and turns torque through the
			// inertia tensor. This stub measures from the transform's position, ignores
			// centerOfMass and uses a fixed 0.01 factor.
			angularVelocity += Vector3.Cross(position - transform.position, force) * Scale(mode) * 0.01f;
		}
		float Scale(ForceMode mode) => mode switch
		{
			ForceMode.VelocityChange => 1,
			ForceMode.Impulse => 1 / mass,
			ForceMode.Acceleration => Time.deltaTime,
			_ => Time.deltaTime / mass,
		};
	}

	public class Collider : Behaviour
	{
		public bool isTrigger;
		public Rigidbody attachedRigidbody
		{
			get { for (Transform t = transform; t != null; t = t.parent) if (t.GetComponent<Rigidbody>() is Rigidbody r && r) return r; return null; }
		}
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = Vector3.Scale(size, transform.lossyScale), r = transform.right, u = transform.up, f = transform.forward;
				var e = new Vector3(
					Math.Abs(r.x * s.x) + Math.Abs(u.x * s.y) + Math.Abs(f.x * s.z),
					Math.Abs(r.y * s.x) + Math.Abs(u.y * s.y) + Math.Abs(f.y * s.z),
					Math.Abs(r.z * s.x) + Math.Abs(u.z * s.y) + Math.Abs(f.z * s.z));
				return new Bounds(transform.TransformPoint(center), e);
			}
		}

		/// <summary>Slab test in the box's own space; distance along the world ray.</summary>
		internal bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = default;
			Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o;
			float tmin = 0, tmax = float.MaxValue;
			int axis = -1;
			float sign = 1;
			for (int i = 0; i < 3; i++)
			{
				float h = size[i] / 2;
				if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < -h || o[i] > h) return false; continue; }
				float t1 = (-h - o[i]) / d[i], t2 = (h - o[i]) / d[i];
				float s = -1;
				if (t1 > t2) { (t1, t2) = (t2, t1); s = 1; }
				if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			if (tmin > maxDistance) return false;
			Vector3 n = Vector3.zero;
			if (axis >= 0) n[axis] = sign;
			hit.point = ray.origin + ray.direction * tmin;
			hit.distance = tmin;
			hit.normal = axis >= 0 ? transform.TransformDirection(n).normalized : -ray.direction;
			hit.collider = this;
			return true;
		}

		internal bool Contains(Vector3 world)
		{
			Vector3 l = transform.InverseTransformPoint(world) - center;
			return Math.Abs(l.x) <= size.x / 2 && Math.Abs(l.y) <= size.y / 2 && Math.Abs(l.z) <= size.z / 2;
		}
	}

	public class WheelCollider : Collider
	{
		public float motorTorque, brakeTorque;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;
		const float WheelRadius = 0.5f;
		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		/// <summary>
		/// One step for every active, non-kinematic body: its wheels' motor torque drives it along its
		/// forward axis (wheels grip, so it does not slide sideways or tip), velocity and spin are
		/// integrated with drag, and no gravity. A body whose colliders start to overlap another's
		/// gets OnTriggerEnter (either a trigger) or OnCollisionEnter (and is put back where it was).
		/// </summary>
		internal static void Simulate(float dt)
		{
			if (dt <= 0) return;
			List<BoxCollider> all = Engine.AllObjects().Where(g => g.activeInHierarchy)
				.SelectMany(g => g.components.OfType<BoxCollider>()).Where(c => c.enabled).ToList();
			foreach (Rigidbody body in Engine.AllObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Rigidbody>()).Where(b => b && !b.isKinematic).ToList())
			{
				Transform t = body.transform;
				WheelCollider[] wheels = t.gameObject.GetComponentsInChildren<WheelCollider>();
				if (wheels.Length > 0)
				{
					float torque = wheels.Sum(w => w.motorTorque);
					body.velocity += t.forward * (torque / WheelRadius / body.mass * dt);
					body.velocity = t.forward * Vector3.Dot(body.velocity, t.forward);
					body.angularVelocity = new Vector3(0, body.angularVelocity.y, 0);
				}
				body.velocity *= 1 / (1 + body.drag * dt);
				body.angularVelocity *= 1 / (1 + body.angularDrag * dt);
				Vector3 from = t.position;
				Quaternion turnedFrom = t.rotation;
				t.position += body.velocity * dt;
				float spin = body.angularVelocity.magnitude * dt * 180 / Mathf.PI;
				if (spin > 0) t.rotation = Quaternion.AngleAxis(spin, body.angularVelocity) * t.rotation;
				foreach (BoxCollider mine in all.Where(c => c.attachedRigidbody == body))
					foreach (BoxCollider other in all.Where(o => o.attachedRigidbody != body && Overlap(mine.bounds, o.bounds)))
					{
						if (!touching.Add((mine, other))) continue;
						if (mine.isTrigger || other.isTrigger) Engine.SendMessage(t.gameObject, "OnTriggerEnter", other, true, SendMessageOptions.DontRequireReceiver);
						else
						{
							t.position = from;
							t.rotation = turnedFrom;
							Engine.SendMessage(t.gameObject, "OnCollisionEnter", new Collision { collider = other }, true, SendMessageOptions.DontRequireReceiver);
						}
					}
			}
			touching.RemoveWhere(p => !Object.IsNull(p.Item1) && !Object.IsNull(p.Item2) && !Overlap(p.Item1.bounds, p.Item2.bounds) || Object.IsNull(p.Item1) || Object.IsNull(p.Item2));
		}

		static bool Overlap(Bounds a, Bounds b) =>
			Math.Abs(a.center.x - b.center.x) * 2 < a.size.x + b.size.x &&
			Math.Abs(a.center.y - b.center.y) * 2 < a.size.y + b.size.y &&
			Math.Abs(a.center.z - b.center.z) * 2 < a.size.z + b.size.z;

		/// <summary>
		/// Only enabled BoxColliders are tested, and a ray that starts inside a box hits it at
		/// distance 0. Unity casts against every collider shape and does not report a collider that
		/// the ray starts inside.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = default;
			var ray = new Ray(origin, direction);
			bool found = false;
			foreach (BoxCollider c in Engine.AllObjects().Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
				.SelectMany(g => g.components.OfType<BoxCollider>()).Where(c => c.enabled).ToList())
				if (c.Raycast(ray, maxDistance, out RaycastHit h) && (!found || h.distance < hit.distance)) { hit = h; found = true; }
			return found;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) =>
			Raycast(origin, direction, out hit, maxDistance, DefaultRaycastLayers);
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) =>
			Raycast(ray.origin, ray.direction, out hit, maxDistance, DefaultRaycastLayers);
	}
}
