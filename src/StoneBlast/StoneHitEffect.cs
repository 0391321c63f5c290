/*
 * On enable, caches the current stage transform and one of six splash prefabs, since the int
 * Random.Range excludes 7. SetAttack runs only once. It disables the box collider and shadows and
 * spawns a splash tinted with the unlit material's colour that grows, fades and is destroyed. It
 * then scales the stone's parent to one and, when that finishes, hides the parent and moves it one
 * level up the hierarchy.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace StoneBlast
{
    public class StoneHitEffect : MonoBehaviour
    {
        private Transform stage;
        private GameObject Waterlogging;
        public string UnlitMatName;

        [HideInInspector]
        private bool beingAttack;
        private void OnEnable()
        {

            stage = MonoSingleton<LoadScene>.Instance.CurrentStage.transform;
            Waterlogging = StoneBlastGameResourceLoader.LoadPrefab("Models/waterlogging/shuizi" + UnityEngine.Random.Range(1, 7));
        }

        public void SetAttack(bool attack)
        {
            if (beingAttack)
                return;
            beingAttack = true;
            transform.GetComponent<BoxCollider>().enabled = false;
            transform.GetComponentInChildren<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

            var mat = StoneBlastGameResourceLoader.LoadMaterial(UnlitMatName);

            //水印
            GameObject go = Instantiate(Waterlogging, stage.GetChild(0));
            go.transform.localPosition = new Vector3(0, 0.26f, 0f);
            SpriteRenderer waterlogging = go.GetComponent<SpriteRenderer>();
            waterlogging.color = mat.color;
            // A lower stone index gives a higher order, so it draws on top: index 1 gives 99 and
            // index 3 gives 97.
            waterlogging.sortingOrder = 100 - transform.parent.GetComponent<CheckStoneIndex>().index;
            go.transform.localRotation = Quaternion.Euler(new Vector3(90, 0f, UnityEngine.Random.Range(0, 180)));
            // The splash scales with the stone's x scale relative to 0.8: at 0.8 it grows from 0.3
            // to 0.6 in 0.04s, and at 0.4 from 0.15 to 0.3.
            go.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f) * transform.localScale.x / 0.8f;
            go.transform.DOScale(Vector3.one * 0.6f * transform.localScale.x / 0.8f, 0.04f).SetEase(Ease.Linear).OnComplete(delegate
            {
                // The splash fades to half alpha over 1.54s and then to zero over 1.7s before it
                // is destroyed.
                waterlogging.DOFade(0.5f, 1.54f).OnComplete(delegate
                {
                    waterlogging.DOFade(0, 1.7f).SetEase(Ease.Linear).OnComplete(delegate
                    {
                        Destroy(waterlogging.gameObject);
                    });
                });
            });

            // 3000 is the start of Unity's Transparent render queue.
            mat.renderQueue = 3000;
            transform.parent.DOScale(Vector3.one, 0.15f).SetEase(Ease.Linear).OnComplete(delegate
            {
                transform.parent.gameObject.SetActive(false);
                // Moves the parent from under its parent, the object that Bullet tweens down, to
                // under its grandparent.
                transform.parent.SetParent(transform.parent.parent.parent);
            });
        }
    }
}
