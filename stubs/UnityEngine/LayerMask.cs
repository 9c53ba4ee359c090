// Stand-in for the Unity engine (UnityEngine): LayerMask and the project's layer names. Plain, no renderer, no physics engine, no network.
namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] names = new string[32];
		static LayerMask()
		{
			string[] n = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
				"Ground", "Couvert", "DropElement", "BoudinLabel", "Bots", "Menu", "Player", "GUI", "NGUI" };
			n.CopyTo(names, 0);
		}

		int mMask;
		public int value { get { return mMask; } set { mMask = value; } }
		public static implicit operator int(LayerMask m) { return m.mMask; }
		public static implicit operator LayerMask(int i) { return new LayerMask { mMask = i }; }

		// -1 for an unknown name.
		public static int NameToLayer(string layerName) { return layerName == null ? -1 : System.Array.IndexOf(names, layerName); }
	}
}
