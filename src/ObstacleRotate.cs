/*
 * Spins an obstacle about its local Y axis through a chain of phases, each turning it by -Distance
 * degrees over Duration with its own ease; the chain restarts when finished while enabled and
 * active.
 */
using DG.Tweening;
using StoneBlast;
using System.Collections.Generic;
using UnityEngine;

public class ObstacleRotate : MonoBehaviour {

	[HideInInspector]
	public float _Angle;

	[HideInInspector]
	public Vector3 Point;
	public float currentSpeed;
	public float phaseTime;
	public List<ObstacleMovingPhase> mMovingPhases;
	public int mCurrentMovingPhase=0;

	void Start () {
		playRotation ();
	}

	void playRotation(){
		Sequence s = DOTween.Sequence ();
		foreach(var phase in mMovingPhases){
			Tweener step = transform.DOLocalRotate(new Vector3(0,-phase.Distance,0),phase.Duration,RotateMode.LocalAxisAdd).SetEase (phase.Ease);
			s.Append (step);
		}
		s.OnComplete (()=>{
			if(enabled && gameObject.activeSelf){
				playRotation ();
			}
		});
	}
	void OnDisable(){
		print ("obstacle is disable");
	}
}
