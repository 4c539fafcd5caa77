// Stand-in for the Unity engine (UnityEngine assets and built-in components): Sprite, Texture,
// Texture2D, Renderer, SpriteRenderer, TextMesh, Camera, AudioSource, ParticleSystem, Collider,
// BoxCollider, Ray, RaycastHit, Physics, Canvas, CanvasRenderer. Plain state, no rendering, no
// sound, no physics scene; the camera's point maths is real for an orthographic camera.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public enum TextureFormat { RGB24 = 3 }

	/// <summary>A blank texture: only its size is kept.</summary>
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

		/// <summary>Takes the size from a PNG header; other data is refused (false), as bytes the
		/// engine cannot decode are.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
				return false;
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}

		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
		/// <summary>Nothing is rendered, so there is no picture: an empty JPEG stream (SOI, EOI).</summary>
		public byte[] EncodeToJPG() => new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 };
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect };
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class Camera : Behaviour
	{
		static readonly List<Camera> cameras = new List<Camera>();

		public bool orthographic = true;
		public float orthographicSize = 5f;
		public Color backgroundColor;

		public Camera() { cameras.Add(this); }

		/// <summary>The first living, enabled camera on an active object.</summary>
		public static Camera main
		{
			get
			{
				cameras.RemoveAll(c => c == null);
				return cameras.Find(c => c.enabled && c.gameObject.activeInHierarchy);
			}
		}

		public float aspect => Screen.height == 0 ? 1f : (float)Screen.width / Screen.height;

		/// <summary>Orthographic: the screen centre is the camera's position, half the screen's
		/// height is orthographicSize; z is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float h = Screen.height == 0 ? 1f : Screen.height, w = Screen.width == 0 ? 1f : Screen.width;
			Vector3 local = new Vector3(
				(position.x / w * 2f - 1f) * orthographicSize * aspect,
				(position.y / h * 2f - 1f) * orthographicSize,
				position.z);
			return transform.position + transform.rotation * local;
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), transform.rotation * Vector3.forward);
		}
	}

	public class AudioSource : Behaviour
	{
		public bool loop;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	/// <summary>Plays for its duration (seconds of Time.time), then counts as stopped.</summary>
	public class ParticleSystem : Component
	{
		public float duration = 1f;
		bool playing;
		float stopTime;

		public bool isPlaying => playing && Time.time < stopTime;
		public bool isStopped => !isPlaying;

		public void Play() { playing = true; stopTime = Time.time + duration; }
		public void Stop() { playing = false; }
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction / direction.magnitude;
		}
	}

	public struct RaycastHit
	{
		public float distance;
	}

	public class Collider : Component
	{
		public bool enabled = true;

		public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default;
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		/// <summary>Slab test against the box around the transform's position (its scale and
		/// rotation left out).</summary>
		public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default;
			Vector3 c = transform.position + center;
			Vector3 half = size * 0.5f;
			float near = 0f, far = maxDistance;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] min = { c.x - Math.Abs(half.x), c.y - Math.Abs(half.y), c.z - Math.Abs(half.z) };
			float[] max = { c.x + Math.Abs(half.x), c.y + Math.Abs(half.y), c.z + Math.Abs(half.z) };
			for (int i = 0; i < 3; i++)
			{
				if (d[i] == 0)
				{
					if (o[i] < min[i] || o[i] > max[i]) return false;
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
				if (near > far) return false;
			}
			hitInfo = new RaycastHit { distance = near };
			return true;
		}
	}

	public static class Physics
	{
		/// <summary>There is no physics scene: nothing is hit.</summary>
		public static bool Raycast(Ray ray, float maxDistance) => false;
	}

	public class Canvas : Behaviour { }

	/// <summary>Keeps the alpha that a UI element is drawn with.</summary>
	public class CanvasRenderer : Component
	{
		float alpha = 1f;

		public void SetAlpha(float alpha) { this.alpha = alpha; }
		public float GetAlpha() => alpha;
	}
}
