// Stand-in for the Unity engine (UnityEngine): cameras only project points and rays, nothing is rendered.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5;
		public float fieldOfView = 60;
		public float nearClipPlane = 0.3f;
		public int cullingMask = -1;

		// The first enabled camera tagged MainCamera (FindObjectsOfType gives active ones only).
		public static Camera main
		{
			get
			{
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.tag == "MainCamera") return c;
				}
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }

		float aspect { get { return (float)Screen.width / Screen.height; } }

		// Half the view's size at one unit in front (perspective) or in world units (orthographic).
		Vector2 HalfExtent()
		{
			float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			return new Vector2(h * aspect, h);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector2 e = HalfExtent();
			float nx = position.x / Screen.width * 2 - 1, ny = position.y / Screen.height * 2 - 1;
			Quaternion rot = transform.rotation;
			if (orthographic)
				return new Ray(transform.position + rot * new Vector3(nx * e.x, ny * e.y, nearClipPlane), rot * Vector3.forward);
			Vector3 dir = rot * new Vector3(nx * e.x, ny * e.y, 1);
			return new Ray(transform.position + dir * nearClipPlane, dir);
		}

		// x, y in pixels; z is the distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 e = HalfExtent();
			float k = orthographic ? 1 : (Mathf.Abs(p.z) < 1e-6f ? 1e-6f : p.z);
			return new Vector3((p.x / (k * e.x) + 1) / 2 * Screen.width, (p.y / (k * e.y) + 1) / 2 * Screen.height, p.z);
		}
	}
}
