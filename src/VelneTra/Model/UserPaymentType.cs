namespace VelneTra.Model {
    /// <summary>
    /// Indicates the user payment type.
    /// </summary>
    public enum UserPaymentType : int {
        Subscription = 1,
        OneTimePayment = 2,
        GiftPayment = 3,
    }
}
