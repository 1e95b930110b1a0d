// Stand-in for UnityEngine.Transform (Unity engine): position, rotation and scale of a GameObject in a parent/child
// tree. World values compose through the parents (world = parent position + parent rotation * (parent scale * local));
// setting the parent keeps the world position. Enumerating a Transform yields its children.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPositionValue = Vector3.zero;
		Quaternion localRotationValue = Quaternion.identity;
		Vector3 localScaleValue = Vector3.one;

		internal Transform() {
		}

		public Transform parent {
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform newParent) {
			SetParent(newParent, true);
		}

		/// <summary>Re-parents (keeping the world position, rotation and scale when asked); a child of a prefab becomes
		/// an asset too. Activation changes run OnEnable/OnDisable as SetActive does.</summary>
		public void SetParent(Transform newParent, bool worldPositionStays) {
			if (ReferenceEquals(newParent, parentTransform))
				return;
			if (!ReferenceEquals(newParent, null)) {
				if (newParent.destroyed)
					return;
				for (Transform t = newParent; !ReferenceEquals(t, null); t = t.parentTransform)
					if (ReferenceEquals(t, this)) {
						Debug.LogError("Transform.parent: '" + name + "' can't be a child of its own child");
						return;
					}
			}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			EngineHost.ChangeHierarchy(owner, () => {
				if (!ReferenceEquals(parentTransform, null))
					parentTransform.children.Remove(this);
				parentTransform = newParent;
				if (!ReferenceEquals(newParent, null)) {
					newParent.children.Add(this);
					if (newParent.owner.isAsset)
						EngineHost.MarkAsset(owner);
				}
				if (worldPositionStays) {
					position = worldPosition;
					rotation = worldRotation;
					localScaleValue = ReferenceEquals(newParent, null) ? worldScale : Divide(worldScale, newParent.lossyScale);
				}
			});
		}

		internal void AttachSilently(Transform newParent) {
			parentTransform = newParent;
			newParent.children.Add(this);
		}

		internal void DetachSilently() {
			if (!ReferenceEquals(parentTransform, null))
				parentTransform.children.Remove(this);
			parentTransform = null;
		}

		public Transform root {
			get {
				Transform t = this;
				while (!ReferenceEquals(t.parentTransform, null))
					t = t.parentTransform;
				return t;
			}
		}

		public Vector3 localPosition {
			get { return localPositionValue; }
			set { localPositionValue = value; }
		}

		public Quaternion localRotation {
			get { return localRotationValue; }
			set { localRotationValue = value; }
		}

		public Vector3 localScale {
			get { return localScaleValue; }
			set { localScaleValue = value; }
		}

		public Vector3 localEulerAngles {
			get { return localRotationValue.eulerAngles; }
			set { localRotationValue = Quaternion.Euler(value); }
		}

		public Vector3 position {
			get { return ReferenceEquals(parentTransform, null) ? localPositionValue : parentTransform.TransformPoint(localPositionValue); }
			set { localPositionValue = ReferenceEquals(parentTransform, null) ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return ReferenceEquals(parentTransform, null) ? localRotationValue : parentTransform.rotation * localRotationValue; }
			set { localRotationValue = ReferenceEquals(parentTransform, null) ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		/// <summary>World scale (the product of the local scales; rotation is not taken into account).</summary>
		public Vector3 lossyScale {
			get { return ReferenceEquals(parentTransform, null) ? localScaleValue : Vector3.Scale(parentTransform.lossyScale, localScaleValue); }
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

		public Vector3 TransformPoint(Vector3 point) {
			return position + rotation * Vector3.Scale(lossyScale, point);
		}

		public Vector3 InverseTransformPoint(Vector3 point) {
			return Divide(Quaternion.Inverse(rotation) * (point - position), lossyScale);
		}

		public Vector3 TransformDirection(Vector3 direction) {
			return rotation * direction;
		}

		public Vector3 InverseTransformDirection(Vector3 direction) {
			return Quaternion.Inverse(rotation) * direction;
		}

		static Vector3 Divide(Vector3 v, Vector3 by) {
			return new Vector3(by.x == 0f ? 0f : v.x / by.x, by.y == 0f ? 0f : v.y / by.y, by.z == 0f ? 0f : v.z / by.z);
		}

		/// <summary>Moves along the object's own axes (Space.Self, the default) or the world axes.</summary>
		public void Translate(Vector3 translation) {
			Translate(translation, Space.Self);
		}

		public void Translate(Vector3 translation, Space relativeTo) {
			if (relativeTo == Space.World)
				position = position + translation;
			else
				position = position + TransformDirection(translation);
		}

		public void Translate(float x, float y, float z) {
			Translate(new Vector3(x, y, z), Space.Self);
		}

		public void Translate(float x, float y, float z, Space relativeTo) {
			Translate(new Vector3(x, y, z), relativeTo);
		}

		/// <summary>Rotates by Euler angles (degrees) about the object's own axes (default) or the world axes.</summary>
		public void Rotate(Vector3 eulerAngles) {
			Rotate(eulerAngles, Space.Self);
		}

		public void Rotate(Vector3 eulerAngles, Space relativeTo) {
			Quaternion q = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self)
				localRotationValue = localRotationValue * q;
			else
				rotation = q * rotation;
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) {
			Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) {
			Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
		}

		public void Rotate(Vector3 axis, float angle) {
			Rotate(axis, angle, Space.Self);
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self)
				localRotationValue = localRotationValue * q;
			else
				rotation = q * rotation;
		}

		public int childCount {
			get { return children.Count; }
		}

		public int GetChildCount() {
			return children.Count;
		}

		public Transform GetChild(int index) {
			if (index < 0 || index >= children.Count)
				throw new ArgumentOutOfRangeException("index", "Transform child out of bounds");
			return children[index];
		}

		/// <summary>A child by name, or a descendant by "a/b" path (inactive ones included); null if none.</summary>
		public Transform Find(string name) {
			if (name == null)
				return null;
			Transform current = this;
			foreach (string part in name.Split('/')) {
				if (part.Length == 0)
					continue;
				Transform next = null;
				foreach (Transform child in current.children)
					if (child.owner.name == part) {
						next = child;
						break;
					}
				if (ReferenceEquals(next, null))
					return null;
				current = next;
			}
			return current;
		}

		public Transform FindChild(string name) {
			return Find(name);
		}

		public bool IsChildOf(Transform parent) {
			for (Transform t = this; !ReferenceEquals(t, null); t = t.parentTransform)
				if (ReferenceEquals(t, parent))
					return true;
			return false;
		}

		public void DetachChildren() {
			foreach (Transform child in children.ToArray())
				child.parent = null;
		}

		public int GetSiblingIndex() {
			// A root object always gives 0 here, whereas Unity gives its index among the root
			// objects of its scene.
			return ReferenceEquals(parentTransform, null) ? 0 : parentTransform.children.IndexOf(this);
		}

		/// <summary>Enumerates a snapshot of the children, so the loop body may re-parent or destroy them.</summary>
		public IEnumerator GetEnumerator() {
			// Unity's enumerator reads the live child list by index, so re-parenting or destroying
			// children inside a loop there can skip some of them. A loop that works against this
			// snapshot can therefore behave differently in Unity.
			return children.ToArray().GetEnumerator();
		}

		internal void CopyLocalFrom(Transform other) {
			localPositionValue = other.localPositionValue;
			localRotationValue = other.localRotationValue;
			localScaleValue = other.localScaleValue;
		}
	}
}
