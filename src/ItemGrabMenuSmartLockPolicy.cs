namespace VaultOfHolding;

/// <summary>Prevents the kitchen fridge's Fill Stacks action from changing smart-locked contents.</summary>
internal static class ItemGrabMenuSmartLockPolicy
{
    /// <summary>
    /// Only fridge contents are protected; locks elsewhere are ignored here.
    /// </summary>
    public static bool ShouldSkipItem(bool kitchenFridge, bool smartLocked)
    {
        return kitchenFridge && smartLocked;
    }
}
