// A stand-in for the Unity engine, not the engine: textures as pixel arrays. Pixel arrays start at
// the bottom row, as in Unity; PNG files start at the top. PNG encoding is handed on to
// StbImageWriteSharp and decoding to StbImageSharp.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public enum TextureFormat { RGB24, RGBA32 }

	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	/// <summary>Cubemap keeps its faces by (int)face, in this order.</summary>
	public enum CubemapFace { PositiveX, NegativeX, PositiveY, NegativeY, PositiveZ, NegativeZ }

	public class Texture : Object {
		public int width { get; protected set; }
		public int height { get; protected set; }
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
		public int anisoLevel = 1;
		public float mipMapBias;

		public Vector2 texelSize { get { return new Vector2(1f / width, 1f / height); } }
	}

	public class Texture2D : Texture {
		Color[] pixels;

		public Texture2D (int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D (int width, int height, TextureFormat format, bool mipmap) {
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		public void SetPixels (Color[] colors) { pixels = (Color[])colors.Clone(); }
		public Color[] GetPixels () { return (Color[])pixels.Clone(); }
		public Color32[] GetPixels32 () { return pixels.Select(c => (Color32)c).ToArray(); }

		/// <summary>Input: sets one pixel; x and y must lie inside the texture.</summary>
		public void SetPixel (int x, int y, Color color) { pixels[y * width + x] = color; }

		/// <summary>Coordinates outside the texture repeat or clamp as wrapMode says.</summary>
		public Color GetPixel (int x, int y) {
			if (wrapMode == TextureWrapMode.Clamp) {
				x = Math.Clamp(x, 0, width - 1);
				y = Math.Clamp(y, 0, height - 1);
			} else {
				x = (x % width + width) % width;
				y = (y % height + height) % height;
			}
			return pixels[y * width + x];
		}

		/// <summary>Nothing to upload here.</summary>
		public void Apply () { }

		public byte[] EncodeToPNG () {
			byte[] data = new byte[width * height * 4];
			for (int row = 0; row < height; row++) {
				for (int x = 0; x < width; x++) {
					Color32 c = pixels[(height - 1 - row) * width + x];
					int i = (row * width + x) * 4;
					data[i] = c.r;
					data[i + 1] = c.g;
					data[i + 2] = c.b;
					data[i + 3] = c.a;
				}
			}
			using (MemoryStream stream = new MemoryStream()) {
				new StbImageWriteSharp.ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
				return stream.ToArray();
			}
		}

		/// <summary>Takes the image's size and pixels; false when the bytes are no image.</summary>
		public bool LoadImage (byte[] data) {
			StbImageSharp.ImageResult image;
			try {
				image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			} catch (Exception) {
				return false;
			}
			width = image.Width;
			height = image.Height;
			pixels = new Color[width * height];
			for (int row = 0; row < height; row++) {
				for (int x = 0; x < width; x++) {
					int i = (row * width + x) * 4;
					pixels[(height - 1 - row) * width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
				}
			}
			return true;
		}
	}

	public class Cubemap : Texture {
		readonly Color[][] faces = new Color[6][];

		public Cubemap (int size, TextureFormat format, bool mipmap) {
			width = size;
			height = size;
			for (int i = 0; i < 6; i++) faces[i] = new Color[size * size];
		}

		/// <summary>Input: fills one face.</summary>
		public void SetPixels (Color[] colors, CubemapFace face) { faces[(int)face] = (Color[])colors.Clone(); }
		public Color[] GetPixels (CubemapFace face) { return (Color[])faces[(int)face].Clone(); }
	}
}
