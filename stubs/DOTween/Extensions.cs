// Stands in for DOTween's TweenSettingsExtensions, TweenExtensions and ShortcutExtensions (the ones the game calls).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
	public static class TweenSettingsExtensions {
		public static T SetEase<T>(this T t, Ease ease) where T : Tween {
			t.mEase = ease;
			return t;
		}

		// loops -1 repeats forever.
		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween {
			// Unlike DOTween, which ignores SetLoops once the tween has started or has been put in
			// a Sequence, this stub always stores the new count and type. A Sequence takes the
			// child's loops into its duration only at Insert, so changing them here afterwards
			// does not change that duration.
			t.mLoops = loops;
			t.mLoopType = loopType;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween {
			t.mOnComplete = action;
			return t;
		}

		// Called on the tween's first update, and again on the first update after each resume from a pause.
		public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween {
			t.mOnPlay = action;
			return t;
		}

		public static T Pause<T>(this T t) where T : Tween {
			t.mPlaying = false;
			return t;
		}

		public static T Play<T>(this T t) where T : Tween {
			if (!t.mPlaying) {
				t.mPlaying = true;
				t.mPlayPending = true;
			}
			return t;
		}
	}

	public static class ShortcutExtensions {
		static Tweener mTo(UnityEngine.Object target, float duration, Func<Action<float>> make) {
			return DOTween.mAdd(new Tweener(target, duration, make));
		}

		static Tweener mVector(UnityEngine.Object target, float duration, Vector3 endValue, Func<Vector3> get, Action<Vector3> set) {
			return mTo(target, duration, () => {
				Vector3 s = get();
				return p => set(s + (endValue - s) * p);
			});
		}

		// Tweens one axis (0 x, 1 y, 2 z) and leaves the others as they are each frame.
		static Tweener mAxis(UnityEngine.Object target, float duration, int axis, float endValue, Func<Vector3> get, Action<Vector3> set) {
			return mTo(target, duration, () => {
				Vector3 v = get();
				float s = axis == 0 ? v.x : axis == 1 ? v.y : v.z;
				return p => {
					Vector3 c = get();
					float f = s + (endValue - s) * p;
					set(axis == 0 ? new Vector3(f, c.y, c.z) : axis == 1 ? new Vector3(c.x, f, c.z) : new Vector3(c.x, c.y, f));
				};
			});
		}

		// Fast: to the end angles by the shortest way on each axis; LocalAxisAdd: turns by endValue around the local axes.
		static Tweener mRotate(Transform target, float duration, Vector3 endValue, RotateMode mode, Func<Quaternion> get, Action<Quaternion> set) {
			return mTo(target, duration, () => {
				Quaternion q = get();
				if (mode == RotateMode.LocalAxisAdd) {
					return p => set(q * Quaternion.Euler(endValue * p));
				}
				Vector3 s = q.eulerAngles;
				Vector3 d = new Vector3(mShortest(endValue.x - s.x), mShortest(endValue.y - s.y), mShortest(endValue.z - s.z));
				return p => set(Quaternion.Euler(s + d * p));
			});
		}

		static float mShortest(float angle) {
			angle %= 360f;
			return angle > 180f ? angle - 360f : angle < -180f ? angle + 360f : angle;
		}

		static Tweener mFade(UnityEngine.Object target, float duration, float endValue, Func<Color> get, Action<Color> set) {
			return mTo(target, duration, () => {
				float a = get().a;
				return p => {
					Color c = get();
					c.a = a + (endValue - a) * p;
					set(c);
				};
			});
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) {
			return mVector(target, duration, endValue, () => target.localScale, v => target.localScale = v);
		}

		public static Tweener DOScaleX(this Transform target, float endValue, float duration) {
			return mAxis(target, duration, 0, endValue, () => target.localScale, v => target.localScale = v);
		}

		public static Tweener DOScaleY(this Transform target, float endValue, float duration) {
			return mAxis(target, duration, 1, endValue, () => target.localScale, v => target.localScale = v);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) {
			return mVector(target, duration, endValue, () => target.localPosition, v => target.localPosition = v);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) {
			return mAxis(target, duration, 0, endValue, () => target.localPosition, v => target.localPosition = v);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) {
			return mAxis(target, duration, 1, endValue, () => target.localPosition, v => target.localPosition = v);
		}

		public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration) {
			return mAxis(target, duration, 2, endValue, () => target.localPosition, v => target.localPosition = v);
		}

		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) {
			return mRotate(target, duration, endValue, mode, () => target.localRotation, q => target.localRotation = q);
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) {
			return mRotate(target, duration, endValue, mode, () => target.rotation, q => target.rotation = q);
		}

		// Moves the local position through vibrato * duration random offsets along strength, each on the other
		// side and smaller than the last, the last one back at the start; randomness (0..180) sets how much each may fall short.
		public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato, float randomness, bool snapping) {
			// Unlike DOTween, where randomness turns each shake's direction away from strength and
			// 0 shakes along a single line, this stub always moves back and forth along strength
			// and uses randomness only to shorten the offsets. It also has no fadeOut parameter.
			Tweener tweener = mTo(target, duration, () => {
				Vector3 s = target.localPosition;
				Vector3[] offsets = new Vector3[Math.Max(2, (int)(vibrato * duration))];
				for (int i = 0; i < offsets.Length - 1; i++) {
					float size = (1f - (float)i / (offsets.Length - 1)) * UnityEngine.Random.Range(1f - randomness / 180f, 1f);
					offsets[i] = strength * (i % 2 == 0 ? size : -size);
				}
				offsets[offsets.Length - 1] = Vector3.zero;
				return p => {
					float at = p * offsets.Length;
					int k = Math.Min((int)at, offsets.Length - 1);
					Vector3 from = k == 0 ? Vector3.zero : offsets[k - 1];
					Vector3 v = s + from + (offsets[k] - from) * Math.Min(at - k, 1f);
					target.localPosition = snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
				};
			});
			return tweener.SetEase(Ease.Linear);
		}

		public static Tweener DOFade(this Material target, float endValue, float duration) {
			return mFade(target, duration, endValue, () => target.color, c => target.color = c);
		}

		public static Tweener DOFade(this Image target, float endValue, float duration) {
			return mFade(target, duration, endValue, () => target.color, c => target.color = c);
		}

		public static Tweener DOFade(this Text target, float endValue, float duration) {
			return mFade(target, duration, endValue, () => target.color, c => target.color = c);
		}

		public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) {
			return mFade(target, duration, endValue, () => target.color, c => target.color = c);
		}

		public static Tweener DOFloat(this Material target, float endValue, string property, float duration) {
			return mTo(target, duration, () => {
				float s = target.GetFloat(property);
				return p => target.SetFloat(property, s + (endValue - s) * p);
			});
		}

		public static Tweener DOFillAmount(this Image target, float endValue, float duration) {
			return mTo(target, duration, () => {
				float s = target.fillAmount;
				return p => target.fillAmount = s + (endValue - s) * p;
			});
		}

		// Kills the running tweens made on target; returns how many.
		public static int DOKill(this Component target, bool complete = false) {
			int count = 0;
			foreach (Tween t in DOTween.mTweens.ToArray()) {
				if (ReferenceEquals(t.mTarget, target) && !t.mKilled) {
					t.Kill(complete);
					count++;
				}
			}
			return count;
		}
	}
}
