/// <summary>
/// Currencies as prop ids, the keys DiamondExchangeController takes (coin is prop 2, see
/// PropsID.Coin). Not CurrencyChangedEvent.CurrencyType, which numbers coins 0 for its own event.
/// </summary>
public enum CurrencyType
{
    COIN = 2,
}
