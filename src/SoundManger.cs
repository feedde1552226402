using UnityEngine;

/// <summary>
/// Plays the game's clips by name through one AudioSource, muted while the saved Sound setting is off.
/// </summary>
public class SoundManger : MonoBehaviour
{
	public static SoundManger Instance;

	public AudioSource audioSource;

	public AudioClip[] clips;

	private void Awake()
	{
		Instance = this;
	}

	public void SetUp()
	{
		audioSource.mute = !GameDataManage.Instance.mSavaData.mGameProgressSaveData.Sound;
	}

	public void PlaySound(string clipName)
	{
		foreach (AudioClip clip in clips)
		{
			if (clip.name == clipName)
			{
				audioSource.clip = clip;
				audioSource.Play();
			}
		}
	}
}
