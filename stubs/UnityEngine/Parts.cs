// Stand-in for the Unity engine (UnityEngine): the plain parts that the scripts set and play. There
// are no clips, meshes or pictures; each part keeps what it was told, for the host's screen.
using System.Linq;

namespace UnityEngine
{
	public class Animator : Component
	{
		public float speed = 1;

		/// <summary>The state last played.</summary>
		public string stateName { get; private set; }

		public void Play(string stateName) => this.stateName = stateName;

		/// <summary>Moves the animation on; with no clips there is nothing to move.</summary>
		public void Update(float deltaTime) { }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public void Play() => isPlaying = true;

		public void Stop() => isPlaying = false;
	}

	public class Camera : Component
	{
		public float fieldOfView = 60;

		/// <summary>The active camera tagged MainCamera.</summary>
		public static Camera main => Engine.objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
	}

	public class TextMesh : Component
	{
		public string text;
		public int fontSize;
		public Color color;
	}

	public class Renderer : Component
	{
		Material assigned;
		bool ownCopy;

		/// <summary>The renderer's own copy of its material, made on first use.</summary>
		public Material material
		{
			get
			{
				if (!ownCopy && assigned != null)
				{
					assigned = new Material { name = assigned.name, mainTexture = assigned.mainTexture };
					ownCopy = true;
				}
				return assigned;
			}
			set
			{
				assigned = value;
				ownCopy = false;
			}
		}
	}

	public class SkinnedMeshRenderer : Renderer { }

	public class Material : Object
	{
		public Texture2D mainTexture;
	}

	public class Texture2D : Object { }

	public class Sprite : Object { }

	public class CanvasGroup : Component
	{
		public float alpha = 1;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}

	public class AudioClip : Object { }

	/// <summary>Plays by writing the clip's name to the log, unless muted.</summary>
	public class AudioSource : Component
	{
		public AudioClip clip;
		public bool mute;

		public void Play()
		{
			if (!mute)
			{
				Debug.Log("sound: " + clip.name);
			}
		}
	}
}
