/*
 * Flashes a chest on each hit by spawning an enlarged, translucent copy of it that grows and fades
 * out within a quarter second. Start replaces chestPrefab with the copy loaded from Resources, so
 * SetAttack needs Start to have run first. hitCount and renderOrder rise with every call and
 * choose each copy's material and draw order.
 */
using DG.Tweening;
using UnityEngine;

namespace StoneBlast
{
    public class ChestHitEffect : MonoBehaviour
    {
        [HideInInspector]
        public string mat1Name;
        [HideInInspector]
        public string mat2Name;
        public GameObject chestPrefab;

        int renderOrder = 0;

        public int hitCount = 0;
        bool beingAttack = false;
        public void SetAttack(bool attack)
        {
            hitCount++;
            var effectChest = GameObject.Instantiate(chestPrefab);
            effectChest.name = "boxeffect";
            effectChest.transform.SetParent(this.transform.parent);
            effectChest.transform.localPosition = this.transform.localPosition;
            effectChest.transform.localRotation = this.transform.localRotation;
            effectChest.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);

            Transform box = effectChest.transform.GetChild(0);
            box.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

            // Alternates by parity: the first hit makes hitCount 1 and so uses mat2Name, and the
            // second uses mat1Name.
            var material = hitCount % 2 == 0 ? StoneBlastGameResourceLoader.LoadMaterial(mat1Name) : StoneBlastGameResourceLoader.LoadMaterial(mat2Name);
            box.GetComponent<Renderer>().materials = new Material[] { material, material };

            var toScale = new Vector3(1.8f, 1.5f, 1.8f);
            effectChest.transform.DOScale(toScale, 0.25f).SetEase(Ease.Linear).OnComplete(() =>
            {
                GameObject.Destroy(effectChest);
            });

            Color c = material.color;
            float h, s, v;
            Color.RGBToHSV(c, out h, out s, out v);
            // Halving the saturation gives a paler tint of the material colour.
            Color newColor = Color.HSVToRGB(h, s / 2, v);
            foreach (var mat in box.GetComponent<Renderer>().materials)
            {
                mat.color = newColor;
                // Each later copy gets a higher transparent queue, so it draws after earlier
                // copies that are still fading.
                mat.renderQueue = 3000 + renderOrder;
                var fadeIt = DOTween.Sequence();

                mat.SetFloat("_AlphaScale", 0.8f);
                fadeIt.AppendInterval(0f);
                fadeIt.Append(mat.DOFloat(0f, "_AlphaScale", 0.25f).SetEase(Ease.Linear));
            }

            renderOrder++;
        }

        void Start()
        {
            chestPrefab = Resources.Load("Models/BoxEffect") as GameObject;
        }
    }
}
