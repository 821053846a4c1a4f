// Stand-in for the Unity engine's physics: rigid bodies that keep their velocity, take forces and
// move under gravity in the fixed step; colliders as state; no collision detection (the host
// reports contacts through Engine.contact); a ray cast hits the object the pointer is on when the
// ray comes from the camera through the pointer. Not Unity's code.
using System;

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
		public bool isKinematic;
		public bool useGravity = true;
		public float mass = 1.0f;
		public RigidbodyConstraints constraints;
		bool sleeping;

		public Vector3 position {
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation {
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		public void AddForce(Vector3 force) {
			AddForce(force, ForceMode.Force);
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
			return sleeping;
		}

		public void Sleep() {
			sleeping = true;
			velocity = Vector3.zero;
			angularVelocity = Vector3.zero;
		}

		public void WakeUp() {
			sleeping = false;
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
			transform.position += velocity * dt;
			if(angularVelocity.sqrMagnitude > 0) {
				transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
			}
		}
	}

	public class Collider : Component {
		public bool isTrigger;
		public bool enabled = true;
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class SphereCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;
	}

	public class Collision {
		public Collision(Collider other) {
			collider = other;
		}

		public Collider collider { get; private set; }

		public GameObject gameObject {
			get { return collider == null ? null : collider.gameObject; }
		}

		public Transform transform {
			get { return collider == null ? null : collider.transform; }
		}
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

		public Transform transform {
			get { return collider == null ? null : collider.transform; }
		}
	}

	public static class Physics {
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = new RaycastHit();
			GameObject target = Engine.pointerTarget;
			if(!ray.fromPointer || target == null || !target.activeInHierarchy || (layerMask & (1 << target.layer)) == 0) {
				return false;
			}
			Collider c = target.GetComponent<Collider>();
			if(c == null) {
				return false;
			}
			hitInfo.collider = c;
			hitInfo.point = target.transform.position;
			hitInfo.distance = Vector3.Distance(ray.origin, hitInfo.point);
			return true;
		}
	}
}
