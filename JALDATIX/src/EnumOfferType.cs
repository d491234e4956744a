/// <summary>
/// Kind of an offer pack: the offerType column of the offer table and of the server's festival
/// offers. Type 1 is the starter pack (FestivalManager builds it from the table alone).
/// </summary>
public enum EnumOfferType
{
    StarterPack     = 1,
    ValentinePack   = 2,
    EnergyBuffPack  = 3,
}
