namespace VaultOfHolding;

/// <summary>Identifies item categories retained by the kitchen fridge checklist.</summary>
internal static class KitchenFridgePolicy
{
    /// <summary>
    /// Edibility value marking an item as inedible.
    /// </summary>
    internal const int InedibleValue = -300;

    /// <summary>Accepts edible items and explicit cooking ingredients while rejecting ordinary inedible items.</summary>
    internal static bool IsFoodOrCookingIngredient(int edibility, bool isCookingIngredient)
        => edibility != InedibleValue || isCookingIngredient;
}
