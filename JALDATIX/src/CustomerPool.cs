/*
 * Pools customer RoleRenderer objects by asset path and biases which avatar is picked next. Create
 * reuses a cached renderer with the same path or loads a new one, and sets that avatar's weight to
 * WEIGHT_MIN. Recycle hides and caches a renderer and sets its avatar to WEIGHT_MAX. RandomAvatar
 * draws ids by these weights, so an avatar that was last recycled is 99 times as likely as one
 * that was last created. Preload runs the same reuse check over the whole avatar table and loads
 * only what is missing.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 【顾客角色池】
/// 
/// * 管理顾客细节角色的出现频率
/// * 通过资源名称判断原始资源
/// * 减低卡顿问题
/// 
/// </summary>
public class CustomerPool
{
    private List<RoleRenderer> queue = new List<RoleRenderer>();
    private Dictionary<int, int> avatarWeights = new Dictionary<int, int>();

    private static readonly int WEIGHT_MIN = 1;
    private static readonly int WEIGHT_MAX = 99;

    public void Preload(Action onLoaded)
    {
        var avatars = new List<TableCustomerAvatar>(TableManager.GetCustomerAvatarList());
        PreloadAllCustomerAvatars(avatars, onLoaded);
    }

    private void PreloadAllCustomerAvatars(List<TableCustomerAvatar> avatars, Action onLoaded)
    {
        if (avatars == null || avatars.Count == 0)
        {
            if (onLoaded != null)
            {
                onLoaded();
            }
            return;
        }

        // 回收相同模型的对象
        for (int i = avatars.Count - 1; i >= 0; i--)
        {
            // The loop walks backwards so that RemoveAt(i) cannot shift avatars not yet visited. A
            // cached match goes back through Recycle, which leaves it hidden and cached but raises
            // its weight, and that avatar then needs no load.
            TableCustomerAvatar avatar = avatars[i];
            for (int j = 0; j < queue.Count; j++)
            {
                RoleRenderer role = queue[j];
                if (avatar.assetsPah == role.AssetPath && role.Cached)
                {
                    role.Show();
                    role.Cached = false;
                    Recycle(role, avatar);
                    avatars.RemoveAt(i);
                    break;
                }
            }
        }

        if (avatars.Count > 0)
        {
            // Only avatars with no cached instance are loaded; if every one was reused, onLoaded
            // is called directly from the else branch.
            ResourceManager.LoadCharacters(avatars, Recycle, onLoaded);
        }
        else if (onLoaded != null)
        {
            onLoaded();
        }
    }

    /// <summary>
    /// Loads one avatar at a time: each load's callback recycles the role and recurses, and
    /// onLoaded runs once the list is empty.
    /// </summary>
    private void PreLoadAvatar(List<TableCustomerAvatar> avatars, Action onLoaded)
    {
        if (avatars == null || avatars.Count == 0)
        {
            if (onLoaded != null)
            {
                onLoaded();
            }
            return;
        }

        TableCustomerAvatar avatar = avatars.Pop();
        Create(avatar, (RoleRenderer role) =>
        {
            Recycle(role, avatar);
            PreLoadAvatar(avatars, onLoaded);
        });
    }

    /// <summary>
    /// Releases every pooled renderer, whether handed out or idle, and forgets all weights.
    /// </summary>
    public void Clean()
    {
        for (int i = 0; i < queue.Count; i++)
        {
            if (queue[i] != null)
            {
                queue[i].Release();
            }
        }
        queue.Clear();
        avatarWeights.Clear();
    }

    /// <summary>
    /// 【创建】
    /// 
    /// 如果存在可复用对象，优先选择创建复用。
    /// 如果没有可复用对象，则创建新资源。
    /// </summary>
    /// <param name="avatar"></param>
    /// <param name="onLoaded"></param>
    public void Create(TableCustomerAvatar avatar, Action<RoleRenderer> onLoaded)
    {
        avatarWeights.AddOrModify(avatar.id, WEIGHT_MIN);

        RoleRenderer role = null;
        for (int i = 0; i < queue.Count; i++)
        {
            if (avatar.assetsPah == queue[i].AssetPath && queue[i].Cached)
            {
                role = queue[i];
                break;
            }
        }
        // On reuse, onLoaded runs before Create returns; on a load, it runs whenever
        // ResourceManager finishes.
        if (role != null && role.Cached)
        {
            role.Show();
            role.Cached = false;
            onLoaded(role);
        }
        else
        {
            ResourceManager.LoadCharacter(avatar.assetsPah, onLoaded);
        }
    }

    /// <summary>
    /// 【回收】
    /// 
    /// 回收资源，存储到池子中。
    /// 可以复用的类型优先，概率高。
    /// </summary>
    /// <param name="role"></param>
    /// <param name="avatar"></param>
    public void Recycle(RoleRenderer role, TableCustomerAvatar avatar)
    {
        if (avatar != null)
        {
            avatarWeights.AddOrModify(avatar.id, WEIGHT_MAX);
        }
        Recycle(role);
    }

    public void Recycle(RoleRenderer role)
    {
        if (role == null) return;
        // Find compares by reference, so a renderer is stored once however often it is recycled.
        if (queue.Find((RoleRenderer rr) => { return rr == role; }) == null)
        {
            queue.Add(role);
        }

        role.Cached = true;

        role.Reset();
        role.Hide();
    }
    
    /// <summary>
    /// Ids never seen before get WEIGHT_MAX. With ids {4, 7} weighted 1 and 99, sum is 100: rand 0
    /// picks 4, while rand 50 passes 4 (leaving 49) and picks 7. Empty input gives -1. avatarIds is
    /// enumerated twice, so it must yield the same sequence both times.
    /// </summary>
    public int RandomAvatar(IEnumerable<int> avatarIds)
    {
        int sum = 0;
        var enumerator = avatarIds.GetEnumerator();
        while (enumerator.MoveNext())
        {
            if (avatarWeights.ContainsKey(enumerator.Current))
            {
                sum += avatarWeights[enumerator.Current];
            }
            else
            {
                avatarWeights.Add(enumerator.Current, WEIGHT_MAX);
                sum += WEIGHT_MAX;
            }
        }

        int rand = UnityEngine.Random.Range(0, sum);
        int id = -1;
        enumerator = avatarIds.GetEnumerator();
        while (enumerator.MoveNext())
        {
            int weight = avatarWeights[enumerator.Current];
            if (rand < weight)
            {
                id = enumerator.Current;
                break;
            }
            else
            {
                rand -= weight;
            }
        }
        return id;
    }
}
