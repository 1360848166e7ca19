/*
 * Static icon helpers whose bodies do nothing as written; GetTex always returns null, so no
 * texture is produced.
 */
using UnityEngine;

public class FHierarchyIcons {
	static FHierarchyIcons() {
	}

	private static void EvaluateIcons(int instanceId, Rect selectionRect) {
	}

	private static void DrawIcon(string texName, Rect rect) {
	}

	private static Texture2D GetTex(string name) {
		return null;
	}
}
