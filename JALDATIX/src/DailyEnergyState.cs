/// <summary>
/// State of one daily energy window, as ActivityDailyEnergy.GetState gives it.
/// </summary>
public enum DailyEnergyState
{
    DoNotClaim, // the window has not begun
    FreeClaim,  // the window is open and not yet claimed
    PayClaim,   // the window is over and was missed: it can be claimed for gems
    Claimed,    // claimed today
}
