/*
 * Drives the spinning 3D preview of one store bullet, which sits under a camera that renders it.
 * That camera starts enabled, and each UpdateBulletModel call sets the spin and the camera from
 * the bullet's purchase state.
 */
using DG.Tweening;
using UMPSDK;
using UnityEngine;

public class BulletModelView : MonoBehaviour
{
  StoneBlastBulletsDataModel bulletModel;

  // Use this for initialization
  void Start()
  {
    transform.parent.GetComponent<Camera>().enabled = true;
  }

  public void UpdateBulletModel(StoneBlastBulletsDataModel model)
  {
    bulletModel = model;


    // Only the selected bullet keeps spinning and rendering. Bought and selected bullets are
    // recentred on x and y, and their z depth is kept.
    switch (bulletModel.state)
    {
      case BuyBtnState.enoughMoneyToBuy:
      case BuyBtnState.notEnoughMoneyBuy:
        transform.GetComponent<Spin>().enabled = false;
        transform.parent.GetComponent<Camera>().enabled = false;

        break;
      case BuyBtnState.haveBuy:
        transform.localPosition = new Vector3(0, 0, transform.localPosition.z);
        transform.GetComponent<Spin>().enabled = false;
        transform.parent.GetComponent<Camera>().enabled = false;

        break;
      case BuyBtnState.select:
        transform.localPosition = new Vector3(0, 0, transform.localPosition.z);
        transform.GetComponent<Spin>().enabled = true;
        transform.parent.GetComponent<Camera>().enabled = true;
        break;
    }
  }


}
