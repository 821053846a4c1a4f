// Stand-in for the Unity engine's physics: rigid bodies that keep their velocity, take forces and
// move under gravity in the fixed step. No collision detection: the host reports contacts
// through Engine.contact, and a body rests on what it touches, with friction, until the contact
// ends. A ray from the camera through the pointer hits the object the pointer is on; other rays
// are tested against the colliders' bounds. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum ForceMode {
		Force,
		Acceleration,
		Impulse,
		VelocityChange
	}

	[Flags]
	public enum RigidbodyConstraints {
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public Vector3 centerOfMass;
		bool kinematic;
		public bool useGravity = true;
		public float mass = 1.0f;
		public RigidbodyConstraints constraints;
		bool sleeping;
		[NonSerialized]
		internal List<Collider> supports = new List<Collider>();
		internal float supportHeight;
		const float friction = 0.6f;

		// A body moved by its script leaves what it rested on.
		public bool isKinematic {
			get { return kinematic; }
			set {
				kinematic = value;
				if(value) {
					supports.Clear();
				}
			}
		}

		public Vector3 position {
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation {
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		public void AddForce(Vector3 force, ForceMode mode) {
			sleeping = false;
			switch(mode) {
				case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / mass); break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}

		public bool IsSleeping() {
			return sleeping || (supports.Count > 0 && velocity.sqrMagnitude < 1e-6f);
		}

		public void Sleep() {
			sleeping = true;
			velocity = Vector3.zero;
			angularVelocity = Vector3.zero;
		}

		bool frozen(RigidbodyConstraints c) {
			return (constraints & c) != 0;
		}

		internal void integrate(float dt) {
			if(isKinematic || sleeping) {
				return;
			}
			if(useGravity) {
				velocity += Physics.gravity * dt;
			}
			if(frozen(RigidbodyConstraints.FreezePositionX)) velocity.x = 0;
			if(frozen(RigidbodyConstraints.FreezePositionY)) velocity.y = 0;
			if(frozen(RigidbodyConstraints.FreezePositionZ)) velocity.z = 0;
			if(frozen(RigidbodyConstraints.FreezeRotationX)) angularVelocity.x = 0;
			if(frozen(RigidbodyConstraints.FreezeRotationY)) angularVelocity.y = 0;
			if(frozen(RigidbodyConstraints.FreezeRotationZ)) angularVelocity.z = 0;
			supports.RemoveAll(c => c == null || !c.gameObject.activeInHierarchy);
			if(supports.Count > 0) {
				Vector3 flat = new Vector3(velocity.x, 0, velocity.z);
				float speed = flat.magnitude;
				float slowed = Mathf.Max(0.0f, speed - friction * Mathf.Abs(Physics.gravity.y) * dt);
				if(speed > 0.0f) {
					flat = flat * (slowed / speed);
					velocity.x = flat.x;
					velocity.z = flat.z;
				}
			}
			Vector3 next = transform.position + velocity * dt;
			if(supports.Count > 0 && velocity.y < 0 && next.y <= supportHeight) {
				velocity.y = 0;
				next.y = supportHeight;
			}
			transform.position = next;
			if(angularVelocity.sqrMagnitude > 0) {
				transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
			}
		}
	}

	public class Collider : Component {
		public bool isTrigger;
		public bool enabled = true;

		internal virtual void bounds(out Vector3 min, out Vector3 max) {
			min = max = transform.position;
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override void bounds(out Vector3 min, out Vector3 max) {
			Vector3 s = transform.lossyScale;
			Vector3 half = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) / 2.0f;
			Vector3 c = transform.TransformPoint(center);
			min = c - half;
			max = c + half;
		}
	}

	public class SphereCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;

		internal override void bounds(out Vector3 min, out Vector3 max) {
			Vector3 s = transform.lossyScale;
			// The sphere is tested as the cube around it, so rays past its corners still hit.
			// Unity tests the sphere itself.
			float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			Vector3 c = transform.TransformPoint(center);
			min = c - Vector3.one * r;
			max = c + Vector3.one * r;
		}
	}

	public class Collision {
		public Collision(Collider other) {
			collider = other;
		}

		public Collider collider { get; private set; }
	}

	public struct Ray {
		public Vector3 origin;
		public Vector3 direction;
		internal bool fromPointer;

		public Ray(Vector3 origin, Vector3 direction) {
			this.origin = origin;
			this.direction = direction.normalized;
			fromPointer = false;
		}
	}

	public struct RaycastHit {
		public Collider collider { get; internal set; }
		public float distance { get; internal set; }
		public Vector3 point { get; internal set; }
	}

	public static class Physics {
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = new RaycastHit();
			if(ray.fromPointer) {
				return pointerHit(ray, ref hitInfo, layerMask);
			}
			// Other rays are tested against the colliders' axis-aligned bounds.
			bool hit = false;
			foreach(Collider c in Engine.live<Collider>()) {
				if(!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) {
					continue;
				}
				Vector3 min, max;
				c.bounds(out min, out max);
				float distance;
				if(slab(ray, min, max, out distance) && distance <= maxDistance && (!hit || distance < hitInfo.distance)) {
					hit = true;
					hitInfo.collider = c;
					hitInfo.distance = distance;
					hitInfo.point = ray.origin + ray.direction * distance;
				}
			}
			return hit;
		}

		static bool slab(Ray ray, Vector3 min, Vector3 max, out float distance) {
			float near = 0.0f;
			float far = float.PositiveInfinity;
			distance = 0.0f;
			for(int i = 0; i < 3; ++i) {
				if(Mathf.Abs(ray.direction[i]) < 1e-8f) {
					if(ray.origin[i] < min[i] || ray.origin[i] > max[i]) {
						return false;
					}
					continue;
				}
				float t1 = (min[i] - ray.origin[i]) / ray.direction[i];
				float t2 = (max[i] - ray.origin[i]) / ray.direction[i];
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
				if(near > far) {
					return false;
				}
			}
			// A ray starting inside the bounds keeps near at 0 and hits at distance 0. Unity does
			// not report colliders that contain the ray's origin.
			distance = near;
			return true;
		}

		static bool pointerHit(Ray ray, ref RaycastHit hitInfo, int layerMask) {
			GameObject target = Engine.pointerTarget;
			if(target == null || !target.activeInHierarchy || (layerMask & (1 << target.layer)) == 0) {
				return false;
			}
			Collider c = target.GetComponent<Collider>();
			if(c == null) {
				return false;
			}
			hitInfo.collider = c;
			// The point is the target's position, and the distance is measured to it. In Unity
			// both refer to where the ray meets the collider's surface.
			hitInfo.point = target.transform.position;
			hitInfo.distance = Vector3.Distance(ray.origin, hitInfo.point);
			return true;
		}
	}
}
