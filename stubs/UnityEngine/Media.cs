// Stand-in for the engine's sound (a device: a sound heard prints the clip's name and volume),
// rendering (a renderer: values only), terrain, WWW (real HTTP through System.Net.Http, which
// honours http_proxy), JsonUtility (handed on to Newtonsoft.Json) and Social (sign-in, leaderboards
// and achievements: a plain local stand-in). Written from the scripts' calls and the engine's documented behaviour.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;

namespace UnityEngine
{
	/// <summary>A blank placeholder clip with a name and a length.</summary>
	public class AudioClip : Object
	{
		public float length = 1;
	}

	/// <summary>
	/// A sound is reported, with its volume, when it starts to be heard: played at a volume above 0
	/// (on Play, or when its object becomes active if it plays on awake), or, for a looping sound
	/// that plays, when its volume rises from 0.
	/// </summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, playOnAwake = true;
		public float pitch = 1, minDistance = 1, spatialBlend;
		float level = 1;
		[NonSerialized] internal bool playing;
		public float volume
		{
			get => level;
			set { if (loop && playing && level <= 0) Heard(clip, value); level = value; }
		}
		public void Play() { playing = true; Heard(clip, level); }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) => Heard(clip, volume);
		static void Heard(AudioClip clip, float volume)
		{
			if (clip && volume > 0) Engine.Report($"[sound] {clip.name} at volume {volume.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)}");
		}
	}

	public class Texture : Object
	{
		public int width, height;
	}
	public class Texture2D : Texture { }

	public class Material
	{
		public Texture mainTexture;
		public readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		public readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public void SetTextureOffset(string name, Vector2 offset) => offsets[name] = offset;
		public void SetColor(string name, Color color) => colors[name] = color;
	}

	public class Renderer : Behaviour
	{
		Material own;
		public Material material { get => own ??= new Material(); set => own = value; }
	}

	public class Light : Behaviour
	{
		public float intensity = 1;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public class GUIText : Behaviour
	{
		public string text;
		public Vector2 pixelOffset;
	}

	public static class Gizmos
	{
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
	}

	public struct TreeInstance
	{
		public Vector3 position;
		public Color color;
	}

	public class TerrainData
	{
		public TreeInstance[] treeInstances = new TreeInstance[0];
		public int treeInstanceCount => treeInstances.Length;
		/// <summary>The normal of a flat terrain.</summary>
		public Vector3 GetInterpolatedNormal(float x, float y) => Vector3.up;
		public void RefreshPrototypes() { }
	}

	public class Terrain : Behaviour
	{
		public TerrainData terrainData = new TerrainData();
		public static Terrain activeTerrain => Object.FindObjectOfType<Terrain>();
		public void Flush() { }
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value ?? ""));
		public void AddField(string name, int value) => AddField(name, value.ToString());
	}

	/// <summary>
	/// A real HTTP request, answered before the constructor returns so that simulated time does not
	/// run past it; a form is posted urlencoded.
	/// </summary>
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		public string text { get; } = "";
		public string error { get; }
		public byte[] bytes { get; } = new byte[0];
		public bool isDone => true;

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			try
			{
				HttpResponseMessage r = form == null ? client.GetAsync(url).Result
					: client.PostAsync(url, new FormUrlEncodedContent(form.fields)).Result;
				bytes = r.Content.ReadAsByteArrayAsync().Result;
				text = System.Text.Encoding.UTF8.GetString(bytes);
				if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
			}
			catch (Exception ex) { error = (ex.InnerException ?? ex).Message; }
		}

		/// <summary>Width and height read from a PNG's header; null when the answer is no PNG.</summary>
		public Texture2D texture =>
			bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G'
				? new Texture2D { width = BigEndian(16), height = BigEndian(20), name = "downloaded" } : null;
		int BigEndian(int i) => bytes[i] << 24 | bytes[i + 1] << 16 | bytes[i + 2] << 8 | bytes[i + 3];
	}

	public static class JsonUtility
	{
		public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
	}

	/// <summary>Sign-in succeeds as a local player; reports are printed.</summary>
	public static class Social
	{
		public static LocalUser localUser { get; } = new LocalUser();
		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Engine.Report($"[social] score {score} to {board}");
			callback?.Invoke(localUser.authenticated);
		}
		public static void ReportProgress(string achievement, double progress, Action<bool> callback)
		{
			Engine.Report($"[social] achievement {achievement} {progress}");
			callback?.Invoke(localUser.authenticated);
		}
	}

	public class LocalUser
	{
		public string id = "local_player", userName = "Local Player";
		public bool authenticated;
		public void Authenticate(Action<bool> callback) { authenticated = true; callback(true); }
	}
}

namespace UnityEngine.UI
{
	/// <summary>Nothing of the engine's UI package is called; the namespace is named by the scripts.</summary>
	internal static class Placeholder { }
}
