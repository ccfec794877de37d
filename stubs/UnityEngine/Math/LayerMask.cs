// Stand-in for the Unity engine (UnityEngine): LayerMask, with a fixed table of the project's layer names. Not Unity's code; written from the game's calls.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		static readonly string[] names = new string[32];

		static LayerMask()
		{
			names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
			names[8] = "Static"; names[9] = "Dynamic"; names[10] = "Character"; names[11] = "Vehicle"; names[12] = "CharacterSupport";
			names[13] = "Obstacle"; names[14] = "Trigger"; names[15] = "AdditionalCharacter"; names[16] = "AdditionalVehicle"; names[17] = "AdditionalCharacterSupport";
		}

		[SerializeField] int m_Bits;

		public int value { get { return m_Bits; } set { m_Bits = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Bits; }
		public static implicit operator LayerMask(int bits) { LayerMask m = new LayerMask(); m.m_Bits = bits; return m; }

		public static int NameToLayer(string layerName) { return layerName == null ? -1 : Array.IndexOf(names, layerName); }
		public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? names[layer] ?? "" : ""; }

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int l = NameToLayer(n);
				if (l >= 0) mask |= 1 << l;
			}
			return mask;
		}
	}
}
