/*
 * Shows one bullet in the store and sets its look from the state in the model given to
 * UpdateItemModel. Start wires the buy button and the item's own Button, and both clicks pass the
 * current model to the bullet store controller singleton. A click before UpdateItemModel has run
 * passes a null model.
 */
using UnityEngine;
using UnityEngine.UI;

public class BulletItemView : MonoBehaviour {
/// <summary>
/// 子弹数据模型
/// </summary>
private StoneBlastBulletsDataModel itemModel;

[SerializeField]
private Button buyButton;//购买按钮


/// <summary>
/// Start this instance.
/// 开始绑定按钮事件
/// </summary>
void Start()
{
    buyButton.onClick.AddListener(OnBuyBtn);
    // The Button on this object is the select control, separate from the serialized buy button.
    transform.GetComponent<Button>().onClick.AddListener(OnSelectBtn);
}


/// <summary>
/// Updates the item model.
/// 更新子弹模型
/// </summary>
/// <param name="model">Model.</param>
public void UpdateItemModel(StoneBlastBulletsDataModel model)
{
    itemModel = model;

    //根据子弹的状态更新状态
    switch (itemModel.state)
    {
        //可以购买状态
        case BuyBtnState.enoughMoneyToBuy:
            // Bullets that are not yet owned cannot be selected; only the buy button is meant to
            // respond.
            transform.GetComponent<Button>().interactable = false;
            //背景图片
            transform.GetComponent<Image>().sprite = Singleton<UGUIAtlasSpriteLoader>.Instance.Load("bulletBjUnlocked", "StoreBullet");
            //购买按钮图片
            transform.GetChild(1).GetComponent<Image>().sprite = Singleton<UGUIAtlasSpriteLoader>.Instance.Load("CanBuyBtn", "StoreBullet");
            buyButton.interactable = true;
            break;
        //钱不够买的状态 
        case BuyBtnState.notEnoughMoneyBuy:
            transform.GetComponent<Button>().interactable = false;
            //背景图片
            transform.GetComponent<Image>().sprite = Singleton<UGUIAtlasSpriteLoader>.Instance.Load("bulletBjUnlocked", "StoreBullet");
            //购买按钮图片
            transform.GetChild(1).GetComponent<Image>().sprite = Singleton<UGUIAtlasSpriteLoader>.Instance.Load("NotBuyBtn", "StoreBullet");
       
            buyButton.interactable = false;
            break;
        //已经购买状态
        case BuyBtnState.haveBuy:
            transform.GetComponent<Button>().interactable = true;
            // Owned and selected bullets hide child 1 so the buy button no longer shows. The two
            // buy states never switch it back on.
            transform.GetChild(1).gameObject.SetActive(false);
            //背景图片
            transform.GetComponent<Image>().sprite = Singleton<UGUIAtlasSpriteLoader>.Instance.Load("bulletBjLocked", "StoreBullet");
            break;
        //选中子弹的状态
        case BuyBtnState.select:
            transform.GetComponent<Button>().interactable = true;
            transform.GetChild(1).gameObject.SetActive(false);
            //背景图片
            transform.GetComponent<Image>().sprite = Singleton<UGUIAtlasSpriteLoader>.Instance.Load("bulletBjSelect", "StoreBullet");
            break;
        // Any other state leaves the view as it was.
        default:
            break;
    }
}


/// <summary>
/// Raises the buy BT event.
/// 子弹购买按钮点击事件
/// </summary>
private void OnBuyBtn()
{
    Debug.Log(itemModel);
    //调用子弹商店逻辑类方法
    Singleton<StoneBlast.StoneBlastBulletStoreItemController>.Instance.DidClickBuyBtn(itemModel);
}

/// <summary>
/// Raises the select BT event.
/// 子弹选择按钮点击事件
/// </summary>
private void OnSelectBtn()
{
    Debug.Log("点击选中的子弹="+ itemModel);
    //调用子弹商店逻辑类方法
    Singleton<StoneBlast.StoneBlastBulletStoreItemController>.Instance.DidClickSelectBtn(itemModel);
}




}
