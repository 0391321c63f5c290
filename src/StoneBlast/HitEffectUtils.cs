/*
 * Plays a one-shot hit animation. The scale target jumps to 1.2, grows linearly to 1.5 over 0.25s,
 * and then completion runs; completion fires only when scaleTarget is non-null. At the same time
 * the fade target's renderer gets two copies of the unlit material with halved saturation, whose
 * _AlphaScale drops from 1 to 0 over 0.2s after a 0.05s wait. Both effects therefore end at about
 * 0.25s.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace StoneBlast
{
    public class HitEffectUtils
    {
        public static void PlayHitEffect(Transform scaleTarget, Transform fadeTarget, Material unlitMat, Action completion = null)
        {
            if (scaleTarget != null)
            {
                scaleTarget.localScale = new Vector3(1.2f, 1.2f, 1.2f);
                scaleTarget.DOScale(Vector3.one * 1.5f, 0.25f).SetEase(Ease.Linear).OnComplete(delegate
                {
                    if (completion != null)
                    {
                        completion();
                    }
                });
            }

            if (fadeTarget != null && unlitMat != null)
            {
                // Reading materials back from the renderer returns Unity's per-renderer instances,
                // so the tint and fades below act on those instances and not on unlitMat itself.
                fadeTarget.GetComponent<MeshRenderer>().materials = new Material[] { unlitMat, unlitMat };

                float h, s, v;
                Color.RGBToHSV(unlitMat.color, out h, out s, out v);
                // Keeps hue and value but halves saturation, for example s 0.8 becomes 0.4.
                Color dimColor = Color.HSVToRGB(h, s / 2f, v); 
                foreach (Material mat in fadeTarget.GetComponent<MeshRenderer>().materials)
                {
                    mat.color = dimColor;
                    mat.SetFloat("_AlphaScale", 1f);

                    Sequence seq = DOTween.Sequence();
                    seq.AppendInterval(0.05f);
                    seq.Append(mat.DOFloat(0f, "_AlphaScale", 0.2f).SetEase(Ease.OutQuad));
                }
            }
        }
    }
}
