/*
 * Holds the inspector-filled shop item array and exposes the last-awakened instance statically.
 */
using UnityEngine;

public class GameConfigData : MonoBehaviour
{
    [Header("所有商品的配置信息手动配置或者根据配置表配置")]
    public ShopItem[] ShopItemInfoData;

    public static GameConfigData Instance;

    void Awake()
    {
        Instance = this;
    }
}
