/// <summary>
/// When an activity or an offer pops up by itself: the popType column of the activity and offer
/// tables. Daily: once a local day; Ever: on every check; Login: on the first check of a session;
/// Once: a single time.
/// </summary>
public enum EnumPopType
{
    Daily   = 1,
    Ever    = 2,
    Login   = 3,
    Once    = 4,
}
