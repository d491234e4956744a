/*
 * Changes and reads the medal balance kept in the saved currency record. When a reason is given,
 * each change is logged together with the spendable balance after it.
 */
using UnityEngine;

public class MedalManager : Singleton<MedalManager>
{
    public void AddMedal(int delta, string reason, bool delay = false, string param = "-1")
    {
        StorageCurrency Medal = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        // delay credits pc instead of sc.f, so GetMedal and CostMedal do not see it, yet the log
        // still reports sc.f. No sign check is done here, so a negative delta lowers the balance.
        if (delay)
        {
            Medal.pc += delta;
        }
        else
        {
            Medal.sc.f += delta;
        }

        if (!string.IsNullOrEmpty(reason))
        {
            LogMan.Instance.ItemChangeRecord(
                PropsID.GetLogName(14),
                delta,
                reason,
                param,
                Medal.sc.f,
                ""
            );
        }
    }

    public bool CostMedal(int delta, string reason, string param = "-1")
    {
        StorageCurrency Medal = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;

        // Negative amounts are refused. Spending happens only when the balance covers delta;
        // otherwise nothing changes and false is returned.
        if (delta < 0)
            return false;

        if (Medal.sc.f >= delta)
        {
            Medal.sc.f -= delta;
            if (!string.IsNullOrEmpty(reason))
            {
                LogMan.Instance.ItemChangeRecord(
                    PropsID.GetLogName(14),
                    -delta,
                    reason,
                    param,
                    Medal.sc.f,
                    ""
                );
            }
            return true;
        }

        return false;
    }

    public int GetMedal()
    {
        StorageCurrency Medal = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        return Medal.sc.f;
    }
}
