/*
 * On each BeginCook, drops food from the waiter's hands and charges a penalty for it. All scorched
 * foods are dropped; if none is scorched, the single food StackPeek returns is dropped instead.
 * The charge is added to level and session statistics, taken from the level coins, and shown as a
 * floating negative number. The method never holds output.
 */
using QUARINIX;
using System.Collections.Generic;
using UnityEngine;

public class MethodsGarbage : MethodsProto
{
    public MethodsGarbage(TableMethods methodsData, Content ct) : base(methodsData, ct)
    {

    }

    public override bool BeginCook(Waiter executer, Food food)
    {

        // With empty hands there is nothing to drop, so the request is refused.
        if (executer.foodList.Count <= 0)
        {
            return false;
        }

        int dropPrice = 0;

        var dropFoods = new List<Food>();

        // Walks backwards over the waiter's foods and collects every scorched one. The list is
        // only read here; all dropping happens at the end in one DropFood call.
        for (int i = executer.foodList.Count - 1; i >= 0; i--)
        {
            if (executer.foodList[i].Scorched)
            {
                var foodPunish = executer.foodList[i];
                dropFoods.Add(foodPunish);
                // Rounds half away from zero, so a score of 15 with ratio 0.5 gives 7.5, charged
                // as 8.
                var price = (int)System.Math.Round(foodPunish.GetScore() * Singleton<Globals>.Instance.V.dustbinPunishRatio, System.MidpointRounding.AwayFromZero);
                dropPrice += price;
                Debug.LogFormat("QA-DEBUG: drop food price {0}", price);
            }
        }

        if (dropFoods.Count == 0)
        {
            var foodPunish = executer.foodList.StackPeek();
            dropFoods.Add(foodPunish);
            var price = (int)System.Math.Round(foodPunish.GetScore() * Singleton<Globals>.Instance.V.dustbinPunishRatio, System.MidpointRounding.AwayFromZero);
            dropPrice += price;
            Debug.LogFormat("QA-DEBUG: drop food price {0}", price);
        }

        Debug.LogFormat("QA-DEBUG: drop food total price {0}", dropPrice);
        if (dropFoods.Count > 0)
        {
            var levelResult = LevelManager.Instance.GetGameBehaviour().GetLevelResult();
            levelResult.GabageFoodCount += dropFoods.Count;

            LevelManager.Instance.StatisticData.throwed_food_count += (dropFoods.Count);
            LevelManager.Instance.StatisticData.throw_money_total += (dropPrice);

            // Coins never go below zero: 5 coins and a charge of 8 leave 0, while
            // throw_money_total still records 8.
            levelResult.Coin = Mathf.Max(0, levelResult.Coin - dropPrice);
            var headLeftController = LevelManager.Instance.GetGameBehaviour().GetLevelHeadLeftController();
            if (headLeftController != null)
                headLeftController.OnProgressChanged(false);
            // The floating number appears over the content's check object when there is one, and
            // otherwise over the content.
            var pos = content.transform.position;
            if (content.check != null)
            {
                pos = content.check.transform.position;
            }
            Singleton<UIManager>.Instance.OpenLevelWindow("Level/Prefabs/add_font", (obj) =>
            {
                obj.transform.Reset();
                obj.transform.position = pos;
            }, -dropPrice);
        }
        executer.DropFood(dropFoods);
        
        content.StartWork();
        EventManager.Instance.Trigger<CookerResponse>().Data(content).Trigger();
        
        return true;
    }

    public override void OnCooking(float dt)
    {

    }

    public override void OnBurning(float dt)
    {

    }

    public override void CookingDone()
    {

    }

    public override void TakeOutput(Waiter executer)
    {

    }

    public override bool HaveOutput()
    {
        return false;
    }
}
