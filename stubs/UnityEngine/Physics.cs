// Stand-in for the Unity engine (UnityEngine): colliders are boxes, casts are plain geometry, no physics engine.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		// Nothing here collides.
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { }

		public static bool Raycast(Ray ray, out RaycastHit hit, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray, 0, out hit, distance, layerMask);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(new Ray(origin, direction), 0, out hit, distance, layerMask);
		}
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hit, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray, radius, out hit, distance, layerMask);
		}

		// Nearest box hit along the ray; a sphere cast tests the box grown by the radius.
		static bool Cast(Ray ray, float radius, out RaycastHit hit, float distance, int layerMask)
		{
			hit = new RaycastHit();
			hit.distance = Mathf.Infinity;
			// Only BoxCollider objects are tested here, so casts pass through sphere, capsule and
			// mesh colliders, which Unity's Physics would hit.
			foreach (Object o in Object.FindObjectsOfType(typeof(BoxCollider)))
			{
				BoxCollider box = (BoxCollider)o;
				if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
				Vector3 o2 = ray.origin, d2 = ray.direction, scale = Vector3.one;
				ToLocal(box.transform, ref o2, ref d2, ref scale);
				Vector3 half = Vector3.Scale(box.size, new Vector3(0.5f, 0.5f, 0.5f));
				// Each half-extent grows by the radius in local units, so the sphere cast tests a
				// box with square edges and corners; Unity sweeps a true sphere, so near a box's
				// edge this stub can report a hit that Unity would not.
				for (int i = 0; i < 3; i++) half[i] = Mathf.Abs(half[i]) + radius / Mathf.Max(Mathf.Abs(scale[i]), 1e-6f);
				Vector3 min = box.center - half, max = box.center + half;
				float tIn = float.NegativeInfinity, tOut = float.PositiveInfinity;
				int axis = 0; float side = 0;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					if (Mathf.Abs(d2[i]) < 1e-9f) { miss = o2[i] < min[i] || o2[i] > max[i]; continue; }
					float t1 = (min[i] - o2[i]) / d2[i], t2 = (max[i] - o2[i]) / d2[i];
					float s = -1;
					if (t1 > t2) { float t = t1; t1 = t2; t2 = t; s = 1; }
					if (t1 > tIn) { tIn = t1; axis = i; side = s; }
					if (t2 < tOut) tOut = t2;
					miss = tIn > tOut;
				}
				// a cast starting inside a box does not hit it
				if (miss || tIn < 0 || tIn > distance || tIn >= hit.distance) continue;
				Vector3 n = Vector3.zero;
				n[axis] = side;
				n = box.transform.rotation * n;
				hit.distance = tIn;
				hit.normal = n;
				hit.point = ray.GetPoint(tIn) - n * radius;
				hit.collider = box;
			}
			return hit.collider != null;
		}

		// World ray into the box's local space, undoing each parent's position, rotation and scale.
		static void ToLocal(Transform t, ref Vector3 origin, ref Vector3 dir, ref Vector3 scale)
		{
			if (t.parent != null) ToLocal(t.parent, ref origin, ref dir, ref scale);
			Quaternion inv = Quaternion.Inverse(t.localRotation);
			Vector3 s = t.localScale;
			Vector3 inverse = new Vector3(1 / NonZero(s.x), 1 / NonZero(s.y), 1 / NonZero(s.z));
			origin = Vector3.Scale(inv * (origin - t.localPosition), inverse);
			dir = Vector3.Scale(inv * dir, inverse);
			scale = Vector3.Scale(scale, s);
		}
		static float NonZero(float f) { return Mathf.Abs(f) < 1e-9f ? 1e-9f : f; }
	}
}
