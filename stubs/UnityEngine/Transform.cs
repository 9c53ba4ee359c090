// Stand-in for the Unity engine (UnityEngine): Transform, the hierarchy and its maths. Plain, no renderer, no physics engine, no network.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unity's Transform also has SetParent, childCount, GetChild, Translate and
	/// TransformDirection; this stub offers none of them, so hierarchy changes go through the
	/// parent property.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal Vector3 lp = Vector3.zero, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;
		Transform mParent;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return mParent == null ? lp : mParent.TransformPoint(lp); }
			set { lp = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return mParent == null ? lr : mParent.rotation * lr; }
			set { lr = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// The scales are multiplied axis by axis, with the rotations between levels ignored; Unity
		/// derives lossyScale from the full matrix, so results differ when a non-uniformly scaled
		/// parent is rotated.
		/// </summary>
		public Vector3 lossyScale { get { return mParent == null ? ls : Vector3.Scale(mParent.lossyScale, ls); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = lp + lr * Vector3.Scale(ls, p);
			return mParent == null ? v : mParent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (mParent != null) p = mParent.InverseTransformPoint(p);
			p = Quaternion.Inverse(lr) * (p - lp);
			return new Vector3(p.x / ls.x, p.y / ls.y, p.z / ls.z);
		}

		// Keeps the world position, rotation and (roughly) scale.
		public Transform parent
		{
			get { return mParent; }
			set
			{
				if (value == mParent) return;
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				bool was = gameObject.activeInHierarchy;
				SetParentRaw(value);
				position = p;
				rotation = r;
				Vector3 ps = mParent == null ? Vector3.one : mParent.lossyScale;
				ls = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
				Engine.ActiveChanged(gameObject, was);
			}
		}

		internal void SetParentRaw(Transform p)
		{
			if (mParent != null) mParent.children.Remove(this);
			else Engine.roots.Remove(gameObject);
			mParent = p;
			if (p != null) p.children.Add(this);
			else if (!gameObject.template) Engine.roots.Add(gameObject);
		}

		public Transform root { get { return mParent == null ? this : mParent.root; } }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.mParent) if (t == p) return true;
			return false;
		}

		// A child by name, or a descendant by path "A/B"; inactive ones too.
		public Transform FindChild(string name) { return Find(name); }
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public void Rotate(Vector3 eulerAngles) { lr = lr * Quaternion.Euler(eulerAngles); }

		// The old form: a world axis through the object's own position, the angle in radians.
		public void RotateAround(Vector3 axis, float angle) { rotation = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis) * rotation; }
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
		}
	}
}
