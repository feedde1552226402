// Stand-in for DOTween (DG.Tweening): the scale tweens that the game starts. The scale really moves,
// in scaled time, from its value when the tween starts to the end value.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease { Unset, OutBack }

	public class Tweener
	{
		internal static readonly List<Tweener> active = new List<Tweener>();
		readonly Transform target;
		readonly Vector3 endValue;
		readonly float duration;
		Vector3 startValue;
		float elapsed, delay;
		bool started;
		Ease ease;

		internal Tweener(Transform target, Vector3 endValue, float duration)
		{
			this.target = target;
			this.endValue = endValue;
			this.duration = duration;
			active.Add(this);
		}

		public Tweener SetEase(Ease ease)
		{
			this.ease = ease;
			return this;
		}

		public Tweener SetDelay(float delay)
		{
			this.delay = delay;
			return this;
		}

		/// <summary>Out-back overshoots the end a little (1.70158) before it settles.</summary>
		static float Evaluate(Ease ease, float t)
		{
			const float overshoot = 1.70158f;
			t -= 1;
			return ease == Ease.OutBack ? t * t * ((overshoot + 1) * t + overshoot) + 1 : t + 1;
		}

		internal static void StepAll()
		{
			foreach (var tween in active.ToArray())
			{
				tween.Step();
			}
		}

		void Step()
		{
			elapsed += Time.deltaTime;
			if (elapsed < delay)
			{
				return;
			}
			if (!started)
			{
				startValue = target.localScale;
				started = true;
			}
			float t = duration <= 0 ? 1 : Mathf.Clamp((elapsed - delay) / duration, 0, 1);
			target.localScale = startValue + (endValue - startValue) * Evaluate(ease, t);
			if (t >= 1)
			{
				active.Remove(this);
			}
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOScale(this Transform target, float endValue, float duration) => new Tweener(target, Vector3.one * endValue, duration);

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) => new Tweener(target, endValue, duration);
	}
}
