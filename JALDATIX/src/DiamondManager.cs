/// <summary>
/// Changes and reads diamonds the same way coins are handled, with spendable diamonds in sc.d and
/// delayed ones in pd until MergeDiamond combines them. A cost rejects negative amounts and fails
/// with no change when spendable diamonds are short; param1 goes only to the change log.
/// </summary>
public class DiamondManager : Singleton<DiamondManager>
{
    public void AddDiamond(int delta, string reason, bool delay = false, string param = "-1")
    {
        // Delayed diamonds count only in GetDiamond(true) and in the logged total until they are
        // merged.
        StorageCurrency sc = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        if (delay)
        {
            sc.pd += delta;
        }
        else
        {
            sc.sc.d += delta;
        }
        if (!string.IsNullOrEmpty(reason))
        {
            Singleton<LogMan>.Instance.ItemChangeRecord(PropsID.GetLogName(PropsID.DIAMOND), delta, reason, param, sc.sc.d+sc.pd, "");
        }
    }

    //删除钻石
    public bool CostDiamond(int delta, string reason, string param = "-1", string param1= "")
    {
        StorageCurrency sc = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        if (delta < 0)
        {
            return false;
        }

        // e.g. 10 spendable, 20 pending and a cost of 15 fails, because pending diamonds cannot
        // pay.
        if (sc.sc.d >= delta)
        {
            sc.sc.d -= delta;
            if (!string.IsNullOrEmpty(reason))
            {
                Singleton<LogMan>.Instance.ItemChangeRecord(PropsID.GetLogName(PropsID.DIAMOND), -delta, reason, param, sc.sc.d+sc.pd, param1);
            }
            return true;
        }
        return false;
    }

    public int GetDiamond(bool containsDelayed = false)
    {
        if (containsDelayed)
        {
            return SingletonPersistent<StorageManager>.Instance.GetStorage().currency.sc.d + SingletonPersistent<StorageManager>.Instance.GetStorage().currency.pd;
        }
        return SingletonPersistent<StorageManager>.Instance.GetStorage().currency.sc.d;
    }

    public void MergeDiamond()
    {
        StorageCurrency sc = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;

        // A pending amount of zero or less is skipped and stays in pd.
        if (sc.pd <= 0)
        {
            return;
        }

        sc.sc.d += sc.pd;
        sc.pd = 0;
    }
}
