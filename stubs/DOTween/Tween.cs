// Stands in for DOTween's Tween, Tweener and Sequence: timing, eases, loops and callbacks.
using System;
using System.Collections.Generic;

namespace DG.Tweening {
	public abstract class Tween {
		internal UnityEngine.Object mTarget;
		internal float mDuration, mElapsed, mAt;
		internal int mLoops = 1;
		internal LoopType mLoopType = LoopType.Restart;
		internal Ease mEase = Ease.OutQuad;
		internal TweenCallback mOnComplete, mOnPlay;
		internal bool mPlaying = true, mPlayPending = true, mStarted, mKilled, mDone;

		// Killed, or its target (a UnityEngine.Object) was destroyed.
		internal bool mDead {
			get { return mKilled || (!ReferenceEquals(mTarget, null) && mTarget == null); }
		}

		public void Kill(bool complete = false) {
			if (mKilled) {
				return;
			}
			if (complete && mLoops >= 0 && !mDead) {
				if (mGoto(mDuration * Math.Max(mLoops, 1)) && !mKilled) {
					mFinish();
				}
			}
			mKilled = true;
		}

		internal void mUpdate(float deltaTime) {
			if (!mPlaying || mKilled) {
				return;
			}
			if (mDead) {
				mKilled = true;
				return;
			}
			mElapsed += deltaTime;
			if (mGoto(mElapsed) && !mKilled) {
				mFinish();
			}
		}

		// Puts the tween at time (from its start, all loops included); true once it is past its end.
		internal bool mGoto(float time) {
			if (!mStarted) {
				mStarted = true;
				mStartup();
			}
			if (mPlayPending) {
				mPlayPending = false;
				if (mOnPlay != null) {
					mOnPlay();
				}
			}
			bool done = mLoops >= 0 && time >= mDuration * Math.Max(mLoops, 1);
			int loop = 0;
			float t = 1f;
			if (done) {
				loop = Math.Max(mLoops, 1) - 1;
			} else if (mDuration > 0f) {
				loop = (int)(time / mDuration);
				t = time / mDuration - loop;
			}
			mApply(loop, t);
			return done;
		}

		void mFinish() {
			mKilled = true;
			if (mOnComplete != null) {
				mOnComplete();
			}
		}

		internal virtual void mStartup() {
		}

		// t is the raw progress 0..1 inside loop number loop.
		internal abstract void mApply(int loop, float t);

		internal float mEval(float t) {
			switch (mEase) {
			case Ease.Linear: return t;
			case Ease.InQuad: return t * t;
			case Ease.OutQuad: return -t * (t - 2f);
			case Ease.OutCubic: t -= 1f; return t * t * t + 1f;
			case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f + 4f * (t - 1f) * (t - 1f) * (t - 1f);
			case Ease.OutQuart: t -= 1f; return 1f - t * t * t * t;
			case Ease.InElastic:
				// DOTween's defaults: period 0.3 of the duration, no overshoot.
				if (t <= 0f || t >= 1f) {
					return t <= 0f ? 0f : 1f;
				}
				t -= 1f;
				return -(float)(Math.Pow(2, 10 * t) * Math.Sin((t - 0.075f) * 2 * Math.PI / 0.3f));
			}
			return t;
		}
	}

	public class Tweener : Tween {
		readonly Func<Action<float>> mMake;
		Action<float> mSet;

		// make reads the start value and returns the setter for a position p (0 start, 1 end, beyond for later incremental loops).
		internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> make) {
			mTarget = target;
			mDuration = duration;
			mMake = make;
		}

		internal override void mStartup() {
			mSet = mMake();
		}

		internal override void mApply(int loop, float t) {
			if (mLoopType == LoopType.Yoyo && loop % 2 == 1) {
				mSet(mEval(1f - t));
			} else {
				mSet(mEval(t) + (mLoopType == LoopType.Incremental ? loop : 0));
			}
		}
	}

	// Plays its children on its own timeline; its loops replay it from the start.
	public sealed class Sequence : Tween {
		readonly List<Tween> mChildren = new List<Tween>();
		float mLastAt;
		int mLoop;

		internal Sequence() {
			mEase = Ease.Linear;
		}

		public Sequence Append(Tween tween) {
			return Insert(mDuration, tween);
		}

		public Sequence Join(Tween tween) {
			return Insert(mLastAt, tween);
		}

		public Sequence Insert(float atPosition, Tween tween) {
			DOTween.mTweens.Remove(tween);
			tween.mAt = atPosition;
			mLastAt = atPosition;
			mChildren.Add(tween);
			mDuration = Math.Max(mDuration, atPosition + tween.mDuration * Math.Max(tween.mLoops, 1));
			return this;
		}

		public Sequence AppendInterval(float interval) {
			mLastAt = mDuration;
			mDuration += interval;
			return this;
		}

		internal override void mApply(int loop, float t) {
			if (loop != mLoop) {
				// Ends the last pass, then rewinds the children in reverse order, as DOTween does.
				mRun(mDuration);
				for (int i = mChildren.Count - 1; i >= 0; i--) {
					if (mChildren[i].mStarted && !mKilled) {
						mChildren[i].mGoto(0f);
					}
					mChildren[i].mDone = false;
				}
				mLoop = loop;
			}
			mRun(mEval(t) * mDuration);
		}

		// A child whose target was destroyed stops the whole sequence, as in DOTween's safe mode.
		void mRun(float time) {
			foreach (Tween c in mChildren) {
				if (mKilled || c.mDone || time < c.mAt) {
					continue;
				}
				if (c.mDead) {
					mKilled = true;
				} else if (c.mGoto(time - c.mAt)) {
					c.mDone = true;
					if (c.mOnComplete != null) {
						c.mOnComplete();
					}
				}
			}
		}
	}
}
