namespace IxbeNo.DE.Core.Mobile
{
    /// <summary>
    /// The store order accounts (T_SCMS_StoreOrderAccount) as BalanceAccountTypeHelper numbers them:
    /// stored balance (FCURRENTBALANCE_S), credit line (_C), points rebate (FPOINTBALANCE), margin (_B).
    /// The numbers are the store order settings' FACCOUNTTYPE.
    /// </summary>
    public enum BalanceAccountType
    {
        Balance = 0,
        CreditLine = 1,
        Rebate = 2,
        Margin = 3
    }
}
