/*
 * Holds a shop row's three state buttons and its image, and toggles the buttons so that each known
 * state code leaves just one of them visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItemUpdataState : MonoBehaviour
{
    [Header("选择中按钮")]
    public Button BtnSelected;

    [Header("已拥有按钮")] 
    public Button BtnOwned;
    
    [Header("锁住按钮")]
    public Button BtnLocked;

    [Header("展示的图片")] 
    public Image ImgShow;
    /// <summary>
    /// 商品根据不同索引来返回状态
    /// </summary>
    /// <param name="state">0是锁住状态,1是选择状态,2是拥有状态</param>
    public void UpdateState(int state)
    {
        // A code outside 0 to 2 leaves all three buttons as they were, so the row keeps whatever
        // state it showed before.
        switch (state)
        {
            case 0:
                BtnSelected.gameObject.SetActive(false);
                BtnOwned.gameObject.SetActive(false);
                BtnLocked.gameObject.SetActive(true);
                break;
            case 1:
                BtnSelected.gameObject.SetActive(true);
                BtnOwned.gameObject.SetActive(false);
                BtnLocked.gameObject.SetActive(false);
                break;
            case 2:
                BtnSelected.gameObject.SetActive(false);
                BtnOwned.gameObject.SetActive(true);
                BtnLocked.gameObject.SetActive(false);
                break;
           default:
                break;
        }
    }
}
