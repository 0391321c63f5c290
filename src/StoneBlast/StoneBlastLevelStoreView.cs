/*
 * Builds the bullet store screen. For each catalogue entry it creates a camera holding a 3D bullet
 * model that renders into a named RenderTexture, plus a list item whose RawImage shows that same
 * texture beside the price. Store controller updates refresh every item and preview from
 * bulletsDataList by index, and coin updates set the balance label. OnBackClick drops both
 * subscriptions and closes the view.
 */
using StoneBlast;
using UMPSDK;
using UnityEngine;
using UnityEngine.UI;

namespace StoneBlast
{
  public class StoneBlastLevelStoreView : MonoBehaviour
  {
    #region  文本组件
    [SerializeField]
    private Text coinsLabel;
    #endregion
    #region 子弹UI和3D模型
    GameObject[] bulletItems;
    GameObject[] bulletModels;
    #endregion

    NumberIncreasingAnimation coinIncreasingAnimation;
    System.Action<int> coinsDidUpdate;

    void Awake()
    {
      // The counting component is added at runtime to the coin label, and later balance changes go
      // through it.
      coinIncreasingAnimation = coinsLabel.gameObject.AddComponent<NumberIncreasingAnimation>();
      StoneBlastBulletStoreItemController.Instance.BulletModelsDidUpdate += updateBullets;
    }
    // Use this for initialization
    void Start()
    {
      // Previews must exist before updateBullets runs, because it walks both arrays by index.
      ShowBulletModel();
      updateCoinsData();
      ShowBulletItem();
      bindingDataCoins();
      // 重要的事情在这，更新子弹ui状态也应该是一种绑定的行为
      updateBullets();
    }

    private void updateBullets()
    {
      print("更新");
      StoneBlastBulletStoreItemController.Instance.UpdateBulletState();
      // Entry i in each array pairs with bulletsDataList[i]. Both arrays were sized from that
      // list's count.
      for (int i = 0; i < bulletItems.Length; i++)
      {
        bulletItems[i].GetComponent<BulletItemView>().UpdateItemModel(StoneBlastBulletStoreItemController.Instance.bulletsDataList[i]);


      }
      for (int i = 0; i < bulletModels.Length; i++)
      {
        bulletModels[i].GetComponent<BulletModelView>().UpdateBulletModel(StoneBlastBulletStoreItemController.Instance.bulletsDataList[i]);
      }
    }

    public GameObject[] ShowBulletModel()
    {
      GameObject camera1 = Resources.Load<GameObject>("Prefabs/View/Camera1");//创建GameObject对象，调用resource.load获取资源中的预设体
      //根据数据的大小动态的创建游戏物体的单元格的数值，加载预设体代码
      bulletModels = new GameObject[StoneBlastBulletStoreItemController.Instance.bulletsDataList.Count];
      for (int i = 0; i < bulletModels.Length; i++)
      {
        GameObject actorModel = Resources.Load<GameObject>("Models/Bullets/StoreBullets/" + StoneBlastBulletStoreItemController.Instance.bulletsDataList[i].bulletModelId);

        bulletModels[i] = Instantiate(camera1, transform); // 把预制体创建出来的游戏物体添加给父物体
        bulletModels[i].GetComponent<Camera>().targetTexture = Resources.Load<RenderTexture>("RenderTexture/" + StoneBlastBulletStoreItemController.Instance.bulletsDataList[i].bulletRenderTextureId);

        // Each preview camera gets its own spot, one unit further left per entry: entry 0 sits at
        // x = -7 and entry 1 at x = -8.
        bulletModels[i].transform.localPosition = new Vector3(-7 - i, 0, 0);
        //处理子弹游戏模型尺寸
        actorModel.transform.localPosition = bulletModels[i].transform.GetChild(0).transform.localPosition;
        Destroy(bulletModels[i].transform.GetChild(0).gameObject);
        // The array entry now holds the model rather than the camera, which is why BulletModelView
        // finds the Camera on its parent.
        bulletModels[i] = Instantiate(actorModel, bulletModels[i].transform);

      }
      return bulletModels;
    }

    public GameObject[] ShowBulletItem()
    {

      GameObject bulletItemView = Resources.Load<GameObject>("Prefabs/View/BulletItem1");
      //根据数据的大小动态的创建游戏物体的单元格的数值，加载预设体代码
      bulletItems = new GameObject[StoneBlastBulletStoreItemController.Instance.bulletsDataList.Count];
      for (int i = 0; i < bulletItems.Length; i++)
      {
        // Items are parented three levels down this view's first-child chain.
        bulletItems[i] = Instantiate(bulletItemView, transform.GetChild(0).GetChild(0).GetChild(0)); // 把预制体创建出来的游戏物体添加给父物体
        bulletItems[i].transform.GetChild(0).GetComponent<RawImage>().texture = Resources.Load<RenderTexture>("RenderTexture/" + StoneBlastBulletStoreItemController.Instance.bulletsDataList[i].bulletRenderTextureId);
        bulletItems[i].transform.GetChild(1).GetChild(1).GetComponent<Text>().text = StoneBlastBulletStoreItemController.Instance.bulletsDataList[i].price.ToString();
      }
      return bulletItems;
    }
    // 第一次显示时载入存档金币数
    public void updateCoinsData()
    {
      coinsLabel.text = StoneBlastCoinsDataManager.Instance.CurrentCoins.ToString();
    }

    public void bindingDataCoins()
    {
      // OnBackClick removes this handler again.
      coinsDidUpdate = (coins) =>
      {
        // The label jumps straight to the new balance with no counting animation.
        coinIncreasingAnimation.SetTargetNumber(coins, false);
      };
      StoneBlastCoinsDataManager.Instance.CoinsDidUpdate += coinsDidUpdate;
    }

    public void OnBackClick()
    {
      StoneBlastBulletStoreItemController.Instance.BulletModelsDidUpdate -= updateBullets;
      StoneBlastCoinsDataManager.Instance.CoinsDidUpdate -= coinsDidUpdate;
      // After closing, the selected bullet's tankId is passed to RefreshTankIfNeeded.
      WindowManagerV2.CloseView(UMPSDKLib.ViewKey.bullet);
      // 战车 表情 
      MonoSingleton<LoadScene>.Instance.RefreshTankIfNeeded(StoneBlastBulletStoreItemController.Instance.CurrentSelectedBullet.tankId);
    }
  }
}
