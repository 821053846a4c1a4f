// Stand-in for the Unity engine's Transform and RectTransform: a parent/child hierarchy with local
// position, rotation and scale, and the moves the game scripts call. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine {
	public enum Space {
		World,
		Self
	}

	public class Transform : Component {
		internal Transform parentTr;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal void copyFrom(Transform other) {
			localPosition = other.localPosition;
			localRotation = other.localRotation;
			localScale = other.localScale;
			parentTr = other.parentTr;
			children = other.children;
			foreach(Transform child in children) {
				child.parentTr = this;
			}
			if(parentTr != null) {
				parentTr.children[parentTr.children.IndexOf(other)] = this;
			}
		}

		public Transform parent {
			get { return parentTr; }
			set {
				Vector3 pos = position;
				Quaternion rot = rotation;
				Vector3 scale = lossyScale;
				bool was = gameObject.activeInHierarchy;
				setParent(value);
				position = pos;
				rotation = rot;
				Vector3 ps = parentTr == null ? Vector3.one : parentTr.lossyScale;
				localScale = new Vector3(scale.x / nonZero(ps.x), scale.y / nonZero(ps.y), scale.z / nonZero(ps.z));
				if(was != gameObject.activeInHierarchy) {
					Engine.activationChanged(gameObject, !was);
				}
			}
		}

		static float nonZero(float f) {
			return f == 0.0f ? 1.0f : f;
		}

		internal void setParent(Transform value) {
			if(parentTr != null) {
				parentTr.children.Remove(this);
			}
			parentTr = value;
			if(value != null) {
				value.children.Add(this);
			}
		}

		public void SetParent(Transform value, bool worldPositionStays) {
			if(worldPositionStays) {
				parent = value;
			}
			else {
				setParent(value);
			}
		}

		public bool IsChildOf(Transform parent) {
			for(Transform t = this; t != null; t = t.parentTr) {
				if(t == parent) {
					return true;
				}
			}
			return false;
		}

		public Transform root {
			get { return parentTr == null ? this : parentTr.root; }
		}

		public int childCount {
			get { return children.Count; }
		}

		public int GetChildCount() {
			return children.Count;
		}

		public Transform GetChild(int index) {
			return children[index];
		}

		public Transform Find(string name) {
			// This matches a direct child's name only, where Unity also accepts a path of names
			// split by '/' and searches down it.
			foreach(Transform child in children) {
				if(child.name == name) {
					return child;
				}
			}
			return null;
		}

		public Vector3 lossyScale {
			get {
				Vector3 ps = parentTr == null ? Vector3.one : parentTr.lossyScale;
				return new Vector3(ps.x * localScale.x, ps.y * localScale.y, ps.z * localScale.z);
			}
		}

		public Vector3 position {
			get { return parentTr == null ? localPosition : parentTr.TransformPoint(localPosition); }
			set { localPosition = parentTr == null ? value : parentTr.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parentTr == null ? localRotation : parentTr.rotation * localRotation; }
			set { localRotation = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value; }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles {
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 forward {
			get { return rotation * Vector3.forward; }
		}

		public Vector3 up {
			get { return rotation * Vector3.up; }
		}

		public Vector3 right {
			get { return rotation * Vector3.right; }
		}

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 s = lossyScale;
			return position + rotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z);
		}

		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 s = lossyScale;
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(local.x / nonZero(s.x), local.y / nonZero(s.y), local.z / nonZero(s.z));
		}

		public void Translate(Vector3 translation) {
			Translate(translation, Space.Self);
		}

		public void Translate(Vector3 translation, Space relativeTo) {
			position += relativeTo == Space.World ? translation : rotation * translation;
		}

		public void Rotate(Vector3 eulerAngles) {
			Rotate(eulerAngles, Space.Self);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) {
			Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
		}

		public void Rotate(Vector3 eulerAngles, Space relativeTo) {
			Quaternion q = Quaternion.Euler(eulerAngles);
			if(relativeTo == Space.Self) {
				localRotation = localRotation * q;
			}
			else {
				rotation = q * rotation;
			}
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}

	public sealed class RectTransform : Transform {
		public Vector2 sizeDelta = new Vector2(100.0f, 30.0f);

		public Rect rect {
			// The rect is always centered on the transform, as with a pivot in the middle. Unity
			// places the rect by the pivot.
			get { return new Rect(-sizeDelta.x / 2.0f, -sizeDelta.y / 2.0f, sizeDelta.x, sizeDelta.y); }
		}
	}
}
