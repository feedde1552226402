/*
 * Keeps one SaveData object in memory, filled from the JSON string stored under the PlayerPrefs
 * key "SaveData" when the component awakes, and written back by SavaGameData on demand or when Q
 * is released. Loading reconciles the saved shop list with GameConfigData's item array: missing
 * trailing entries are appended from each config item's ShopItemType, while extra saved entries
 * only produce an error log. Awake reads GameConfigData.Instance, so that component must have
 * awoken first.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SaveData
{
    [Header("所有需要存储的数据")]
    public GameProgressSaveData mGameProgressSaveData;
    [Header("所有游戏商店数据")] 
    public List<GameShopSavaData> mGameShopSavaData;
}

public class GameDataManage : MonoBehaviour
{
    public static GameDataManage Instance;
    public SaveData mSavaData;
    private void Awake()
    {
        Instance = this;
        LoadGameData();
        Debug.Log("游戏分数:"+mSavaData.mGameProgressSaveData.Score);
    }

    /// <summary>
    /// 进行加载存档
    /// </summary>
    public void LoadGameData()
    {
        if (PlayerPrefs.HasKey("SaveData"))
        {
            string jsonSaveData = PlayerPrefs.GetString("SaveData");
            // FromJsonOverwrite fills the existing mSavaData in place, so fields absent from the
            // stored JSON keep their inspector values.
            JsonUtility.FromJsonOverwrite(jsonSaveData, mSavaData);
            //为了防止,之后增加新的数据内容,在这里判断数据内容是否可能需要增加新的配置
            if (mSavaData.mGameShopSavaData.Count < GameConfigData.Instance.ShopItemInfoData.Length)
            {
                Debug.LogError("检测保存的数据量小于配置的数据,可能增加新的配置数据,请检查............如果是确认要增加则忽略.");
                for (int i = 0; i < GameConfigData.Instance.ShopItemInfoData.Length; i++)
                {
                    // Entries are matched by position only: with 3 saved and 5 configured, indices
                    // 3 and 4 are appended and 0 to 2 are left untouched, even if their types
                    // differ from the config.
                    if (i >= mSavaData.mGameShopSavaData.Count)
                    {
                        mSavaData.mGameShopSavaData.Add(new GameShopSavaData(){ShopItemType=GameConfigData.Instance.ShopItemInfoData[i].ShopItemType});
                        Debug.LogError("自动新增加了数据:"+i+"如果不需要增加请检查数据.....");
                    }
                    else
                    {
                        Debug.Log("已经包含了:"+i);
                    }
                }
            }
            else if (mSavaData.mGameShopSavaData.Count > GameConfigData.Instance.ShopItemInfoData.Length)
            {
                //如果检查配置文件少于保存的游戏,放警告.
                Debug.LogError("检测保存的数据量大于配置的数据,可能删除了部分配置数据,请检查.............如果是确认要删除则忽略");
            }
            
            Debug.Log("开始读取SaveData数据:"+jsonSaveData);
        }
        else
        {
            Debug.LogWarning("当前key不包含SaveData,加载默认数据");
            //添加配置文件当中游戏当中所有需要存储的游戏数据
            mSavaData.mGameShopSavaData=new List<GameShopSavaData>(GameConfigData.Instance.ShopItemInfoData.Length);
            //按照配置信息长度进行添加游戏配置信息
            for (int i = 0; i < GameConfigData.Instance.ShopItemInfoData.Length; i++)
            {
                mSavaData.mGameShopSavaData.Add(new GameShopSavaData(){ShopItemType = GameConfigData.Instance.ShopItemInfoData[i].ShopItemType});
            }
        }
    }

    /// <summary>
    /// 进行保存游戏当中的存档
    /// </summary>
    public void SavaGameData()
    {
        
        
        // The whole SaveData, progress and shop list together, goes into one string, and
        // PlayerPrefs.Save then writes it to storage.
        PlayerPrefs.SetString("SaveData",JsonUtility.ToJson(mSavaData));
        Debug.Log("保存商店数据:"+JsonUtility.ToJson(mSavaData));
        
        PlayerPrefs.Save();
        Debug.Log("SavaGameData");
    }
    
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Q))
        {
            Debug.Log("按下按钮Q");
            SavaGameData();
        }
    }
}
