/*
 * Fades the transition image out over one second, then closes the win layer and turns this
 * object's image opaque black.
 */
using UnityEngine;
using UnityEngine.UI;
using StoneBlast;
using DG.Tweening;

public class StoneBlastTransitionView : MonoBehaviour
{

	[SerializeField]
	Image transition;

	void Start()
	{
	}

	public void Play()
	{
	
 
		transition.DOFade(0, 1).OnComplete(() =>{
			
			WindowManagerV2.CloseView(Layer.STONE_BLAST_WIN);
			transform.GetComponent<Image>().color=new Color(0,0,0,1);
		});
	}

}
