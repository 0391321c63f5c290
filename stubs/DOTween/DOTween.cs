// Stands in for DOTween's core (DG.Tweening.DOTween): the tween list, the hidden driver and the shared enums.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
	public delegate void TweenCallback();

	// Numbered as in DOTween, so serialized values keep their meaning.
	public enum Ease { Linear = 1, InQuad = 5, OutQuad = 6, OutCubic = 9, InOutCubic = 10, OutQuart = 12, InElastic = 23 }

	public enum LoopType { Restart, Yoyo, Incremental }

	public enum RotateMode { Fast = 0, LocalAxisAdd = 3 }

	public static class DOTween {
		internal static readonly List<Tween> mTweens = new List<Tween>();
		static DOTweenComponent mDriver;

		public static Sequence Sequence() {
			return mAdd(new Sequence());
		}

		// Every new tween plays on its own; the driver is remade when a scene load destroyed it.
		internal static T mAdd<T>(T tween) where T : Tween {
			if (mDriver == null) {
				mDriver = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
			}
			mTweens.Add(tween);
			return tween;
		}

		internal static void mUpdate(float deltaTime) {
			foreach (Tween t in mTweens.ToArray()) {
				try {
					t.mUpdate(deltaTime);
				} catch (Exception e) {
					// As DOTween's safe mode: a failing tween is dropped and logged, the others go on.
					t.mKilled = true;
					Debug.LogError(e.ToString());
				}
			}
			mTweens.RemoveAll(t => t.mKilled);
		}
	}

	internal sealed class DOTweenComponent : MonoBehaviour {
		void Update() {
			DOTween.mUpdate(Time.deltaTime);
		}
	}
}
