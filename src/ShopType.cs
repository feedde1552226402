/// <summary>
/// A shop item's state, saved as its number: 0 locked, 1 selected, 2 owned, as ShopItemUpdataState shows them.
/// </summary>
public enum ShopType
{
	Locked = 0,
	Selected = 1,
	Ownered = 2
}
