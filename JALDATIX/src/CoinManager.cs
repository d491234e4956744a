/// <summary>
/// Changes and reads the coin balance in persistent storage, keeping spendable coins in sc.c and
/// delayed coins in pc until MergeCoin moves them across. Each change with a non-empty reason is
/// logged together with the combined total of both pools.
/// </summary>
public class CoinManager : Singleton<CoinManager>
{

    /// <summary>
    /// With delay set, the amount goes to the pending pool, which GetCoin counts only when
    /// containsDelayed is true.
    /// </summary>
    public void AddCoin(int delta, string reason, bool delay = false, string param = "-1")
    {
        StorageCurrency sc = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        if (delay)
        {
            sc.pc += delta;
        }
        else
        {
            sc.sc.c += delta;
        }

        if (!string.IsNullOrEmpty(reason))
        {
            Singleton<LogMan>.Instance.ItemChangeRecord(PropsID.GetLogName(PropsID.COIN), delta, reason, param, sc.sc.c+sc.pc, "");
        }
    }

    public bool CostCoin(int delta, string reason, string param = "-1")
    {
        StorageCurrency sc = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        if (delta < 0)
        {
            return false;
        }

        // Only spendable coins can pay; e.g. 30 spendable and 50 pending can't cover 40, and a
        // failed cost changes nothing.
        if (sc.sc.c >= delta)
        {
            sc.sc.c -= delta;
            if (!string.IsNullOrEmpty(reason))
            {
                Singleton<LogMan>.Instance.ItemChangeRecord(PropsID.GetLogName(PropsID.COIN), -delta, reason, param, sc.sc.c+sc.pc, "");
            }
            return true;
        }
        return false;
    }

    public int GetCoin(bool containsDelayed = false)
    {
        if (containsDelayed)
        {
            return SingletonPersistent<StorageManager>.Instance.GetStorage().currency.sc.c + SingletonPersistent<StorageManager>.Instance.GetStorage().currency.pc;
        }
        return SingletonPersistent<StorageManager>.Instance.GetStorage().currency.sc.c;
    }

    public void MergeCoin()
    {
        StorageCurrency currency = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;

        // A pending amount of zero or less is left untouched.
        if (currency.pc > 0)
        {
            currency.sc.c += currency.pc;
            currency.pc = 0;
        }
    }
}
