using UnityEngine;

/// <summary>Small layout fixes of the UI: price text size by its digits, and icons drawn at their own size.</summary>
public static class UIAdjustFunction
{
	/// <summary>Character size of a shop price: up to 5 digits fit at full size; each more digit shrinks it.</summary>
	private const float PRICE_CHARACTER_SIZE = 10f;
	private const int PRICE_FULL_SIZE_DIGITS = 5;
	private const float PRICE_SHRINK_PER_DIGIT = 0.85f;

	public static void SetShopItemPriceUI(TextMesh textMesh, int digit)
	{
		float size = PRICE_CHARACTER_SIZE;
		for (int i = PRICE_FULL_SIZE_DIGITS; i < digit; i++)
		{
			size *= PRICE_SHRINK_PER_DIGIT;
		}
		textMesh.characterSize = size;
	}

	/// <summary>Whether the item's icon picture is made at the size it is shown (none of the pictures here is).</summary>
	public static bool IsNonScaleItem(ItemList item)
	{
		return false;
	}
}
