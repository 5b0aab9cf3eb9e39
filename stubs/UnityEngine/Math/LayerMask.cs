// Stand-in for the Unity engine: UnityEngine.LayerMask (layer bit mask and the layer-name table).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		int _mask;

		// Unity's built-in layers; a project's own layer names (from its tag manager, which is not here)
		// get the first free user slot (8..31) the first time they are asked for, and keep it.
		static readonly string[] _names = new string[32];
		static readonly object _lock = new object();

		static LayerMask()
		{
			_names[0] = "Default"; _names[1] = "TransparentFX"; _names[2] = "Ignore Raycast";
			_names[4] = "Water"; _names[5] = "UI";
		}

		public int value { get => _mask; set => _mask = value; }

		public static implicit operator int(LayerMask mask) => mask._mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { _mask = intVal };

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (_lock)
			{
				for (int i = 0; i < 32; i++) if (_names[i] == layerName) return i;
				for (int i = 8; i < 32; i++) if (_names[i] == null) { _names[i] = layerName; return i; }
				return -1;
			}
		}

		public static int GetMask(params string[] layerNames)
		{
			if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
			int mask = 0;
			foreach (string n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
