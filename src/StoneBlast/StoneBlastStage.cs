/*
 * Drives one stage object. It resets the stage for reuse, counts the tower's life number up or
 * down on a text mesh, and shows an energy bar. The bar follows the game manager's energy events
 * from ShowSlideProgress until DidPass. Each energy update tweens the bar's length and its Z
 * position.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

namespace StoneBlast{
	public class StoneBlastStage : MonoBehaviour {
		[SerializeField]
		TextMesh textMesh;


		public Transform TankPosition;
		public Renderer StageRenderer;
		public Renderer IslandRender;

		public Transform Tower;
		public Tweener towerMoveTween;

		public Transform Obstacles;
		public Transform OutterRing;
		public Transform InnerRing;
		public Transform Clouds;
		public List<Transform> progressSlideBgs;
		public List<Transform> progressSlideFgs;
		Vector2 progressSliderScaleRange =new Vector2(0,4.5f);
		Vector2 progressSliderPositionZRange = new Vector2(1.55f,3.8f);
		int targetNumber;
		int currentNumber;
		bool increasingSpeedChanged;
		float duration = 2f;
		int increaseNumberPerFrame;
		public bool IsBossLevel;

		/// <summary>
		/// Resets the rings, tower transform and tower tweens, and hides both bar lists, so a
		/// reused stage starts clean.
		/// </summary>
		public void PrepareForReuse(){
			InnerRing.gameObject.SetActive(false);
			OutterRing.gameObject.SetActive(false);
			Tower.localRotation = Quaternion.identity;
			Tower.localPosition = Vector3.zero;
			Tower.DOKill();
			foreach (var p in progressSlideBgs) {
				p.gameObject.SetActive (false);
			}
			foreach (var p in progressSlideFgs) {
				p.gameObject.SetActive (false);
			}
		}

		public void Init(bool isBossLevel){
			IsBossLevel = isBossLevel;
			updateMeshText ();
		}

		/// <summary>
		/// Pairs with ShowSlideProgress: removes the energy handler and fades the bar out over one
		/// second.
		/// </summary>
		public void DidPass(){
			Singleton<StoneBlastGameManager>.Instance.EnergyDidUpdate -= updateEnergySlider;
			foreach (var p in progressSlideBgs) {
				var t = p.GetComponent<MeshRenderer>().material;
				t.DOFade(0,1);
			}
			foreach (var p in progressSlideFgs) {
				var t = p.GetComponent<MeshRenderer>().material;
				t.DOFade (0, 1);
			}
		}

		void updateEnergySlider(float energy){
			UpdateSlideProgress (energy);
		}
		/// <summary>
		/// Each call adds one more EnergyDidUpdate handler, so call it once per DidPass.
		/// Backgrounds start transparent and fade in. Foregrounds restart empty at the low Z.
		/// </summary>
		public void ShowSlideProgress(){
			UpdateSlideProgress (Singleton<StoneBlastGameManager>.Instance.CurrentEnergy);
			Singleton<StoneBlastGameManager>.Instance.EnergyDidUpdate += updateEnergySlider;
			foreach (var p in progressSlideBgs) {
				p.gameObject.SetActive (true);
				var t = p.GetComponent<MeshRenderer>().material;
				// Alpha is set to 0 before fading to 1, so the fade-in starts from fully
				// transparent every time.
				t.color = new Color(t.color.r,t.color.g,t.color.b,0);
				t.DOFade (1, 1);
			}
			foreach (var p in progressSlideFgs) {
				p.gameObject.SetActive (true);
				var position = p.transform.localPosition;
				p.transform.localPosition = new Vector3 (position.x, position.y, progressSliderPositionZRange.x);
				// The foreground Y scale starts at the low end of the scale range, 0, so the bar
				// looks empty before the first tween.
				p.localScale = new Vector3 (0.15f,progressSliderScaleRange.x, 8);
				var t = p.GetComponent<MeshRenderer>().material;
				t.color = new Color(t.color.r,t.color.g,t.color.b,1);
			}
		}
		public void UpdateSlideProgress(float energy){
			foreach (var p in progressSlideFgs) {
				float distance = progressSliderScaleRange.y - progressSliderScaleRange.x;
				float positionDistance = progressSliderPositionZRange.y - progressSliderPositionZRange.x;
				// Energy 0 gives scale 0 at Z 1.55, and energy 1 gives scale 4.5 at Z 3.8. Energy
				// 0.5 gives scale 2.25 at Z 2.675, so Z moves half as far as the scale grows.
				p.DOScaleY (progressSliderScaleRange.x + distance*energy, 0.1f).SetEase (Ease.Linear);	
				p.DOLocalMoveZ (progressSliderPositionZRange.x + positionDistance*energy, 0.1f).SetEase (Ease.Linear);
			}
		}
		/// <summary>
		/// Only the target and duration are stored here; the step size is worked out in the next
		/// Update.
		/// </summary>
		public void AnimateTowerLifeTo(int number,float duration){
			targetNumber = number;
			increasingSpeedChanged = true;
			this.duration = duration;
		}
		/// <summary>
		/// Jumps straight to the number with no animation, because current and target become equal.
		/// </summary>
		public void UpdateTowerLife(int number){
			currentNumber = number;
			targetNumber = currentNumber;
			updateMeshText ();
		}

		void Update () {
			if (currentNumber == targetNumber)
				return ;
			if (increasingSpeedChanged) {
				float distance = targetNumber - currentNumber;
				// The step per frame assumes 60 frames per second. Counting from 0 to 600 over 2
				// seconds gives 600/2/60 = 5 per frame. If the target is below current, the
				// distance is negative and the step becomes 1.
				increaseNumberPerFrame = Mathf.Max ((int)(distance / duration / 60), 1);
				increasingSpeedChanged = false;
			}
			updateMeshText ();
			// Min stops the count at the target. If the target is lower, for example 100 down to
			// 50, it returns 50 and the number drops in a single frame.
			int potentialUpdateNumber = Mathf.Min (currentNumber + increaseNumberPerFrame, targetNumber);
			if (currentNumber != potentialUpdateNumber) {
				currentNumber = potentialUpdateNumber;
				updateMeshText ();
			}

		}

		/// <summary>
		/// Boss levels add a FINAL line under the number. Other levels add two blank lines instead.
		/// </summary>
		public void updateMeshText(){
			if (IsBossLevel) {
				textMesh.text = string.Format ("{0}\nFINAL", currentNumber);	
			} else{
				textMesh.text = string.Format ("{0}\n\n", currentNumber);	
			}

		}

	}

}
