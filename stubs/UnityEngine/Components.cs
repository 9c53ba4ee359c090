// Stand-in for the Unity engine (UnityEngine): components that hold values; agents walk straight lines, nothing is drawn or heard.
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public static partial class Engine
	{
		// Called by the frame loop once a frame, after the scripts' Update: the active agents walk.
		internal static void UpdateComponents()
		{
			foreach (Object o in Object.FindObjectsOfType(typeof(NavMeshAgent)))
				((NavMeshAgent)o).Walk();
		}
	}

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		bool hasDestination, stopped;
		Vector3 target;

		public Vector3 destination { get { return hasDestination ? target : transform.position; } set { SetDestination(value); } }

		public bool SetDestination(Vector3 point)
		{
			target = point;
			hasDestination = true;
			stopped = false;
			return true;
		}
		public void ResetPath() { hasDestination = false; }
		public void Stop() { stopped = true; }
		public void Move(Vector3 offset) { transform.position += offset; }

		// One frame of walking on a straight line, facing the way it goes.
		internal void Walk()
		{
			if (!enabled || !hasDestination || stopped) return;
			Vector3 pos = transform.position, to = target - pos;
			to.y = 0;
			if (to.sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(to);
			transform.position = Vector3.MoveTowards(pos, target, speed * Time.deltaTime);
			if (Vector3.Distance(transform.position, target) <= 1e-4f) hasDestination = false;
		}
	}

	// No collisions: the controller moves by the whole offset.
	public class CharacterController : Collider
	{
		public void Move(Vector3 motion) { transform.position += motion; }
	}

	public class AudioListener : Behaviour { }

	public class Light : Behaviour
	{
		public float intensity = 1;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public bool castShadows = true, receiveShadows = true;
		public Material material;
	}

	public class LineRenderer : Renderer
	{
		public float startWidth = 1, endWidth = 1;
		Vector3[] positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public Vector3 GetPosition(int index) { return positions[index]; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	public class GUITexture : Behaviour
	{
		public Rect pixelInset;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Texture texture;

		// pixelInset is placed from the object's position in screen fractions.
		public bool HitTest(Vector3 screenPosition)
		{
			Vector3 p = transform.position;
			Rect r = new Rect(pixelInset.x + p.x * Screen.width, pixelInset.y + p.y * Screen.height, pixelInset.width, pixelInset.height);
			return r.Contains(screenPosition);
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	// Pixels are not kept: a texture is its name and size, and encodes to a blank picture.
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		// Takes the size from a PNG header; anything else is refused.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = BigEndian(data, 16);
			height = BigEndian(data, 20);
			return true;
		}
		static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }

		public void ReadPixels(Rect source, int destX, int destY) { }

		// A real PNG: black RGB pixels of the texture's size.
		public byte[] EncodeToPNG()
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			WriteBigEndian(header, 0, width);
			WriteBigEndian(header, 4, height);
			header[8] = 8; header[9] = 2;
			Chunk(png, "IHDR", header);
			MemoryStream pixels = new MemoryStream();
			using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + 3 * width]; // filter byte 0, then black pixels
				for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
			}
			Chunk(png, "IDAT", pixels.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void WriteBigEndian(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] b = new byte[12 + data.Length];
			WriteBigEndian(b, 0, data.Length);
			for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
			data.CopyTo(b, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
			}
			WriteBigEndian(b, 8 + data.Length, (int)~crc);
			s.Write(b, 0, b.Length);
		}
	}

	public class Gyroscope
	{
		public bool enabled;
		public Quaternion attitude = Quaternion.identity;
	}

	public static class SystemInfo
	{
		// A desktop has none; a host or test may pretend otherwise.
		public static bool supportsGyroscope { get; set; }
	}

	public enum CursorMode { Auto }

	public static class Cursor
	{
		public static void SetCursor(Texture2D cursor, Vector2 hotspot, CursorMode mode) { Engine.CursorTexture = cursor; }
	}
}
