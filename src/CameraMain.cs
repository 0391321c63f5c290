/*
 * Parents the camera to the object tagged Tank at startup and eases it over one second from a far
 * offset to a closer, downward-tilted chase position.
 */
using UnityEngine;
using DG.Tweening;

public class CameraMain : MonoBehaviour
{
    Transform Tank;
    void Start()
    {
        Tank = GameObject.FindGameObjectWithTag("Tank").transform;
        transform.SetParent(Tank);
        transform.localPosition = new Vector3(0, 14.61f, -16.61f);
        transform.DOLocalMove(new Vector3(0, 9.52f, -8.05f), 1).SetEase(Ease.InQuad);
        transform.localRotation = Quaternion.Euler(new Vector3(30.482f, 0, 0));


    }



}
