/*
 * Builds one shop row per configured item under Content, showing the item's sprite and wiring
 * three buttons whose handlers receive the row's index. That index ties together the
 * GameConfigData item, the saved GameShopSavaData entry at the same position, and the row named
 * with that number. Clicking an owned or locked row makes it the only Selected entry, demotes any
 * earlier selection to Ownered, then refreshes every row and saves through GameDataManage.
 * ShopType maps to UpdateState codes as Selected 1, Ownered 2 and anything else 0.
 */
using UnityEngine;


[System.Serializable]
public class ShopItem
{
    //名字
   public string ShopItemNmae;
   //价格
   public float ShopItemPrice;
   //状态
   public ShopType ShopItemType;
   //图片
   public Sprite ShopItemSprite;
}

/// <summary>
/// Saved state of one shop item, matched to the config by list position.
/// </summary>
[System.Serializable]
public class GameShopSavaData
{
   [Header("商品的是否获得列表")]
   [SerializeField]
   public ShopType ShopItemType;
}

public class Shop : MonoBehaviour
{
   [Header("所有的商店里按钮")] 
   public GameObject[] ShopItemGameobjects;
   [Header("商店里商店里元素的预制体")] 
   public GameObject ShopItemPrefab;
   [Header("所有元素的父物体")] 
   public GameObject Content;
   
   /// <summary>
   /// Configured item count and the loop bound for every handler; the save list must hold at least
   /// this many entries, which LoadGameData pads to on load.
   /// </summary>
   private int shopItemLength;
   private void Start()
   {
      //当前商店所有数据
      shopItemLength=GameConfigData.Instance.ShopItemInfoData.Length;
      //实例化商店数据
      ShopItemGameobjects=new GameObject[shopItemLength];
      //根据数据量,生成一列按钮,按照数量多少进行生成
      for (int i = 0; i < shopItemLength; i++)
      {
         //将传递指针问题转为局部变量,否则就会改值
         int index = i;
         //实例化新的商品条
         ShopItemGameobjects[index]=Instantiate(ShopItemPrefab);
         //将商品条可以放到Content下面,让所有物体可以由Content控制。
         ShopItemGameobjects[index].transform.SetParent(Content.transform, false);
         //将新生成物体重命名
         ShopItemGameobjects[index].name=index.ToString();

         // Each row prefab must carry a ShopItemUpdataState whose image and three buttons are all
         // assigned.
         ShopItemGameobjects[index].GetComponent<ShopItemUpdataState>().ImgShow.sprite=GameConfigData.Instance.ShopItemInfoData[index].ShopItemSprite;
         //分配该按钮的点击事件,每个按钮都不尽相同,目前是遍历所有的按钮,生成不同名字的onclick(也可能每个按钮都不一样.看具体编写方式)
         //拥有状态分配
         ShopItemGameobjects[index].GetComponent<ShopItemUpdataState>().BtnOwned.onClick.AddListener(() =>
         {     
            Debug.Log("状态已经拥有:----->"+index);
            BtnOwnedClick(index);
         });
         ShopItemGameobjects[index].GetComponent<ShopItemUpdataState>().BtnLocked.onClick.AddListener(() =>
         {
            Debug.Log("状态锁住状态:----->"+index);
            BtnLockedClick(index);
         });
         ShopItemGameobjects[index].GetComponent<ShopItemUpdataState>().BtnSelected.onClick.AddListener(() =>
         {
            Debug.Log("状态选择状态:----->"+index);
            BtnSelectedClick(index);
         });
         //激活该按钮
         ShopItemGameobjects[index].SetActive(true);
      }
      UpdateButtons();
   }

   /// <summary>
   /// Every Selected entry is demoted first, so a row that was already Selected becomes Ownered and
   /// is then promoted back. A row left Locked after demotion stays Locked but is still refreshed
   /// and saved.
   /// </summary>
   private void BtnOwnedClick(int index)
   {
      //更改目前商品点击事件,之前所有商品
      for (int i = 0; i < shopItemLength; i++)
      {
         //如果之前游戏商店的数据是已选择,那么将之前的改为已拥有,
         if (GameDataManage.Instance.mSavaData.mGameShopSavaData[i].ShopItemType == ShopType.Selected)
         {
            GameDataManage.Instance.mSavaData.mGameShopSavaData[i].ShopItemType = ShopType.Ownered;
         }
      }
      //判断现在的是否被解锁
      if (GameDataManage.Instance.mSavaData.mGameShopSavaData[index].ShopItemType == ShopType.Ownered)
      {
         //现在的将解锁状态修改为选择,
         GameDataManage.Instance.mSavaData.mGameShopSavaData[index].ShopItemType = ShopType.Selected;
         Debug.Log("已选择...");
         Debug.Log("拥有状态的按钮状态改为选择状态:----->"+index);
      }
      //刷新按钮状态
      UpdateButtons();
      //存储游戏数据
      GameDataManage.Instance.SavaGameData();
   }
   
   /// <summary>
   /// Same as BtnOwnedClick, except that only a Locked entry is promoted to Selected.
   /// </summary>
   private void BtnLockedClick(int index)
   {
      Debug.Log("进行解锁:"+index);
      //更改目前商品点击事件,之前所有商品
      for (int i = 0; i < shopItemLength; i++)
      {
         //如果之前游戏商店的数据是已选择,那么将之前的改为已拥有,
         if (GameDataManage.Instance.mSavaData.mGameShopSavaData[i].ShopItemType == ShopType.Selected)
         {
            GameDataManage.Instance.mSavaData.mGameShopSavaData[i].ShopItemType = ShopType.Ownered;
         }
      }
      //判断现在的是否被解锁
      if (GameDataManage.Instance.mSavaData.mGameShopSavaData[index].ShopItemType == ShopType.Locked)
      {
         //现在的将解锁状态修改为选择,
         GameDataManage.Instance.mSavaData.mGameShopSavaData[index].ShopItemType = ShopType.Selected;
         Debug.Log("已解锁");
         Debug.Log("将当前锁住的按钮状态改为选择:----->"+index);
      }

      //刷新按钮状态
      UpdateButtons();
      //存储游戏数据
      GameDataManage.Instance.SavaGameData();
   }

   /// <summary>
   /// Only logs; the row keeps its Selected state and nothing is saved.
   /// </summary>
   private void BtnSelectedClick(int index)
   {
      Debug.Log("该商品本来就在选择使用中...");
   }

   private void UpdateButtons()
   {
      // The index is recovered from the row name set in Start, so rows must keep their numeric
      // names.
      foreach (var obj in ShopItemGameobjects)
      {
         //获取当前obj的名字也就是索引
         int index = int.Parse(obj.name);
         //根据状态进行刷新
         if (GameDataManage.Instance.mSavaData.mGameShopSavaData[index].ShopItemType==ShopType.Selected)
         {
            Debug.Log("刷新已选择当前"+index);
             obj.GetComponent<ShopItemUpdataState>().UpdateState(1);
         }
         else if (GameDataManage.Instance.mSavaData.mGameShopSavaData[index].ShopItemType == ShopType.Ownered)
         {
            Debug.Log("刷新解锁"+index);
            obj.GetComponent<ShopItemUpdataState>().UpdateState(2);
         }
         else
         {
            Debug.Log("刷新未解锁"+index);
            obj.GetComponent<ShopItemUpdataState>().UpdateState(0);
         }
      }
   }


   void Update()
   {
   }
}
