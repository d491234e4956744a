/*
 * Small data records shared by the map and store code, together with the fixed prop id table.
 * MapLevel converts between its two ids and a "map-level" string, and RewardProps rolls a reward
 * amount inside its configured range. PropsID looks up an id's log name through the props table.
 * The records marked Serializable can be filled by Unity's serializer; Props is a plain holder for
 * an id, an amount and a sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public class FoodIcon
{
    public string icon;
    public int partId;
}

[Serializable]
public class MapLevel
{
    public int mapId;
    public int levelId;

    public override string ToString()
    {
        // Produces "mapId-display", where the level part is whatever GameUtils.GetLevelDisplay
        // returns for levelId.
        return string.Format("{0}-{1}", mapId, GameUtils.GetLevelDisplay(levelId));
    }

    public static MapLevel Parse(string txt)
    {
        MapLevel level = new MapLevel();

        // Null or empty text returns a level with both ids left at 0.
        if (!string.IsNullOrEmpty(txt))
        {
            string[] ids = txt.Split('-');
            // Text without a dash splits into a single part and also leaves both ids at 0; parts
            // after the second are ignored.
            if (ids != null && ids.Length > 1)
            {
                // "3-12" parses to mapId 3 and levelId 12; a part that is not a number makes
                // TryParse write 0 into that field.
                int.TryParse(ids[0], out level.mapId);
                int.TryParse(ids[1], out level.levelId);
            }
        }

        return level;
    }
}

[Serializable]
public class RewardProps
{
    //奖励
    public int id;              //奖励道具id
    public int min;              //奖励下限
    public int max;             //奖励上限

    /// <summary>
    /// 随机产生奖励的数量
    /// </summary>
    public int RandomValue
    {
        get
        {
            // Unity's integer Range excludes its upper bound, so max + 1 makes max reachable: min
            // 5 and max 10 give a value from 5 to 10. Each read of the property rolls again.
            return UnityEngine.Random.Range(min, max + 1);
        }
    }
}

public class Props
{
    public int id;              //道具id
    public int amount;          //道具数量
    public Sprite sprite;       //道具图片
}

public static class PropsID
{
    public const int Diamond = 1;                       //钻石
    public const int Coin = 2;                          //金币
    public const int Energy = 3;                        //耐心buff
    public const int Exp = 4;                           //经验
    public const int InfiniteEnergy = 5;                //无限耐心

    public const int SuperCooker = 6;                   //厨神帽
    public const int DoubleCoins = 7;                   //双倍金币
    public const int InstanceCook = 8;                  //快速烹饪
    public const int FastFeet = 9;                      //迅速步伐
    public const int DiamondFood = 10;                  //付费食物
    public const int MoreCustomer = 11;                 //更多客人
    public const int MoreTime = 12;                     //延长时间
    public const int TryAgain = 13;                     //再试一次

    public const int Medal = 14;                        //金牌
    public const int Coupon = 15;                       //优惠券
    public const int Clothes = 16;
    public const int ClothesForever = 17;

    public const int EnergyBuff1 = 18;                   //耐心buff
    public const int EnergyBuff1_TS = 19;                //耐心buff时间

    public const int UnlimitedSuperCooker = 20;                //厨神帽不计次数
    public const int UnlimitedInstanceCook = 21;                 //快速烹饪不计次数
    public const int UnlimitedFastFeet = 22;                //迅速步伐不计次数

    // The same ids under the names the currency and buff code uses.
    public const int DIAMOND = Diamond;
    public const int COIN = Coin;
    public const int ENERGY = Energy;
    public const int ENERGY_UNLIMIT = InfiniteEnergy;
    public const int VIP_COUPON = Coupon;
    public const int CLOSET = Clothes;
    public const int HAIR = ClothesForever;
    public const int CLOSET_TIME_BUFF = EnergyBuff1;
    public const int BUFF_ADD_SPEED_TIMELIMIT = EnergyBuff1_TS;
    public const int ADD_COIN_TIME_BUFF = UnlimitedSuperCooker;
    public const int ADD_LEVEL_SPEED_TIME_BUFF = UnlimitedInstanceCook;
    public const int ADD_ENERGY = UnlimitedFastFeet;

    /// <summary>
    /// 获得日志中记录的装备名
    /// </summary>
    /// <param name="id">装备id</param>
    /// <returns>日志中记录的装备名</returns>
    public static string GetLogName(int id)
    {
        TableProps prop = TableManager.GetPropsByID(id);
        // Ids missing from the props table are logged as their number.
        if (prop == null)
        {
            return id.ToString();
        }
        else
        {
            return prop.logName;
        }
    }
}
