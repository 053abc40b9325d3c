using System;
using UnityEngine;

/// <summary>
/// Textures to and from Base64 PNG text, and height maps to normal maps.
/// </summary>
public static class PNG {

	public static string ToBase64(Texture2D texture) {
		return Convert.ToBase64String(texture.EncodeToPNG());
	}

	/// <summary>
	/// The texture takes the size of the PNG once it is loaded.
	/// </summary>
	public static Texture2D FromBase64(string data, int width, int height) {
		Texture2D texture = new Texture2D(width, height);
		texture.LoadImage(Convert.FromBase64String(data));
		return texture;
	}

	/// <summary>
	/// Reads the source's greyscale as a height field. Each pixel gets 0.5 + 0.5 * n, where n is the
	/// field's normal with its slopes scaled by strength; edges repeat their border pixels.
	/// </summary>
	public static Texture2D ConvertToNormalMap(Texture2D source, float strength) {
		int w = source.width;
		int h = source.height;
		Color[] pixels = source.GetPixels();
		Color[] normals = new Color[w * h];

		Func<int, int, float> height = (x, y) => {
			Color c = pixels[Math.Clamp(y, 0, h - 1) * w + Math.Clamp(x, 0, w - 1)];
			return 0.299f * c.r + 0.587f * c.g + 0.114f * c.b;
		};

		for (int y = 0; y < h; y++) {
			for (int x = 0; x < w; x++) {
				float dx = (height(x + 1, y) - height(x - 1, y)) * 0.5f * strength;
				float dy = (height(x, y + 1) - height(x, y - 1)) * 0.5f * strength;
				Vector3 n = new Vector3(-dx, -dy, 1f).normalized;
				normals[y * w + x] = new Color(0.5f + 0.5f * n.x, 0.5f + 0.5f * n.y, 0.5f + 0.5f * n.z, 1f);
			}
		}

		Texture2D normalMap = new Texture2D(w, h);
		normalMap.SetPixels(normals);
		normalMap.Apply();
		return normalMap;
	}
}
