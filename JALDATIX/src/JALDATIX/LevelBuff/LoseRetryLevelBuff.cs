/*
 * Adjusts level values with buffs. LevelBuffManager keeps the registered generators, each holding
 * a list of buffs, and sums or applies the buffs of a given type to a source value with a chosen
 * rounding. LoseRetryLevelBuffGenerator builds at most one buff for a level the player has already
 * failed. The buff is sized from the gap between the level goal and the first losing score, capped
 * by a configured limit and doubled after repeated losses. Its Init sets the unique flag that
 * RegisterGenerator reads, so Init must run before registering for a newer generator to replace an
 * older one of the same type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALDATIX.LevelBuff
{
    public class LevelBuffManager : Singleton<LevelBuffManager>
    {
        /// <summary>
        /// Null until the first registration, and set back to null when unregistering by type
        /// empties it; every reader checks for null.
        /// </summary>
        private List<LevelBuffGenerator> _buffGenerators;

        public void Release()
        {
            _buffGenerators = null;
            Singleton<LevelBuffManager>.Release();
        }

        public void RegisterGenerator(LevelBuffGenerator buffGen)
        {
            if (_buffGenerators == null)
            {
                _buffGenerators = new List<LevelBuffGenerator>();
            }

            // A unique generator replaces the first registered generator of the same concrete type
            // and keeps its position. Otherwise it is appended, so duplicates are allowed.
            if (buffGen.IsUnique)
            {
                for (int i = 0; i < _buffGenerators.Count; i++)
                {
                    if (_buffGenerators[i].GetType() == buffGen.GetType())
                    {
                        _buffGenerators[i] = buffGen;
                        return;
                    }
                }
            }
            
            _buffGenerators.Add(buffGen);
        }

        public void UnregisterGenerator(Type generatorType)
        {
            if (_buffGenerators != null)
            {
                // The loop walks backwards so RemoveAt does not shift entries not yet checked.
                // Every generator of exactly that type is removed, but subclasses are not.
                for (int i = _buffGenerators.Count - 1; i >= 0; i--)
                {
                    if (_buffGenerators[i].GetType() == generatorType)
                    {
                        _buffGenerators.RemoveAt(i);
                    }
                }

                if (_buffGenerators.Count == 0)
                {
                    _buffGenerators = null;
                }
            }
        }

        public float GetBuffRatio(Type generatorType)
        {
            if (_buffGenerators != null)
            {
                float ratio = 0;
                // Ratios of all buffs from every generator of exactly that type are added; for
                // example, buffs of 0.5 and 1.2 give 1.7, and the result is 0 when none are
                // registered.
                for (int i = _buffGenerators.Count - 1; i >= 0; i--)
                {
                    LevelBuffGenerator gen = _buffGenerators[i];
                    if (gen.GetType() == generatorType)
                    {
                        if (gen.Buffs != null)
                        {
                            foreach (LevelBuff buff in gen.Buffs)
                            {
                                ratio += buff.Ratio;
                            }
                        }
                    }
                }

                return ratio;
            }

            return 0;
        }

        /// <summary>
        /// Removes by reference and, unlike the type overload, leaves an emptied list in place
        /// rather than setting it to null.
        /// </summary>
        public void UnregisterGenerator(LevelBuffGenerator generator)
        {
            if (_buffGenerators != null)
            {
                for (int i = _buffGenerators.Count - 1; i >= 0; i--)
                {
                    if (_buffGenerators[i] == generator)
                    {
                        _buffGenerators.RemoveAt(i);
                    }
                }
            }
        }

        
        public enum PrecisionPattern
        {
            Round,
            Ceil,
            Floor
        }

        /// <summary>
        /// Adds up buff.GetBuffedValue(srcVal) for each matching buff across all generators and
        /// rounds the float sum once. With no matching buff the source value comes back unchanged.
        /// </summary>
        private int GetBuffedValue(LevelBuffType type, int srcVal, PrecisionPattern pattern = PrecisionPattern.Ceil)
        {
            if (_buffGenerators == null || _buffGenerators.Count == 0)
            {
                return srcVal;
            }

            float value = 0;
            bool isBuffed = false;
            foreach (var generator in _buffGenerators)
            {
                if (generator.Buffs != null)
                {
                    foreach (var buff in generator.Buffs)
                    {
                        if (buff.Type == type)
                        {
                            value += buff.GetBuffedValue(srcVal);
                            isBuffed = true;
                        }
                    }
                }
            }

            if (!isBuffed)
            {
                return srcVal;
            }

            // A sum of 12.3 gives 13 with Ceil, 12 with Floor and 12 with Round. Mathf.RoundToInt
            // sends halves to the even integer, so 12.5 gives 12.
            switch (pattern)
            {
                case PrecisionPattern.Ceil:
                    return Mathf.CeilToInt(value);
                case PrecisionPattern.Floor:
                    return Mathf.FloorToInt(value);
                case PrecisionPattern.Round:
                default:
                    return Mathf.RoundToInt(value);
            }
        }

        /// <summary>
        /// Coin and patience values round up through the default Ceil; the two time values below
        /// use Round.
        /// </summary>
        public int GetCoinBuffedValue(int srcVal)
        {
            return GetBuffedValue(LevelBuffType.Coin, srcVal);
        }

        public int GetPatienceBuffedValue(int srcVal)
        {
            return GetBuffedValue(LevelBuffType.Patience, srcVal);
        }

        public int GetDishMoreTimeBuffedValue(int srcVal)
        {
            return GetBuffedValue(LevelBuffType.DishMoreTime, srcVal, PrecisionPattern.Round);
        }

        public int GetLikeMoreTimeBuffedValue(int srcVal)
        {
            return GetBuffedValue(LevelBuffType.LikeMoreTime, srcVal, PrecisionPattern.Round);
        }
    }
    

    sealed class LoseRetryLevelBuffGenerator : LevelBuffGenerator
    {
        
        public override void Init(object obj)
        {
            // Set before the early returns, so a generator that ends up with no buffs still counts
            // as unique when registered.
            IsUnique = true;
            TableLevel level = obj as TableLevel;
            if (level == null)
            {
                return;
            }

            // only buff levels up to the configured limit
            if (level.id > Globals.Instance.V.loseRetryBuffLevelLimit)
            {
                return;
            }

            // DO NOT Buff level which we passed
            int limitLevelMapId = GameUtils.GetMapIdByLevelId(Globals.Instance.V.loseRetryBuffLevelLimit);
            StorageMap limitMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(limitLevelMapId);
            if (limitMap != null)
            {
                StorageLevel limitLevel = limitMap.GetLevel(Globals.Instance.V.loseRetryBuffLevelLimit);
                if (limitLevel != null && limitLevel.p == 1)
                {
                    return;
                }
            }

            // only buff levels which have been lost at least once
            StorageMap map = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(level.mapId);
            StorageLevel storageLevel = map.GetLevel(level.id);
            // Requires a stored record with a non-negative fls and more than one try; t - 1 below
            // counts the losses.
            if (storageLevel == null || storageLevel.fls < 0 || storageLevel.t <= 1)
            {
                return;
            }
            
            // A fresh list replaces any buffs from an earlier Init, and each path adds exactly one
            // buff.
            _buffs = new List<LevelBuff>();
            int firstLoseScore = storageLevel.fls;
            int loseCount = storageLevel.t - 1;
            // Mode 0 picks coin or patience by goal. Every other mode picks coin, dish time or
            // like time, and goal 1 always means coin.
            if (level.mode == 0)
            {
                //for normal level, for try:
                //1. coin reward, levels whose goal is to reach score
                if (level.goal == 1)
                {
                    float ratio = CalcRatio(level.goalValue, firstLoseScore, Globals.Instance.V.loseRetryCoinBuffRatioLimit, loseCount, CoinRatioFormula);
                    _buffs.Add(new LevelBuff(LevelBuffType.Coin, ratio));
                }
                //1. improve patience, levels who are not to reach score
                else
                {
                    float ratio = CalcRatio(level.goalValue, firstLoseScore, Globals.Instance.V.loseRetryPatienceBuffRatioLimit, loseCount, PatienceRatioFormula);
                    _buffs.Add(new LevelBuff(LevelBuffType.Patience, ratio));
                }

                return;
            }

            //for endless level, for try:
            //levels whose goal is to reach score
            if (level.goal == 1)
            {
                float ratio = CalcRatio(level.goalValue, firstLoseScore, Globals.Instance.V.loseRetryCoinBuffRatioLimit, loseCount, CoinRatioFormula);
                _buffs.Add(new LevelBuff(LevelBuffType.Coin, ratio));
            }
            //1. time reward if missing dish
            else if (level.goal == 2)
            {
                float ratio = CalcRatio(level.goalValue, firstLoseScore, Globals.Instance.V.loseRetryTimeBuffRatioLimit, loseCount, DishMoreTimeRatioFormula);
                _buffs.Add(new MoreTimeLevelBuff(LevelBuffType.DishMoreTime, ratio));
            }
            //1. improve patience, levels who are not to reach score
            else
            {
                float ratio = CalcRatio(level.goalValue, firstLoseScore, Globals.Instance.V.loseRetryTimeBuffRatioLimit, loseCount, LikeMoreTimeRatioFormula);
                _buffs.Add(new MoreTimeLevelBuff(LevelBuffType.LikeMoreTime, ratio));
            }
        }

        private float CalcRatio(int goalValue, int firstLoseScore, float ratioLimit, int loseCnt, Func<int, int, float> formula)
        {
            float value;
            // A first losing score of zero or less skips the formula and uses the full limit,
            // which also keeps CoinRatioFormula from dividing by zero.
            if (firstLoseScore <= 0)
            {
                value = ratioLimit;
            }
            else
            {
                value = formula(goalValue, firstLoseScore);
                value = value > ratioLimit ? ratioLimit : value;
            }
            // Doubling comes after the cap, so from the second loss on the result can reach twice
            // the limit. For example, a formula result of 1.45 under a limit of 1.2 becomes 1.2
            // and then 2.4.
            if (loseCnt >= 2)
            {
                value *= 2;
            }

            return value;
        }
        
        private float CoinRatioFormula(int goalValue, int score)
        {
            // For example, a goal of 1000 and a score of 800 give 1000 / 800 + 0.2 = 1.45.
            return goalValue / (float) score + 0.2f;
        }

        private float PatienceRatioFormula(int goalValue, int score)
        {
            // For example, a goal of 5 and a score of 3 give 1 + 2 * 0.25 = 1.5.
            return 1.0f + (goalValue - score) * 0.25f;
        }

        private float DishMoreTimeRatioFormula(int goalValue, int score)
        {
            // Half the shortfall is rounded away from zero and multiplied by 10, so a shortfall of
            // 3 gives 1.5, then 2, then 20.
            return (float) Math.Round((goalValue - score) * 0.5f, MidpointRounding.AwayFromZero) * 10;
        }

        private float LikeMoreTimeRatioFormula(int goalValue, int score)
        {
            // For example, a shortfall of 3 gives 30.
            return (goalValue - score) * 10;
        }
    }
    
}
