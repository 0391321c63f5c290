/*
 * Runs the shared hit effect once, disabling the mesh collider and using the named unlit material,
 * and destroys the object when the scale animation completes.
 */
using UnityEngine;

namespace StoneBlast
{
    public class ObstacleHitEffect : MonoBehaviour
    {
        public string UnlitMatName;

        private bool beingAttack;

        public void SetAttack(bool attack)
        {
            if (beingAttack)
                return;
            beingAttack = true;
            transform.GetComponent<MeshCollider>().enabled = false;

            var mat = StoneBlastGameResourceLoader.LoadMaterial(UnlitMatName);
            HitEffectUtils.PlayHitEffect(transform, transform, mat, delegate
            {
                Destroy(transform.gameObject);
            });
        }
    }
}
