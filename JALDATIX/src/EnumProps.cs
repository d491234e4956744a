/// <summary>
/// Prop ids that lower the energy cost of a level (buff type 1 of PlayerBuffManager): the first
/// lasts a number of seconds, the second until a server time; the same ids as PropsID.EnergyBuff1
/// and PropsID.EnergyBuff1_TS.
/// </summary>
public enum EnumProps
{
    EnergyCostReducing      = 18,
    EnergyCostReducingMin   = 19,
}
