using UnityEngine;

/// <summary>
/// Shows one canvas at a time: a hidden canvas group is see-through and takes no input.
/// </summary>
public static class MyUtils
{
	public static void HideAllCGs(CanvasGroup[] canvasGroups)
	{
		foreach (CanvasGroup canvasGroup in canvasGroups)
		{
			canvasGroup.alpha = 0;
			canvasGroup.interactable = false;
			canvasGroup.blocksRaycasts = false;
		}
	}

	public static void EnableCG(CanvasGroup canvasGroup)
	{
		canvasGroup.alpha = 1;
		canvasGroup.interactable = true;
		canvasGroup.blocksRaycasts = true;
	}
}
