namespace VelneTra.Model {
    /// <summary>
    /// Indicates the user payment tool.
    /// </summary>
    public enum UserPaymentTool : int {
        CreditCard = 1,
        PayPal = 2,
        BankTransfer = 3,
        Voucher = 4,
    }
}
