/*
 * Runs the hit effect once. The first SetAttack disables the collider and sets beingAttack so that
 * later calls do nothing. It destroys the parent object when HitEffectUtils reports that the
 * effect has finished.
 */
using UnityEngine;

namespace StoneBlast
{
    public class CoinHitEffect : MonoBehaviour
    {
        public Material _Unlitmat;

        bool beingAttack = false;
        public void SetAttack(bool attack)
        {
            if (!beingAttack)
            {
                beingAttack = true;
                var boardCollider = transform.GetComponent<BoxCollider>();
                boardCollider.enabled = false;

                HitEffectUtils.PlayHitEffect(transform, transform, _Unlitmat, () =>
                {
                    var board = transform.parent;
                Destroy(board.gameObject);
                });


            }

        }
    }
}
