// Replacement for DOTween: Transform and float tweens advanced by the engine's frames, with real easing curves.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate void TweenCallback<in T>(T value);

	/// <summary>
	/// This enum holds only these seven eases, in its own order, whereas DOTween's Ease is much
	/// longer, so casting between an int and Ease does not give DOTween's values.
	/// </summary>
	public enum Ease { Linear, InOutSine, OutQuad, OutCubic, OutBack, OutElastic, OutBounce }

	public enum RotateMode { Fast }

	public class Tween
	{
		internal float delay, duration, elapsed;
		internal Ease ease = Ease.OutQuad;	// DOTween's default ease
		internal TweenCallback onStart, onComplete;
		internal bool started, killed, shortAngles;
		readonly UnityEngine.Object target;
		readonly bool hasTarget;
		readonly Func<Vector3> get;
		readonly Action<Vector3> set;
		Vector3 start, end, delta;

		internal Tween(UnityEngine.Object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
		{
			this.target = target; hasTarget = target is object;
			this.get = get; this.set = set; this.end = end; this.duration = duration;
			DOTween.Add(this);
		}

		internal bool TargetGone => hasTarget && target == null;

		internal void Begin()
		{
			started = true;
			start = get();
			delta = end - start;
			if (shortAngles) delta = new Vector3(Wrap(delta.x), Wrap(delta.y), Wrap(delta.z));
			onStart?.Invoke();
		}

		static float Wrap(float d) { d %= 360f; return d > 180f ? d - 360f : d < -180f ? d + 360f : d; }

		internal void Apply(float k)
		{
			set(k >= 1f ? end : start + delta * k);
		}
	}

	public sealed class Tweener : Tween
	{
		internal Tweener(UnityEngine.Object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
			: base(target, get, set, end, duration) { }
	}

	public static class DOTween
	{
		static readonly List<Tween> tweens = new List<Tween>();
		static bool hooked;

		internal static void Add(Tween t)
		{
			if (!hooked) { hooked = true; Engine.OnFrame += Tick; }
			tweens.Add(t);
		}

		static void Tick()
		{
			float dt = Time.deltaTime;
			foreach (Tween t in tweens.ToArray())
			{
				if (t.killed) continue;
				if (t.TargetGone) { tweens.Remove(t); t.killed = true; continue; }
				t.elapsed += dt;
				if (!t.started)
				{
					if (t.elapsed < t.delay) continue;
					t.Begin();
					if (t.killed) continue;
				}
				float p = t.duration <= 0f ? 1f : Math.Min((t.elapsed - t.delay) / t.duration, 1f);
				t.Apply(p >= 1f ? 1f : EaseCurve.Eval(t.ease, p));
				if (p >= 1f)
				{
					tweens.Remove(t); t.killed = true;
					t.onComplete?.Invoke();
				}
			}
		}

		/// <summary>
		/// The complete argument is ignored. DOTween's KillAll(true) completes each tween before
		/// killing it, but here every tween is dropped where it stands and no onComplete runs.
		/// </summary>
		public static int KillAll(bool complete = false)
		{
			Tween[] all = tweens.ToArray();
			tweens.Clear();
			foreach (Tween t in all) t.killed = true;
			return all.Length;
		}

		public static void Clear(bool destroy = false) { KillAll(false); }
	}

	static class EaseCurve
	{
		internal static float Eval(Ease e, float t)
		{
			switch (e)
			{
				case Ease.Linear: return t;
				case Ease.InOutSine: return 0.5f * (1f - MathF.Cos(MathF.PI * t));
				case Ease.OutCubic: { float u = 1f - t; return 1f - u * u * u; }
				case Ease.OutBack: { const float s = 1.70158f; float u = t - 1f; return u * u * ((s + 1f) * u + s) + 1f; }
				case Ease.OutElastic:
					// period 0.3, amplitude 1
					return t <= 0f ? 0f : MathF.Pow(2f, -10f * t) * MathF.Sin((t - 0.075f) * (2f * MathF.PI) / 0.3f) + 1f;
				case Ease.OutBounce:
					if (t < 1f / 2.75f) return 7.5625f * t * t;
					if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
					if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
					t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
				default: { float u = 1f - t; return 1f - u * u; }	// OutQuad
			}
		}
	}

	public static class DOVirtual
	{
		public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
		{
			return new Tweener(null, () => new Vector3(from, 0f, 0f), v => onVirtualUpdate(v.x), new Vector3(to, 0f, 0f), duration);
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
	}

	public static class ShortcutExtensions
	{
		static Tweener To(Transform t, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
		{
			return new Tweener(t, get, set, end, duration);
		}

		// Setters that change one axis only, leaving the others as they are at that moment.
		static Action<Vector3> X(Func<Vector3> get, Action<Vector3> set) { return v => { Vector3 p = get(); p.x = v.x; set(p); }; }
		static Action<Vector3> Y(Func<Vector3> get, Action<Vector3> set) { return v => { Vector3 p = get(); p.y = v.y; set(p); }; }

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return To(target, () => target.localScale, v => target.localScale = v, endValue, duration);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOScaleX(this Transform target, float endValue, float duration)
		{
			Func<Vector3> g = () => target.localScale;
			return To(target, g, X(g, v => target.localScale = v), new Vector3(endValue, 0f, 0f), duration);
		}

		/// <summary>
		/// The snapping argument is ignored here and in the other move shortcuts. In DOTween, true
		/// rounds every tweened value to whole numbers.
		/// </summary>
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return To(target, () => target.position, v => target.position = v, endValue, duration);
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			Func<Vector3> g = () => target.position;
			return To(target, g, Y(g, v => target.position = v), new Vector3(0f, endValue, 0f), duration);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return To(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			Func<Vector3> g = () => target.localPosition;
			return To(target, g, X(g, v => target.localPosition = v), new Vector3(endValue, 0f, 0f), duration);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			Func<Vector3> g = () => target.localPosition;
			return To(target, g, Y(g, v => target.localPosition = v), new Vector3(0f, endValue, 0f), duration);
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			Tweener tw = To(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration);
			tw.shortAngles = true;
			return tw;
		}
	}
}
