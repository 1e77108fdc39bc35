// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.EventSystems): the built-in components,
// assets and the WWW download. A plain replacement with only the members that the game's scripts call; it is not Unity.
// Nothing is drawn and no sound is heard: sprites and clips are blank placeholders, and each play is logged.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static Camera mainCamera;

		public Color backgroundColor;
		public float orthographicSize = 4f;

		/// <summary>
		/// When no camera exists yet, this creates one at z = -10 and keeps it. Unity instead
		/// returns the enabled camera tagged MainCamera, or null if there is none.
		/// </summary>
		public static Camera main
		{
			get
			{
				if (mainCamera == null)
				{
					GameObject go = new GameObject("Main Camera");
					go.transform.position = new Vector3(0f, 0f, -10f);
					mainCamera = go.AddComponent<Camera>();
				}
				return mainCamera;
			}
		}
	}

	public class Renderer : Component
	{
		public int sortingOrder;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class ParticleSystem : Component { }

	public class CanvasRenderer : Component { }

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera);
	}

	public class Texture2D : Object
	{
		public int width, height;

		public Texture2D() { }

		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Sprite : Object
	{
		public Texture2D texture;

		/// <summary>
		/// The rect and pivot are ignored, where Unity cuts the sprite from that part of the
		/// texture around that pivot.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture.name };
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float pitch = 1f;
		/// <summary>
		/// A plain field that stays true after Play until Stop is called. In Unity it is read-only
		/// and turns false by itself when a non-looping clip ends.
		/// </summary>
		public bool isPlaying;

		public void Play()
		{
			isPlaying = true;
			Debug.Log("AudioSource.Play " + clip?.name);
		}

		public void PlayOneShot(AudioClip oneShot) => Debug.Log("AudioSource.PlayOneShot " + oneShot?.name);

		public void Stop() => isPlaying = false;
	}

	public class Animator : Behaviour
	{
		public string trigger;

		public void SetTrigger(string name) => trigger = name;
	}

	[Flags]
	public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4 }

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public float mass = 1f;
		public float gravityScale = 1f;
		public RigidbodyConstraints2D constraints;

		public void AddForce(Vector2 force) => velocity += force / mass * Time.fixedDeltaTime;

		public void AddTorque(float torque) => angularVelocity += torque / mass * Time.fixedDeltaTime;

		internal void Simulate(float deltaTime)
		{
			velocity.y += -9.81f * gravityScale * deltaTime;
			if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) velocity.x = 0f;
			if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) velocity.y = 0f;
			transform.position += (Vector3)(velocity * deltaTime);
			if ((constraints & RigidbodyConstraints2D.FreezeRotation) == 0)
				transform.eulerAngles += new Vector3(0f, 0f, angularVelocity * deltaTime);
		}
	}

	// No shapes exist and no contact is detected: the host reports contacts.
	public class Collider2D : Behaviour
	{
		public bool isTrigger;
	}

	public class BoxCollider2D : Collider2D { }

	public class Collision2D
	{
		public GameObject gameObject;
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// Real HTTP through the standard proxy setting http_proxy; the answer is waited for when the request is made,
	// as frames run faster than the clock.
	public class WWW : IDisposable
	{
		public string error { get; }
		public bool isDone { get; }
		public byte[] bytes { get; } = new byte[0];

		public WWW(string url) : this(url, null) { }

		public WWW(string url, byte[] postData)
		{
			string proxy = Environment.GetEnvironmentVariable("http_proxy");
			try
			{
				using HttpClientHandler handler = new HttpClientHandler { UseProxy = proxy != null, Proxy = proxy == null ? null : new WebProxy(proxy) };
				using HttpClient client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null) request.Content = new ByteArrayContent(postData);
				using HttpResponseMessage response = client.Send(request);
				bytes = response.Content.ReadAsByteArrayAsync().Result;
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			isDone = true;
		}

		public string text => Encoding.UTF8.GetString(bytes);

		// The size is read from the PNG header; an answer that is not a PNG gives Unity's 8 x 8 error texture.
		public Texture2D texture
		{
			get
			{
				bool png = bytes.Length > 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G';
				return png ? new Texture2D(ReadInt(16), ReadInt(20)) { name = "texture" } : new Texture2D(8, 8) { name = "error" };
			}
		}

		int ReadInt(int offset) => bytes[offset] << 24 | bytes[offset + 1] << 16 | bytes[offset + 2] << 8 | bytes[offset + 3];

		public void Dispose() { }
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData { }

	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IPointerClickHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.EventSystems;

	public class Text : MonoBehaviour
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize = 40;
	}

	public class Image : MonoBehaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
		public float fillAmount = 1f;
	}

	public class Button : MonoBehaviour, IPointerClickHandler
	{
		public bool interactable = true;

		/// <summary>
		/// Empty here, so a click runs nothing, where Unity's Button invokes its onClick listeners
		/// when it is interactable.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData) { }
	}

	public class ScrollRect : MonoBehaviour
	{
		public Vector2 velocity;
		public float horizontalNormalizedPosition;
	}
}
