namespace MTDev
{
    /// <summary>
    /// The answer to a purchase: whether it was paid, and the store's message.
    /// </summary>
    public delegate void PurchaseResultHandler(bool success, string msg);
}
