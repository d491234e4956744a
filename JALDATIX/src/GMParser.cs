/*
 * Interprets dot-separated GM code strings and applies their debug effects to game managers and
 * persisted storage. Parse splits the string on '.' and switches on the first segment. It then
 * either acts directly, passes the remaining segments to ParseTest, ParseSet or ParseClear, or
 * passes specific segments to ParseBox and ParseEnergy. A code whose first segment matches no case
 * has no effect. Numeric segments go through int.Parse or Convert, which throw on text that is not
 * a number.
 */
using System;
using System.Collections.Generic;
using JALDATIX.Challenge;
using JALDATIX.Delivery;
using JALDATIX.PlayerInfo;
using UnityEngine;

public static class GMParser
{
    public static void Parse(string content)
    {
        // For "box.left.120" this gives box, left and 120. An empty string gives one empty
        // segment, which matches no case.
        var subStr = content.Split('.');
        if (subStr.Length == 0)
        {
            return;
        }
        
        // ParseTest, ParseSet and ParseClear read commands[0] as their sub-command, so para has to
        // hold only the segments after the command word. subStr keeps every segment for the cases
        // that index it directly.
        var para = new List<string>(subStr);
        para.Dequeue();
        
        switch (subStr[0])
        {
            case "test":
                ParseTest(para);
                break;
            case "set":
                ParseSet(para);
                break;
            case "clear":
                ParseClear(para);
                break;
            // The box command takes an optional value: "box.ref" passes an empty value and
            // "box.left.120" passes 120. Any other segment count does nothing.
            case "box":
                if (subStr.Length == 3)
                {
                    ParseBox(subStr[1], subStr[2]);
                }
                else if (subStr.Length == 2)
                {
                    ParseBox(subStr[1], "");
                }

                break;
            // Unlike box, every count other than three passes null. "ener.clear" needs no value,
            // while "ener.infi" on its own hands Convert.ToInt32 a null, which yields 0.
            case "ener":
                if (subStr.Length == 3)
                {
                    ParseEnergy(subStr[1], subStr[2]);
                }
                else
                {
                    ParseEnergy(subStr[1], null);
                }

                break;
            case "link":
                FanpageRewardHelper.SendRewardKey(subStr[1]);
                break;
            case "clearac":
                Singleton<ActivityManager>.Instance.ClearAutoPopTime();
                break;
            case "clearStarter":
                var starterStorage = SingletonPersistent<StorageManager>.Instance.GetStorage().offer.starter;
                starterStorage.dt = 0;
                starterStorage.buy = 0;
                SingletonPersistent<StorageManager>.Instance.SetDirty();
                Singleton<FestivalManager>.Instance.ClearAutoPop(EnumOfferType.StarterPack);
                break;
            case "surveycp":
                LocalStorage.SetGlobalString(LocalStorageKey.SurveyProgress, "");
                SingletonPersistent<StorageManager>.Instance.GetStorage().survey.finishId = -1;
                break;
            case "clearname":
                SingletonPersistent<StorageManager>.Instance.GetStorage().basic.custName = "";
                Singleton<PlayerProfileManager>.Release();
                break;
            case "push":
                Singleton<NotificationManager>.Instance.GMSetNotification();
                break;            
            case "clpk":
                // Does nothing when no Challenge activity is registered; the same applies to pkwin
                // below.
                ActivityBase activity = Singleton<ActivityManager>.Instance.GetActivity(EnumActivityType.Challenge);
                if (null != activity)
                {
                    (activity as ActivityChallenge).GMClear();
                }
                break;
            case "pkwin":
                ActivityBase activity1 = Singleton<ActivityManager>.Instance.GetActivity(EnumActivityType.Challenge);
                if(null != activity1){
                    (activity1 as ActivityChallenge).GMWin();
                }
                break;
            case "clnews":
                Singleton<NewsManager>.Instance.ClearStorage();
                break;
            case "clworldchef":
                ActivityBase activity2 = Singleton<ActivityManager>.Instance.GetActivity(EnumActivityType.WorldChef);
                if(null != activity2){
                    (activity2 as ActivityWorldChef).Clear();
                }
                break;
            // For wcScore.N, a value that fails to parse leaves score at 0, and negative values
            // are clamped to 0, so "wcScore.-5" sets 0. Without exactly two segments, nothing
            // happens.
            case "wcScore":
                {
                    if(subStr.Length == 2){
                        int score = 0;
                        int.TryParse(subStr[1], out score);
                        ActivityBase activity3 = Singleton<ActivityManager>.Instance.GetActivity(EnumActivityType.WorldChef);
                        if(null != activity3){
                            score = Math.Max(0, score);
                            (activity3 as ActivityWorldChef).SetScore(score);
                        }
                    }

                    break;
                }
            // wcEnd.T passes the raw segment text to DebugSetEndTime. Because the code is split on
            // dots, T can never contain a dot.
            case "wcEnd":
                {
                    if(subStr.Length == 2){
                        string time = subStr[1];
                        ActivityBase activity4 = Singleton<ActivityManager>.Instance.GetActivity(EnumActivityType.WorldChef);
                        if(null != activity4){
                            activity4.ActivityTimeProprty.DebugSetEndTime(time);
                        }
                    }

                    break;
                }
            case "cldailystore":
            {
                // Clear runs before CheckAndRefresh, so the refresh check sees an emptied daily
                // store.
                Singleton<StoreManager>.Instance.GetStoreDaily().Clear();
                Singleton<StoreManager>.Instance.GetStoreDaily().CheckAndRefresh();
                break;
            }    
            case "changeToNextDay":{
                Singleton<DailyBonusManager>.Instance.changeToNextDay();
                break;
            }
        }
    }
    
    /// <summary>
    /// "left" shortens the active delivery so that only val seconds remain. It does this by moving
    /// the stored start time currGT earlier rather than by changing the item's waitHour.
    /// </summary>
    private static void ParseBox(string subCode, string val)
    {
        switch (subCode)
        {
            case "left":
            {
                // val is in seconds and is scaled to milliseconds, the unit that currGT and the
                // server time are handled in.
                var unSecond = Convert.ToInt64(val) * 1000;
                var deliveryStorage = SingletonPersistent<StorageManager>.Instance.GetStorage().delivery;

                // A negative currItemIdx means no delivery item is active, so nothing is
                // shortened.
                if (deliveryStorage.currItemIdx >= 0)
                {
                    var curItem = deliveryStorage.items[deliveryStorage.currItemIdx];
                    var curTime = TimeUtil.GetLocalDateTime(GameUtils.GetServerTimeInMilliSecond());
                    var enterTime = TimeUtil.GetLocalDateTime(deliveryStorage.currGT);
                                            
                    var timeSpan = curTime - enterTime;
                    float curWaitHour = (float)timeSpan.TotalHours;
                    // Each watched video counted in vCnt is treated as
                    // deliveryWatchVideoReduceHours already waited.
                    float addWaitHour = curItem.vCnt * Singleton<Globals>.Instance.V.deliveryWatchVideoReduceHours;
                    // Example: waitHour 4, 1 hour elapsed and one video at 1 hour each leaves 2
                    // hours, or 7,200,000 ms. With val 120, gt is 7,200,000 - 120,000 = 7,080,000,
                    // so currGT moves back by that amount and 120 s remain.
                    if (curWaitHour + addWaitHour < curItem.waitHour)
                    {
                        var gt = (long)(((curItem.waitHour - (curWaitHour + addWaitHour)) * 3600) * 1000) - unSecond;
                        // The start time only ever moves earlier: if the remaining wait is already
                        // at or below val seconds, gt is not positive and currGT is unchanged.
                        if (gt > 0)
                        {
                            deliveryStorage.currGT -= gt;
                        }   
                    }
                }
                break;
            }
            case "ref":
                Singleton<DeliveryManager>.Instance.InitNewData();
                break;
        }
    }

    private static void ParseEnergy(string subCode, string val)
    {
        switch (subCode)
        {
            case "infi":
                Singleton<EnergyManager>.Instance.SetEnergyUnlimit(Convert.ToInt32(val));
                break;
            case "clear":
                (Singleton<ActivityManager>.Instance.GetActivity(EnumActivityType.Energy) as ActivityDailyEnergy).Clear();
                break;
        }
    }

    /// <summary>
    /// commands[0] selects the test. The locale test reads an optional second segment as its on or
    /// off flag.
    /// </summary>
    private static void ParseTest(List<string> commands) {
        if(commands.Count == 0){
            return;
        }

        string subCommand = commands[0];
        switch(subCommand){
            case "share":
            {
                // Captures the WorldController's RectTransform; the callback encodes the texture
                // as JPG and caches it under the name screen.png.
                var rt = SingletonOnce<WorldController>.Instance.GetComponent<RectTransform>();
                ScreenShotUtility.GetScreenShotEx(rt, (tex) => {
                    Singleton<WWWCache>.Instance.SaveToCache("screen.png", tex.EncodeToJPG());
                });
                break;
            }
            case "locale":
            {                
                if(commands.Count > 1){
                    // When a flag is given, only the exact text "true" turns test mode on, so
                    // "test.locale.false" turns it off. With no flag, test mode turns on.
                    Singleton<LanguageManager>.Instance.isTest = commands[1] == "true";
                }else{
                    Singleton<LanguageManager>.Instance.isTest = true;
                }
                
                // The flag is written before the Login scene is requested, and all sound effects
                // and music are stopped after the request.
                SingletonPersistent<SceneMan>.Instance.ChangeNextScene(SceneMan.Scene.Login, null, null, LoginLoader.PreLoad);
                SingletonPersistent<SoundManager>.Instance.StopAllEffects();
                SingletonPersistent<SoundManager>.Instance.StopMusic(true);
                break;
            }
        }
    }

    private static void ParseSet(List<string> commands){
        if(commands.Count == 0){
            return;
        }

        string subCommand = commands[0];
        switch(subCommand){
            case "stable":
                {
                    // For set.stable.offset.N, N goes into TimeUtil.SecondsInGM and is also saved
                    // under KEY_GM_SECONDS. If N is missing, the case does nothing.
                    if(commands.Count > 2 && commands[1] == "offset"){
                        TimeUtil.SecondsInGM = int.Parse(commands[2]);
                        LocalStorage.SetInt(TimeUtil.KEY_GM_SECONDS, TimeUtil.SecondsInGM);
                    }
                    break;
                }
            case "reward":
                {
                    if(commands.Count > 1){
                        int vRewardId = int.Parse(commands[1]);
                        // set.reward.N and set.rewardpack.N show the reward only for ids above 0;
                        // an id of 0 or a negative id is ignored.
                        if(vRewardId > 0){
                            GameUtils.ShowReward(vRewardId, "GM");
                        }
                    }
                    break;
                }
            case "rewardpack":
                {
                    if(commands.Count > 1){
                        int vRewardPackId = int.Parse(commands[1]);
                        if(vRewardPackId > 0){
                            GameUtils.ShowRewardPack(vRewardPackId, "GM");
                        }
                    }
                    break;
                }
            case "activity":
                {
                    if(commands.Count > 1){
                        // set.activity.bonuslevel.N marks the first N levels done (p = 1) and the
                        // rest not done (p = 0). For example, N = 2 with 4 levels gives 1, 1, 0,
                        // 0; N of 0 or less resets every level. Without N, nothing changes.
                        if(commands[1] == "bonuslevel"){
                            int levelId = 0;
                            if(commands.Count > 2){
                                levelId = int.Parse(commands[2]);
                                var sbl = SingletonPersistent<StorageManager>.Instance.GetStorage().activity.bonusLevel;
                                for(int i = 0; i < sbl.lvs.Count; i++){
                                    sbl.lvs[i].p = (i < levelId) ? 1 : 0;
                                }
                            }
                        }
                    }
                    break;
                }
        }
    }
    /// <summary>
    /// Unless the command list is empty, the upload requests after the switch run for every clear
    /// code, including an unknown sub-command.
    /// </summary>
    private static void ParseClear(List<string> commands){
        if(commands.Count == 0){
            return;
        }

        string subCommand = commands[0];
        switch(subCommand){
            case "activity":
                {
                    if(commands.Count > 1){
                        if(commands[1] == "bonuslevel"){
                            // Replaces the whole bonus level record with a fresh StorageBonusLevel
                            // instead of resetting its entries.
                            SingletonPersistent<StorageManager>.Instance.GetStorage().activity.bonusLevel = new StorageBonusLevel();
                        }
                    }
                    break;
                }
            case "newupgrade":
                {
                    SingletonPersistent<StorageManager>.Instance.GetStorage().newUpgrade = new StorageNewUpgrade();
                    break;
                }
        }

        SingletonPersistent<StorageManager>.Instance.SetNextUploadWholeStorage();
        SingletonPersistent<StorageManager>.Instance.SetUploadImmediately();
    }
}
