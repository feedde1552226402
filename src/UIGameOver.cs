using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game-over screen: how much of the track was done.
/// </summary>
public class UIGameOver : MonoBehaviour
{
	public static UIGameOver Instance;

	public Text CompleteText;

	private void Awake()
	{
		Instance = this;
	}

	public void SetCompleteText(int percent)
	{
		CompleteText.text = percent + "%";
	}
}
