/*
 * Keeps one static list per table type for 47 row types and refills them all in one pass. Each of
 * the three loaders first empties the current lists through ClearTables. Then, for each table type
 * in a fixed order, it gets the type's base file name, passes that name through the caller's
 * mapping function, and stores whatever that type's LoadTable returns for the given source.
 * Readers use four accessor shapes per table: the live list, a bounds-checked index lookup, a
 * first-match lookup by id and a first-match lookup by predicate. GetTableList reports the base
 * names in the same order, and no instance is ever needed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TableManager{
    /// <summary>
    /// Any caller can set this property, but none of the loaders read it; each loader takes its
    /// source as a parameter instead.
    /// </summary>
    public static AssetBundle CommonTableBundle { get; set; }
    /// <summary>
    /// Reloads all 47 tables from an asset bundle. ClearTables runs first, so if a later step
    /// throws, the tables already reached hold fresh rows and the rest stay empty instead of
    /// keeping old data. Example: a null getAbTestSuffixFunc throws NullReferenceException on its
    /// first call, after clearing, which leaves every table empty.
    /// </summary>
    public static void LoadTables(AssetBundle bundle, System.Func<string, string> getAbTestSuffixFunc)
    {
        
        // Clearing acts on the list objects currently held, so a list obtained earlier from a
        // GetXList method is emptied in place. Whether it is refilled depends on whether LoadTable
        // hands back that same object.
        ClearTables();
        
        // Every line follows one pattern. GetInstanceFile gives the base name, getAbTestSuffixFunc
        // turns it into the name that is passed on, and the field is reassigned to LoadTable's
        // result. With an identity function, LoadTable receives the base name unchanged.
        g_ABGroups = TableABGroups.LoadTable(bundle, getAbTestSuffixFunc(TableABGroups.GetInstanceFile()));
        // The mapping function runs once per table, 47 times per load, each time just before that
        // table's LoadTable call, so it can return a different name for each table.
        g_Achievement = TableAchievement.LoadTable(bundle, getAbTestSuffixFunc(TableAchievement.GetInstanceFile()));
        // If LoadTable returns null, the field becomes null. The getters then return null, but the
        // next ClearTables call throws NullReferenceException on that field.
        g_Activity = TableActivity.LoadTable(bundle, getAbTestSuffixFunc(TableActivity.GetInstanceFile()));
        g_AdConfig = TableAdConfig.LoadTable(bundle, getAbTestSuffixFunc(TableAdConfig.GetInstanceFile()));
        g_Audio = TableAudio.LoadTable(bundle, getAbTestSuffixFunc(TableAudio.GetInstanceFile()));
        g_Avatar = TableAvatar.LoadTable(bundle, getAbTestSuffixFunc(TableAvatar.GetInstanceFile()));
        g_ChefLevel = TableChefLevel.LoadTable(bundle, getAbTestSuffixFunc(TableChefLevel.GetInstanceFile()));
        g_Combo = TableCombo.LoadTable(bundle, getAbTestSuffixFunc(TableCombo.GetInstanceFile()));
        g_ContactUsIssue = TableContactUsIssue.LoadTable(bundle, getAbTestSuffixFunc(TableContactUsIssue.GetInstanceFile()));
        g_Customer = TableCustomer.LoadTable(bundle, getAbTestSuffixFunc(TableCustomer.GetInstanceFile()));
        g_CustomerAvatar = TableCustomerAvatar.LoadTable(bundle, getAbTestSuffixFunc(TableCustomerAvatar.GetInstanceFile()));
        g_Delivery = TableDelivery.LoadTable(bundle, getAbTestSuffixFunc(TableDelivery.GetInstanceFile()));
        g_Entrance = TableEntrance.LoadTable(bundle, getAbTestSuffixFunc(TableEntrance.GetInstanceFile()));
        g_FakerAvatar = TableFakerAvatar.LoadTable(bundle, getAbTestSuffixFunc(TableFakerAvatar.GetInstanceFile()));
        g_Offer = TableOffer.LoadTable(bundle, getAbTestSuffixFunc(TableOffer.GetInstanceFile()));
        g_Globals = TableGlobals.LoadTable(bundle, getAbTestSuffixFunc(TableGlobals.GetInstanceFile()));
        g_Guide = TableGuide.LoadTable(bundle, getAbTestSuffixFunc(TableGuide.GetInstanceFile()));
        g_GuideStep = TableGuideStep.LoadTable(bundle, getAbTestSuffixFunc(TableGuideStep.GetInstanceFile()));
        g_Help = TableHelp.LoadTable(bundle, getAbTestSuffixFunc(TableHelp.GetInstanceFile()));
        g_HttpErrorCode = TableHttpErrorCode.LoadTable(bundle, getAbTestSuffixFunc(TableHttpErrorCode.GetInstanceFile()));
        g_Language = TableLanguage.LoadTable(bundle, getAbTestSuffixFunc(TableLanguage.GetInstanceFile()));
        g_LevelTarget = TableLevelTarget.LoadTable(bundle, getAbTestSuffixFunc(TableLevelTarget.GetInstanceFile()));
        g_Map = TableMap.LoadTable(bundle, getAbTestSuffixFunc(TableMap.GetInstanceFile()));
        g_PlayerName = TablePlayerName.LoadTable(bundle, getAbTestSuffixFunc(TablePlayerName.GetInstanceFile()));
        g_Promotion = TablePromotion.LoadTable(bundle, getAbTestSuffixFunc(TablePromotion.GetInstanceFile()));
        g_PropsShop = TablePropsShop.LoadTable(bundle, getAbTestSuffixFunc(TablePropsShop.GetInstanceFile()));
        g_Props = TableProps.LoadTable(bundle, getAbTestSuffixFunc(TableProps.GetInstanceFile()));
        g_Resources = TableResources.LoadTable(bundle, getAbTestSuffixFunc(TableResources.GetInstanceFile()));
        g_Reward = TableReward.LoadTable(bundle, getAbTestSuffixFunc(TableReward.GetInstanceFile()));
        g_RewardPack = TableRewardPack.LoadTable(bundle, getAbTestSuffixFunc(TableRewardPack.GetInstanceFile()));
        g_Rounds = TableRounds.LoadTable(bundle, getAbTestSuffixFunc(TableRounds.GetInstanceFile()));
        g_ChallengeMapBot = TableChallengeMapBot.LoadTable(bundle, getAbTestSuffixFunc(TableChallengeMapBot.GetInstanceFile()));
        g_ChallengeTask = TableChallengeTask.LoadTable(bundle, getAbTestSuffixFunc(TableChallengeTask.GetInstanceFile()));
        g_ChallengeBot = TableChallengeBot.LoadTable(bundle, getAbTestSuffixFunc(TableChallengeBot.GetInstanceFile()));
        g_Survey = TableSurvey.LoadTable(bundle, getAbTestSuffixFunc(TableSurvey.GetInstanceFile()));
        g_SurveyQuestion = TableSurveyQuestion.LoadTable(bundle, getAbTestSuffixFunc(TableSurveyQuestion.GetInstanceFile()));
        g_Shop = TableShop.LoadTable(bundle, getAbTestSuffixFunc(TableShop.GetInstanceFile()));
        g_Story = TableStory.LoadTable(bundle, getAbTestSuffixFunc(TableStory.GetInstanceFile()));
        g_Task = TableTask.LoadTable(bundle, getAbTestSuffixFunc(TableTask.GetInstanceFile()));
        g_TaskRule = TableTaskRule.LoadTable(bundle, getAbTestSuffixFunc(TableTaskRule.GetInstanceFile()));
        g_Waiter = TableWaiter.LoadTable(bundle, getAbTestSuffixFunc(TableWaiter.GetInstanceFile()));
        g_World = TableWorld.LoadTable(bundle, getAbTestSuffixFunc(TableWorld.GetInstanceFile()));
        g_WorldChef = TableWorldChef.LoadTable(bundle, getAbTestSuffixFunc(TableWorldChef.GetInstanceFile()));
        g_WorldChefReward = TableWorldChefReward.LoadTable(bundle, getAbTestSuffixFunc(TableWorldChefReward.GetInstanceFile()));
        g_WorldTask = TableWorldTask.LoadTable(bundle, getAbTestSuffixFunc(TableWorldTask.GetInstanceFile()));
        g_DailyStore = TableDailyStore.LoadTable(bundle, getAbTestSuffixFunc(TableDailyStore.GetInstanceFile()));
        // This is the last assignment of the bundle load, so DailyBonus is refreshed only when all
        // 46 earlier LoadTable calls return without throwing.
        g_DailyBonus = TableDailyBonus.LoadTable(bundle, getAbTestSuffixFunc(TableDailyBonus.GetInstanceFile()));
    }

    /// <summary>
    /// Runs the same clear-then-load sequence as the bundle overload, using each table type's
    /// string overload of LoadTable. filePath and the mapped name reach LoadTable as separate
    /// arguments, and this method does not combine them.
    /// </summary>
    public static void LoadTablesInEditor(string filePath, System.Func<string, string> getAbTestSuffixFunc)
    {
        // The lists are emptied before filePath is used, so if the first LoadTable call throws,
        // every table stays empty.
        ClearTables();
        
        // The same filePath goes to all 47 calls; only the mapped name differs from table to
        // table.
        g_ABGroups = TableABGroups.LoadTable(filePath, getAbTestSuffixFunc(TableABGroups.GetInstanceFile()));
        g_Achievement = TableAchievement.LoadTable(filePath, getAbTestSuffixFunc(TableAchievement.GetInstanceFile()));
        g_Activity = TableActivity.LoadTable(filePath, getAbTestSuffixFunc(TableActivity.GetInstanceFile()));
        g_AdConfig = TableAdConfig.LoadTable(filePath, getAbTestSuffixFunc(TableAdConfig.GetInstanceFile()));
        g_Audio = TableAudio.LoadTable(filePath, getAbTestSuffixFunc(TableAudio.GetInstanceFile()));
        g_Avatar = TableAvatar.LoadTable(filePath, getAbTestSuffixFunc(TableAvatar.GetInstanceFile()));
        g_ChefLevel = TableChefLevel.LoadTable(filePath, getAbTestSuffixFunc(TableChefLevel.GetInstanceFile()));
        g_Combo = TableCombo.LoadTable(filePath, getAbTestSuffixFunc(TableCombo.GetInstanceFile()));
        g_ContactUsIssue = TableContactUsIssue.LoadTable(filePath, getAbTestSuffixFunc(TableContactUsIssue.GetInstanceFile()));
        g_Customer = TableCustomer.LoadTable(filePath, getAbTestSuffixFunc(TableCustomer.GetInstanceFile()));
        g_CustomerAvatar = TableCustomerAvatar.LoadTable(filePath, getAbTestSuffixFunc(TableCustomerAvatar.GetInstanceFile()));
        g_Delivery = TableDelivery.LoadTable(filePath, getAbTestSuffixFunc(TableDelivery.GetInstanceFile()));
        g_Entrance = TableEntrance.LoadTable(filePath, getAbTestSuffixFunc(TableEntrance.GetInstanceFile()));
        g_FakerAvatar = TableFakerAvatar.LoadTable(filePath, getAbTestSuffixFunc(TableFakerAvatar.GetInstanceFile()));
        g_Offer = TableOffer.LoadTable(filePath, getAbTestSuffixFunc(TableOffer.GetInstanceFile()));
        g_Globals = TableGlobals.LoadTable(filePath, getAbTestSuffixFunc(TableGlobals.GetInstanceFile()));
        g_Guide = TableGuide.LoadTable(filePath, getAbTestSuffixFunc(TableGuide.GetInstanceFile()));
        g_GuideStep = TableGuideStep.LoadTable(filePath, getAbTestSuffixFunc(TableGuideStep.GetInstanceFile()));
        g_Help = TableHelp.LoadTable(filePath, getAbTestSuffixFunc(TableHelp.GetInstanceFile()));
        g_HttpErrorCode = TableHttpErrorCode.LoadTable(filePath, getAbTestSuffixFunc(TableHttpErrorCode.GetInstanceFile()));
        g_Language = TableLanguage.LoadTable(filePath, getAbTestSuffixFunc(TableLanguage.GetInstanceFile()));
        g_LevelTarget = TableLevelTarget.LoadTable(filePath, getAbTestSuffixFunc(TableLevelTarget.GetInstanceFile()));
        g_Map = TableMap.LoadTable(filePath, getAbTestSuffixFunc(TableMap.GetInstanceFile()));
        g_PlayerName = TablePlayerName.LoadTable(filePath, getAbTestSuffixFunc(TablePlayerName.GetInstanceFile()));
        g_Promotion = TablePromotion.LoadTable(filePath, getAbTestSuffixFunc(TablePromotion.GetInstanceFile()));
        g_PropsShop = TablePropsShop.LoadTable(filePath, getAbTestSuffixFunc(TablePropsShop.GetInstanceFile()));
        g_Props = TableProps.LoadTable(filePath, getAbTestSuffixFunc(TableProps.GetInstanceFile()));
        g_Resources = TableResources.LoadTable(filePath, getAbTestSuffixFunc(TableResources.GetInstanceFile()));
        g_Reward = TableReward.LoadTable(filePath, getAbTestSuffixFunc(TableReward.GetInstanceFile()));
        g_RewardPack = TableRewardPack.LoadTable(filePath, getAbTestSuffixFunc(TableRewardPack.GetInstanceFile()));
        g_Rounds = TableRounds.LoadTable(filePath, getAbTestSuffixFunc(TableRounds.GetInstanceFile()));
        g_ChallengeMapBot = TableChallengeMapBot.LoadTable(filePath, getAbTestSuffixFunc(TableChallengeMapBot.GetInstanceFile()));
        g_ChallengeTask = TableChallengeTask.LoadTable(filePath, getAbTestSuffixFunc(TableChallengeTask.GetInstanceFile()));
        g_ChallengeBot = TableChallengeBot.LoadTable(filePath, getAbTestSuffixFunc(TableChallengeBot.GetInstanceFile()));
        g_Survey = TableSurvey.LoadTable(filePath, getAbTestSuffixFunc(TableSurvey.GetInstanceFile()));
        g_SurveyQuestion = TableSurveyQuestion.LoadTable(filePath, getAbTestSuffixFunc(TableSurveyQuestion.GetInstanceFile()));
        g_Shop = TableShop.LoadTable(filePath, getAbTestSuffixFunc(TableShop.GetInstanceFile()));
        g_Story = TableStory.LoadTable(filePath, getAbTestSuffixFunc(TableStory.GetInstanceFile()));
        g_Task = TableTask.LoadTable(filePath, getAbTestSuffixFunc(TableTask.GetInstanceFile()));
        g_TaskRule = TableTaskRule.LoadTable(filePath, getAbTestSuffixFunc(TableTaskRule.GetInstanceFile()));
        g_Waiter = TableWaiter.LoadTable(filePath, getAbTestSuffixFunc(TableWaiter.GetInstanceFile()));
        g_World = TableWorld.LoadTable(filePath, getAbTestSuffixFunc(TableWorld.GetInstanceFile()));
        g_WorldChef = TableWorldChef.LoadTable(filePath, getAbTestSuffixFunc(TableWorldChef.GetInstanceFile()));
        g_WorldChefReward = TableWorldChefReward.LoadTable(filePath, getAbTestSuffixFunc(TableWorldChefReward.GetInstanceFile()));
        g_WorldTask = TableWorldTask.LoadTable(filePath, getAbTestSuffixFunc(TableWorldTask.GetInstanceFile()));
        g_DailyStore = TableDailyStore.LoadTable(filePath, getAbTestSuffixFunc(TableDailyStore.GetInstanceFile()));
        // This is the last of the path-based loads. Its position matches DailyBonus in the bundle
        // and dictionary loaders and in GetTableList, so the four sequences line up entry by
        // entry.
        g_DailyBonus = TableDailyBonus.LoadTable(filePath, getAbTestSuffixFunc(TableDailyBonus.GetInstanceFile()));
    }

    /// <summary>
    /// A third entry point, which takes its source as a string-to-string dictionary. Each table
    /// type's dictionary overload of LoadTable gets the whole dictionary plus its own mapped name,
    /// so one dictionary serves all 47 tables.
    /// </summary>
    public static void LoadTables(Dictionary<string, string> assets, System.Func<string, string> getAbTestSuffixFunc)
    {
        // Because every list is emptied before it is replaced, each field ends up holding exactly
        // what its LoadTable returned.
        ClearTables();
        
        // Names are mapped exactly as in the other two loaders, so a given getAbTestSuffixFunc
        // selects the same names whichever source is used.
        g_ABGroups = TableABGroups.LoadTable(assets, getAbTestSuffixFunc(TableABGroups.GetInstanceFile()));
        g_Achievement = TableAchievement.LoadTable(assets, getAbTestSuffixFunc(TableAchievement.GetInstanceFile()));
        g_Activity = TableActivity.LoadTable(assets, getAbTestSuffixFunc(TableActivity.GetInstanceFile()));
        g_AdConfig = TableAdConfig.LoadTable(assets, getAbTestSuffixFunc(TableAdConfig.GetInstanceFile()));
        g_Audio = TableAudio.LoadTable(assets, getAbTestSuffixFunc(TableAudio.GetInstanceFile()));
        g_Avatar = TableAvatar.LoadTable(assets, getAbTestSuffixFunc(TableAvatar.GetInstanceFile()));
        g_ChefLevel = TableChefLevel.LoadTable(assets, getAbTestSuffixFunc(TableChefLevel.GetInstanceFile()));
        g_Combo = TableCombo.LoadTable(assets, getAbTestSuffixFunc(TableCombo.GetInstanceFile()));
        g_ContactUsIssue = TableContactUsIssue.LoadTable(assets, getAbTestSuffixFunc(TableContactUsIssue.GetInstanceFile()));
        g_Customer = TableCustomer.LoadTable(assets, getAbTestSuffixFunc(TableCustomer.GetInstanceFile()));
        g_CustomerAvatar = TableCustomerAvatar.LoadTable(assets, getAbTestSuffixFunc(TableCustomerAvatar.GetInstanceFile()));
        g_Delivery = TableDelivery.LoadTable(assets, getAbTestSuffixFunc(TableDelivery.GetInstanceFile()));
        g_Entrance = TableEntrance.LoadTable(assets, getAbTestSuffixFunc(TableEntrance.GetInstanceFile()));
        g_FakerAvatar = TableFakerAvatar.LoadTable(assets, getAbTestSuffixFunc(TableFakerAvatar.GetInstanceFile()));
        g_Offer = TableOffer.LoadTable(assets, getAbTestSuffixFunc(TableOffer.GetInstanceFile()));
        g_Globals = TableGlobals.LoadTable(assets, getAbTestSuffixFunc(TableGlobals.GetInstanceFile()));
        g_Guide = TableGuide.LoadTable(assets, getAbTestSuffixFunc(TableGuide.GetInstanceFile()));
        g_GuideStep = TableGuideStep.LoadTable(assets, getAbTestSuffixFunc(TableGuideStep.GetInstanceFile()));
        g_Help = TableHelp.LoadTable(assets, getAbTestSuffixFunc(TableHelp.GetInstanceFile()));
        g_HttpErrorCode = TableHttpErrorCode.LoadTable(assets, getAbTestSuffixFunc(TableHttpErrorCode.GetInstanceFile()));
        g_Language = TableLanguage.LoadTable(assets, getAbTestSuffixFunc(TableLanguage.GetInstanceFile()));
        g_LevelTarget = TableLevelTarget.LoadTable(assets, getAbTestSuffixFunc(TableLevelTarget.GetInstanceFile()));
        g_Map = TableMap.LoadTable(assets, getAbTestSuffixFunc(TableMap.GetInstanceFile()));
        g_PlayerName = TablePlayerName.LoadTable(assets, getAbTestSuffixFunc(TablePlayerName.GetInstanceFile()));
        g_Promotion = TablePromotion.LoadTable(assets, getAbTestSuffixFunc(TablePromotion.GetInstanceFile()));
        g_PropsShop = TablePropsShop.LoadTable(assets, getAbTestSuffixFunc(TablePropsShop.GetInstanceFile()));
        g_Props = TableProps.LoadTable(assets, getAbTestSuffixFunc(TableProps.GetInstanceFile()));
        g_Resources = TableResources.LoadTable(assets, getAbTestSuffixFunc(TableResources.GetInstanceFile()));
        g_Reward = TableReward.LoadTable(assets, getAbTestSuffixFunc(TableReward.GetInstanceFile()));
        g_RewardPack = TableRewardPack.LoadTable(assets, getAbTestSuffixFunc(TableRewardPack.GetInstanceFile()));
        g_Rounds = TableRounds.LoadTable(assets, getAbTestSuffixFunc(TableRounds.GetInstanceFile()));
        g_ChallengeMapBot = TableChallengeMapBot.LoadTable(assets, getAbTestSuffixFunc(TableChallengeMapBot.GetInstanceFile()));
        g_ChallengeTask = TableChallengeTask.LoadTable(assets, getAbTestSuffixFunc(TableChallengeTask.GetInstanceFile()));
        g_ChallengeBot = TableChallengeBot.LoadTable(assets, getAbTestSuffixFunc(TableChallengeBot.GetInstanceFile()));
        g_Survey = TableSurvey.LoadTable(assets, getAbTestSuffixFunc(TableSurvey.GetInstanceFile()));
        g_SurveyQuestion = TableSurveyQuestion.LoadTable(assets, getAbTestSuffixFunc(TableSurveyQuestion.GetInstanceFile()));
        g_Shop = TableShop.LoadTable(assets, getAbTestSuffixFunc(TableShop.GetInstanceFile()));
        g_Story = TableStory.LoadTable(assets, getAbTestSuffixFunc(TableStory.GetInstanceFile()));
        g_Task = TableTask.LoadTable(assets, getAbTestSuffixFunc(TableTask.GetInstanceFile()));
        g_TaskRule = TableTaskRule.LoadTable(assets, getAbTestSuffixFunc(TableTaskRule.GetInstanceFile()));
        g_Waiter = TableWaiter.LoadTable(assets, getAbTestSuffixFunc(TableWaiter.GetInstanceFile()));
        g_World = TableWorld.LoadTable(assets, getAbTestSuffixFunc(TableWorld.GetInstanceFile()));
        g_WorldChef = TableWorldChef.LoadTable(assets, getAbTestSuffixFunc(TableWorldChef.GetInstanceFile()));
        g_WorldChefReward = TableWorldChefReward.LoadTable(assets, getAbTestSuffixFunc(TableWorldChefReward.GetInstanceFile()));
        g_WorldTask = TableWorldTask.LoadTable(assets, getAbTestSuffixFunc(TableWorldTask.GetInstanceFile()));
        g_DailyStore = TableDailyStore.LoadTable(assets, getAbTestSuffixFunc(TableDailyStore.GetInstanceFile()));
        // As in the other loaders, DailyBonus comes last and is refreshed only when all 46 earlier
        // calls return without throwing.
        g_DailyBonus = TableDailyBonus.LoadTable(assets, getAbTestSuffixFunc(TableDailyBonus.GetInstanceFile()));
    }
    
    /// <summary>
    /// Returns the 47 base names in load order. The names are not passed through any mapping
    /// function, so they are the names before any getAbTestSuffixFunc change. Duplicates are kept
    /// as they come.
    /// </summary>
    public static List<string> GetTableList()
    {
        // A fresh list is built on each call, so callers may sort or trim it without affecting any
        // stored table.
        var tablelist = new List<string>();
        tablelist.Add(TableABGroups.GetInstanceFile());
        tablelist.Add(TableAchievement.GetInstanceFile());
        tablelist.Add(TableActivity.GetInstanceFile());
        tablelist.Add(TableAdConfig.GetInstanceFile());
        tablelist.Add(TableAudio.GetInstanceFile());
        tablelist.Add(TableAvatar.GetInstanceFile());
        tablelist.Add(TableChefLevel.GetInstanceFile());
        tablelist.Add(TableCombo.GetInstanceFile());
        tablelist.Add(TableContactUsIssue.GetInstanceFile());
        tablelist.Add(TableCustomer.GetInstanceFile());
        tablelist.Add(TableCustomerAvatar.GetInstanceFile());
        tablelist.Add(TableDelivery.GetInstanceFile());
        tablelist.Add(TableEntrance.GetInstanceFile());
        tablelist.Add(TableFakerAvatar.GetInstanceFile());
        tablelist.Add(TableOffer.GetInstanceFile());
        tablelist.Add(TableGlobals.GetInstanceFile());
        tablelist.Add(TableGuide.GetInstanceFile());
        tablelist.Add(TableGuideStep.GetInstanceFile());
        tablelist.Add(TableHelp.GetInstanceFile());
        tablelist.Add(TableHttpErrorCode.GetInstanceFile());
        tablelist.Add(TableLanguage.GetInstanceFile());
        tablelist.Add(TableLevelTarget.GetInstanceFile());
        tablelist.Add(TableMap.GetInstanceFile());
        tablelist.Add(TablePlayerName.GetInstanceFile());
        tablelist.Add(TablePromotion.GetInstanceFile());
        tablelist.Add(TablePropsShop.GetInstanceFile());
        tablelist.Add(TableProps.GetInstanceFile());
        tablelist.Add(TableResources.GetInstanceFile());
        tablelist.Add(TableReward.GetInstanceFile());
        tablelist.Add(TableRewardPack.GetInstanceFile());
        tablelist.Add(TableRounds.GetInstanceFile());
        tablelist.Add(TableChallengeMapBot.GetInstanceFile());
        tablelist.Add(TableChallengeTask.GetInstanceFile());
        tablelist.Add(TableChallengeBot.GetInstanceFile());
        tablelist.Add(TableSurvey.GetInstanceFile());
        tablelist.Add(TableSurveyQuestion.GetInstanceFile());
        tablelist.Add(TableShop.GetInstanceFile());
        tablelist.Add(TableStory.GetInstanceFile());
        tablelist.Add(TableTask.GetInstanceFile());
        tablelist.Add(TableTaskRule.GetInstanceFile());
        tablelist.Add(TableWaiter.GetInstanceFile());
        tablelist.Add(TableWorld.GetInstanceFile());
        tablelist.Add(TableWorldChef.GetInstanceFile());
        tablelist.Add(TableWorldChefReward.GetInstanceFile());
        tablelist.Add(TableWorldTask.GetInstanceFile());
        tablelist.Add(TableDailyStore.GetInstanceFile());
        tablelist.Add(TableDailyBonus.GetInstanceFile());

        // Entry k names the table loaded by the k-th statement of each loader. For example, index
        // 0 is the ABGroups name and index 46 is the DailyBonus name.
        return tablelist;
    }
    /// <summary>
    /// Empties each table list in place instead of allocating new ones, so references handed out
    /// earlier see zero rows. It is private, and the three loaders are its only callers, each
    /// calling it as its first step.
    /// </summary>
    private static void ClearTables()
    {
        // A null field makes this throw NullReferenceException and skips the remaining clears. The
        // field initializers keep every field non-null until a LoadTable returns null.
        g_ABGroups.Clear();
        g_Achievement.Clear();
        g_Activity.Clear();
        g_AdConfig.Clear();
        g_Audio.Clear();
        g_Avatar.Clear();
        g_ChefLevel.Clear();
        g_Combo.Clear();
        g_ContactUsIssue.Clear();
        g_Customer.Clear();
        g_CustomerAvatar.Clear();
        g_Delivery.Clear();
        g_Entrance.Clear();
        g_FakerAvatar.Clear();
        g_Offer.Clear();
        g_Globals.Clear();
        g_Guide.Clear();
        g_GuideStep.Clear();
        g_Help.Clear();
        g_HttpErrorCode.Clear();
        g_Language.Clear();
        g_LevelTarget.Clear();
        g_Map.Clear();
        g_PlayerName.Clear();
        g_Promotion.Clear();
        g_PropsShop.Clear();
        g_Props.Clear();
        g_Resources.Clear();
        g_Reward.Clear();
        g_RewardPack.Clear();
        g_Rounds.Clear();
        g_ChallengeMapBot.Clear();
        g_ChallengeTask.Clear();
        g_ChallengeBot.Clear();
        g_Survey.Clear();
        g_SurveyQuestion.Clear();
        g_Shop.Clear();
        g_Story.Clear();
        g_Task.Clear();
        g_TaskRule.Clear();
        g_Waiter.Clear();
        g_World.Clear();
        g_WorldChef.Clear();
        g_WorldChefReward.Clear();
        g_WorldTask.Clear();
        g_DailyStore.Clear();
        // This is the last clear; after it, all 47 lists have Count 0 until the loader reassigns
        // them.
        g_DailyBonus.Clear();
    }

    /// <summary>
    /// Returns the stored list itself, not a copy. Rows a caller adds or removes change what every
    /// other accessor sees, and the next load empties this very object.
    /// </summary>
    public static System.Collections.Generic.List<TableABGroups> GetABGroupsList() {
        return g_ABGroups;
    }
    public static TableABGroups GetABGroupsByIndex(int idx) {
        // The null test comes first and && short-circuits, so Count is never read on a null list.
        // An idx below 0, or at or above Count, also yields null. With 4 rows, idx 3 gives the
        // last row and idx 4 gives null.
        if(g_ABGroups !=null && g_ABGroups.Count > idx && idx >=0) {
            return g_ABGroups[idx];
        }
        return null;
    }
    /// <summary>
    /// Does a linear scan through List.Find. It returns the first row in list order whose id equals
    /// the argument, or null when no row does or the list is null.
    /// </summary>
    public static TableABGroups GetABGroupsByID(int id)
    {
        TableABGroups result = null;
        if (g_ABGroups != null)
            result = g_ABGroups.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// Runs the same scan with a test supplied by the caller. The first row for which condition
    /// returns true wins, and later rows are not tested.
    /// </summary>
    public static TableABGroups GetABGroups(Predicate<TableABGroups> condition)
    {
        TableABGroups result = null;
        if (g_ABGroups != null)
            result = g_ABGroups.Find(condition);
        return result;
    }

    /// <summary>
    /// Before any load this is the empty list from the field initializer, so callers get Count 0
    /// rather than null.
    /// </summary>
    public static System.Collections.Generic.List<TableAchievement> GetAchievementList() {
        return g_Achievement;
    }
    /// <summary>
    /// Range check example: with Count 10, idx 0 through 9 are accepted, while idx -1 and idx 10
    /// both fall through to null.
    /// </summary>
    public static TableAchievement GetAchievementByIndex(int idx) {
        if(g_Achievement !=null && g_Achievement.Count > idx && idx >=0) {
            return g_Achievement[idx];
        }
        return null;
    }
    /// <summary>
    /// Duplicate ids are not rejected anywhere here. With two rows sharing id 7, the one earlier in
    /// the list is the one returned.
    /// </summary>
    public static TableAchievement GetAchievementByID(int id)
    {
        TableAchievement result = null;
        if (g_Achievement != null)
            result = g_Achievement.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// Null here means either that no row matched or that the list field is null; the result alone
    /// does not tell the two apart.
    /// </summary>
    public static TableAchievement GetAchievement(Predicate<TableAchievement> condition)
    {
        TableAchievement result = null;
        if (g_Achievement != null)
            result = g_Achievement.Find(condition);
        return result;
    }

    /// <summary>
    /// Returns the field as it is at call time. After a reload the field may point to a different
    /// list, while a reference kept from before has already been emptied by ClearTables.
    /// </summary>
    public static System.Collections.Generic.List<TableActivity> GetActivityList() {
        return g_Activity;
    }
    /// <summary>
    /// Positions follow load order, so the row at a given index can change after any reload.
    /// </summary>
    public static TableActivity GetActivityByIndex(int idx) {
        if(g_Activity !=null && g_Activity.Count > idx && idx >=0) {
            return g_Activity[idx];
        }
        return null;
    }
    /// <summary>
    /// A null element in the list makes the lambda throw NullReferenceException when it reads
    /// table.id, because the lambda does not test for null.
    /// </summary>
    public static TableActivity GetActivityByID(int id)
    {
        TableActivity result = null;
        if (g_Activity != null)
            result = g_Activity.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// An exception thrown by condition propagates out of Find to the caller; nothing here catches
    /// it.
    /// </summary>
    public static TableActivity GetActivity(Predicate<TableActivity> condition)
    {
        TableActivity result = null;
        if (g_Activity != null)
            result = g_Activity.Find(condition);
        return result;
    }

    /// <summary>
    /// Sorting or filtering the returned list in place reorders the shared table, which changes
    /// what GetAdConfigByIndex returns for each index.
    /// </summary>
    public static System.Collections.Generic.List<TableAdConfig> GetAdConfigList() {
        return g_AdConfig;
    }
    /// <summary>
    /// idx = int.MaxValue causes no overflow, because it is only compared and never used in
    /// arithmetic; it returns null.
    /// </summary>
    public static TableAdConfig GetAdConfigByIndex(int idx) {
        if(g_AdConfig !=null && g_AdConfig.Count > idx && idx >=0) {
            return g_AdConfig[idx];
        }
        return null;
    }
    /// <summary>
    /// Cost grows with the table. With 300 rows, a missing id costs up to 300 comparisons, and
    /// looking up 300 ids this way can cost up to 90,000.
    /// </summary>
    public static TableAdConfig GetAdConfigByID(int id)
    {
        TableAdConfig result = null;
        if (g_AdConfig != null)
            result = g_AdConfig.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// The condition may be a lambda that captures the caller's locals, and it sees the rows in
    /// stored order.
    /// </summary>
    public static TableAdConfig GetAdConfig(Predicate<TableAdConfig> condition)
    {
        TableAdConfig result = null;
        if (g_AdConfig != null)
            result = g_AdConfig.Find(condition);
        return result;
    }

    /// <summary>
    /// The field is private, so callers cannot reassign it, but they can change the list's contents
    /// through this reference.
    /// </summary>
    public static System.Collections.Generic.List<TableAudio> GetAudioList() {
        return g_Audio;
    }
    /// <summary>
    /// Returns the element directly and does not check it for null, so a null entry stored at that
    /// position comes back as null too.
    /// </summary>
    public static TableAudio GetAudioByIndex(int idx) {
        if(g_Audio !=null && g_Audio.Count > idx && idx >=0) {
            return g_Audio[idx];
        }
        return null;
    }
    /// <summary>
    /// Found rows are the stored objects. Changing a field on the returned row changes it for every
    /// later lookup until the next load.
    /// </summary>
    public static TableAudio GetAudioByID(int id)
    {
        TableAudio result = null;
        if (g_Audio != null)
            result = g_Audio.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// The condition may test any field, but only one row comes back; FindAll on GetAudioList
    /// returns all matches.
    /// </summary>
    public static TableAudio GetAudio(Predicate<TableAudio> condition)
    {
        TableAudio result = null;
        if (g_Audio != null)
            result = g_Audio.Find(condition);
        return result;
    }

    /// <summary>
    /// Count of the returned list is 0 after ClearTables until the loader reassigns the field. It
    /// stays 0 when a load throws before reaching Avatar.
    /// </summary>
    public static System.Collections.Generic.List<TableAvatar> GetAvatarList() {
        return g_Avatar;
    }
    /// <summary>
    /// With Count 0, every idx fails the Count &gt; idx test, so an empty table always yields null.
    /// </summary>
    public static TableAvatar GetAvatarByIndex(int idx) {
        if(g_Avatar !=null && g_Avatar.Count > idx && idx >=0) {
            return g_Avatar[idx];
        }
        return null;
    }
    /// <summary>
    /// The lambda captures id, so each call allocates a closure before it scans.
    /// </summary>
    public static TableAvatar GetAvatarByID(int id)
    {
        TableAvatar result = null;
        if (g_Avatar != null)
            result = g_Avatar.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// Find returns default(T) when nothing matches, which is null for this class type.
    /// </summary>
    public static TableAvatar GetAvatar(Predicate<TableAvatar> condition)
    {
        TableAvatar result = null;
        if (g_Avatar != null)
            result = g_Avatar.Find(condition);
        return result;
    }

    /// <summary>
    /// Rows that must outlive a reload have to be copied, for example with new
    /// List&lt;TableChefLevel&gt;(GetChefLevelList()), because ClearTables empties this object.
    /// </summary>
    public static System.Collections.Generic.List<TableChefLevel> GetChefLevelList() {
        return g_ChefLevel;
    }
    /// <summary>
    /// Negative indexes are rejected by idx &gt;= 0 even though Count &gt; idx would let them pass;
    /// for example, Count 5 with idx -2 gives null.
    /// </summary>
    public static TableChefLevel GetChefLevelByIndex(int idx) {
        if(g_ChefLevel !=null && g_ChefLevel.Count > idx && idx >=0) {
            return g_ChefLevel[idx];
        }
        return null;
    }
    /// <summary>
    /// A row with id 0 is found like any other row; only a null result signals that nothing was
    /// found.
    /// </summary>
    public static TableChefLevel GetChefLevelByID(int id)
    {
        TableChefLevel result = null;
        if (g_ChefLevel != null)
            result = g_ChefLevel.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// The scan runs from index 0 upward, so among several matches the lowest index wins.
    /// </summary>
    public static TableChefLevel GetChefLevel(Predicate<TableChefLevel> condition)
    {
        TableChefLevel result = null;
        if (g_ChefLevel != null)
            result = g_ChefLevel.Find(condition);
        return result;
    }

    /// <summary>
    /// Returns the shared list. A row appended through it becomes visible to GetComboByID until the
    /// next load replaces or empties the list.
    /// </summary>
    public static System.Collections.Generic.List<TableCombo> GetComboList() {
        return g_Combo;
    }
    /// <summary>
    /// Example: with Count 2, idx 0 and 1 return rows and idx 2 returns null, with no exception
    /// thrown.
    /// </summary>
    public static TableCombo GetComboByIndex(int idx) {
        if(g_Combo !=null && g_Combo.Count > idx && idx >=0) {
            return g_Combo[idx];
        }
        return null;
    }
    /// <summary>
    /// Returns null instead of throwing when the id is absent, so callers must test the result
    /// before reading from it.
    /// </summary>
    public static TableCombo GetComboByID(int id)
    {
        TableCombo result = null;
        if (g_Combo != null)
            result = g_Combo.Find(table => table.id == id);
        return result;
    }
    public static TableCombo GetCombo(Predicate<TableCombo> condition)
    {
        TableCombo result = null;
        if (g_Combo != null)
            result = g_Combo.Find(condition);
        return result;
    }

    /// <summary>
    /// This is null only if a loader stored a null result from LoadTable; otherwise it is at least
    /// an empty list.
    /// </summary>
    public static System.Collections.Generic.List<TableContactUsIssue> GetContactUsIssueList() {
        return g_ContactUsIssue;
    }
    /// <summary>
    /// Bounds are checked on every call against the current Count, so the same idx can succeed
    /// before a load and fail after it.
    /// </summary>
    public static TableContactUsIssue GetContactUsIssueByIndex(int idx) {
        if(g_ContactUsIssue !=null && g_ContactUsIssue.Count > idx && idx >=0) {
            return g_ContactUsIssue[idx];
        }
        return null;
    }
    /// <summary>
    /// Matches on id equality only; any other column needs GetContactUsIssue with a predicate.
    /// </summary>
    public static TableContactUsIssue GetContactUsIssueByID(int id)
    {
        TableContactUsIssue result = null;
        if (g_ContactUsIssue != null)
            result = g_ContactUsIssue.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// The condition is called once per row, up to and including the first match; with a match at
    /// index 3, it runs 4 times.
    /// </summary>
    public static TableContactUsIssue GetContactUsIssue(Predicate<TableContactUsIssue> condition)
    {
        TableContactUsIssue result = null;
        if (g_ContactUsIssue != null)
            result = g_ContactUsIssue.Find(condition);
        return result;
    }

    /// <summary>
    /// Enumerating this list with foreach while code inside the loop triggers a reload throws
    /// InvalidOperationException, because ClearTables changes this same object.
    /// </summary>
    public static System.Collections.Generic.List<TableCustomer> GetCustomerList() {
        return g_Customer;
    }
    /// <summary>
    /// Index lookup takes constant time, unlike the id and predicate lookups, which scan the list.
    /// </summary>
    public static TableCustomer GetCustomerByIndex(int idx) {
        if(g_Customer !=null && g_Customer.Count > idx && idx >=0) {
            return g_Customer[idx];
        }
        return null;
    }
    /// <summary>
    /// A lookup can take up to Count comparisons: with 50 rows and an absent id, all 50 are checked
    /// before null is returned.
    /// </summary>
    public static TableCustomer GetCustomerByID(int id)
    {
        TableCustomer result = null;
        if (g_Customer != null)
            result = g_Customer.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// Returns a single row; FindAll on GetCustomerList returns every matching row.
    /// </summary>
    public static TableCustomer GetCustomer(Predicate<TableCustomer> condition)
    {
        TableCustomer result = null;
        if (g_Customer != null)
            result = g_Customer.Find(condition);
        return result;
    }

    /// <summary>
    /// The list handed out is the one ClearTables empties, so its contents do not carry over across
    /// a reload.
    /// </summary>
    public static System.Collections.Generic.List<TableCustomerAvatar> GetCustomerAvatarList() {
        return g_CustomerAvatar;
    }
    /// <summary>
    /// When g_CustomerAvatar is null, the first operand stops the evaluation and null is returned.
    /// </summary>
    public static TableCustomerAvatar GetCustomerAvatarByIndex(int idx) {
        if(g_CustomerAvatar !=null && g_CustomerAvatar.Count > idx && idx >=0) {
            return g_CustomerAvatar[idx];
        }
        return null;
    }
    /// <summary>
    /// When two rows share an id, the second cannot be reached through this method but can still be
    /// reached by index or by predicate.
    /// </summary>
    public static TableCustomerAvatar GetCustomerAvatarByID(int id)
    {
        TableCustomerAvatar result = null;
        if (g_CustomerAvatar != null)
            result = g_CustomerAvatar.Find(table => table.id == id);
        return result;
    }
    public static TableCustomerAvatar GetCustomerAvatar(Predicate<TableCustomerAvatar> condition)
    {
        TableCustomerAvatar result = null;
        if (g_CustomerAvatar != null)
            result = g_CustomerAvatar.Find(condition);
        return result;
    }

    /// <summary>
    /// This is a live reference, so a Count read from it changes when a load runs.
    /// </summary>
    public static System.Collections.Generic.List<TableDelivery> GetDeliveryList() {
        return g_Delivery;
    }
    /// <summary>
    /// Boundary case: idx equal to Count fails Count &gt; idx, and Count - 1 is the last valid
    /// position.
    /// </summary>
    public static TableDelivery GetDeliveryByIndex(int idx) {
        if(g_Delivery !=null && g_Delivery.Count > idx && idx >=0) {
            return g_Delivery[idx];
        }
        return null;
    }
    /// <summary>
    /// The lambda compares table.id with id using ==, so the row type's id must be comparable with
    /// an int.
    /// </summary>
    public static TableDelivery GetDeliveryByID(int id)
    {
        TableDelivery result = null;
        if (g_Delivery != null)
            result = g_Delivery.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// A null condition with a non-null list makes List.Find throw ArgumentNullException to the
    /// caller.
    /// </summary>
    public static TableDelivery GetDelivery(Predicate<TableDelivery> condition)
    {
        TableDelivery result = null;
        if (g_Delivery != null)
            result = g_Delivery.Find(condition);
        return result;
    }

    /// <summary>
    /// The list is empty, not null, when LoadTable returned an empty list for this table.
    /// </summary>
    public static System.Collections.Generic.List<TableEntrance> GetEntranceList() {
        return g_Entrance;
    }
    /// <summary>
    /// Returns null for out-of-range input instead of the ArgumentOutOfRangeException that direct
    /// list indexing would throw.
    /// </summary>
    public static TableEntrance GetEntranceByIndex(int idx) {
        if(g_Entrance !=null && g_Entrance.Count > idx && idx >=0) {
            return g_Entrance[idx];
        }
        return null;
    }
    /// <summary>
    /// Searches only this table; an equal id value in another table has no bearing on the result.
    /// </summary>
    public static TableEntrance GetEntranceByID(int id)
    {
        TableEntrance result = null;
        if (g_Entrance != null)
            result = g_Entrance.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// The predicate receives each stored row object itself, so any change it makes to a row
    /// persists in the shared table.
    /// </summary>
    public static TableEntrance GetEntrance(Predicate<TableEntrance> condition)
    {
        TableEntrance result = null;
        if (g_Entrance != null)
            result = g_Entrance.Find(condition);
        return result;
    }

    public static System.Collections.Generic.List<TableFakerAvatar> GetFakerAvatarList() {
        return g_FakerAvatar;
    }
    /// <summary>
    /// Example: with Count 7, idx 6 returns the seventh row and idx 7 returns null.
    /// </summary>
    public static TableFakerAvatar GetFakerAvatarByIndex(int idx) {
        if(g_FakerAvatar !=null && g_FakerAvatar.Count > idx && idx >=0) {
            return g_FakerAvatar[idx];
        }
        return null;
    }
    /// <summary>
    /// With an empty list, Find tests nothing and returns null at once.
    /// </summary>
    public static TableFakerAvatar GetFakerAvatarByID(int id)
    {
        TableFakerAvatar result = null;
        if (g_FakerAvatar != null)
            result = g_FakerAvatar.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// An exception from condition aborts the scan and propagates, so rows after the failing one
    /// are never examined.
    /// </summary>
    public static TableFakerAvatar GetFakerAvatar(Predicate<TableFakerAvatar> condition)
    {
        TableFakerAvatar result = null;
        if (g_FakerAvatar != null)
            result = g_FakerAvatar.Find(condition);
        return result;
    }

    /// <summary>
    /// A caller that fetched this list before a reload still holds the old object, which
    /// ClearTables has emptied.
    /// </summary>
    public static System.Collections.Generic.List<TableOffer> GetOfferList() {
        return g_Offer;
    }
    /// <summary>
    /// A null element stored in the list comes back as null, which looks the same as an
    /// out-of-range idx.
    /// </summary>
    public static TableOffer GetOfferByIndex(int idx) {
        if(g_Offer !=null && g_Offer.Count > idx && idx >=0) {
            return g_Offer[idx];
        }
        return null;
    }
    /// <summary>
    /// Which row wins depends on list order, and that order is whatever LoadTable produced.
    /// </summary>
    public static TableOffer GetOfferByID(int id)
    {
        TableOffer result = null;
        if (g_Offer != null)
            result = g_Offer.Find(table => table.id == id);
        return result;
    }
    public static TableOffer GetOffer(Predicate<TableOffer> condition)
    {
        TableOffer result = null;
        if (g_Offer != null)
            result = g_Offer.Find(condition);
        return result;
    }

    /// <summary>
    /// Rows can also be reached by position: with a one-row table, GetGlobalsByIndex(0) returns
    /// that row and any other idx gives null.
    /// </summary>
    public static System.Collections.Generic.List<TableGlobals> GetGlobalsList() {
        return g_Globals;
    }
    public static TableGlobals GetGlobalsByIndex(int idx) {
        if(g_Globals !=null && g_Globals.Count > idx && idx >=0) {
            return g_Globals[idx];
        }
        return null;
    }
    /// <summary>
    /// Cost is linear in Count, so each call scans the table again; callers that look rows up often
    /// pay for every scan.
    /// </summary>
    public static TableGlobals GetGlobalsByID(int id)
    {
        TableGlobals result = null;
        if (g_Globals != null)
            result = g_Globals.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// A null list returns null without calling condition, so a predicate with side effects may not
    /// run at all.
    /// </summary>
    public static TableGlobals GetGlobals(Predicate<TableGlobals> condition)
    {
        TableGlobals result = null;
        if (g_Globals != null)
            result = g_Globals.Find(condition);
        return result;
    }

    /// <summary>
    /// Read-only use is up to the callers; nothing stops Add or Remove on this reference.
    /// </summary>
    public static System.Collections.Generic.List<TableGuide> GetGuideList() {
        return g_Guide;
    }
    /// <summary>
    /// The checks ignore content, so an index in range returns whatever sits at that position.
    /// </summary>
    public static TableGuide GetGuideByIndex(int idx) {
        if(g_Guide !=null && g_Guide.Count > idx && idx >=0) {
            return g_Guide[idx];
        }
        return null;
    }
    /// <summary>
    /// Example: with rows whose ids are 10, 20 and 20, GetGuideByID(20) returns the row at index 1
    /// and GetGuideByID(30) returns null.
    /// </summary>
    public static TableGuide GetGuideByID(int id)
    {
        TableGuide result = null;
        if (g_Guide != null)
            result = g_Guide.Find(table => table.id == id);
        return result;
    }
    public static TableGuide GetGuide(Predicate<TableGuide> condition)
    {
        TableGuide result = null;
        if (g_Guide != null)
            result = g_Guide.Find(condition);
        return result;
    }

    /// <summary>
    /// Any ordering of these rows is just the stored list order; this getter neither sorts nor
    /// filters.
    /// </summary>
    public static System.Collections.Generic.List<TableGuideStep> GetGuideStepList() {
        return g_GuideStep;
    }
    /// <summary>
    /// Example: idx -1 is rejected by idx &gt;= 0 even when the table holds rows.
    /// </summary>
    public static TableGuideStep GetGuideStepByIndex(int idx) {
        if(g_GuideStep !=null && g_GuideStep.Count > idx && idx >=0) {
            return g_GuideStep[idx];
        }
        return null;
    }
    /// <summary>
    /// Returns the first id match; a later row with the same id is never reached here.
    /// </summary>
    public static TableGuideStep GetGuideStepByID(int id)
    {
        TableGuideStep result = null;
        if (g_GuideStep != null)
            result = g_GuideStep.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// A predicate that compares some other field to a captured value follows the same first-match
    /// rule.
    /// </summary>
    public static TableGuideStep GetGuideStep(Predicate<TableGuideStep> condition)
    {
        TableGuideStep result = null;
        if (g_GuideStep != null)
            result = g_GuideStep.Find(condition);
        return result;
    }

    /// <summary>
    /// After a load that threw before reaching Help, this returns the emptied list with Count 0.
    /// </summary>
    public static System.Collections.Generic.List<TableHelp> GetHelpList() {
        return g_Help;
    }
    /// <summary>
    /// Returns the stored row object itself, not a copy.
    /// </summary>
    public static TableHelp GetHelpByIndex(int idx) {
        if(g_Help !=null && g_Help.Count > idx && idx >=0) {
            return g_Help[idx];
        }
        return null;
    }
    /// <summary>
    /// A null result can also come from a loaded table that simply has no row with that id.
    /// </summary>
    public static TableHelp GetHelpByID(int id)
    {
        TableHelp result = null;
        if (g_Help != null)
            result = g_Help.Find(table => table.id == id);
        return result;
    }
    public static TableHelp GetHelp(Predicate<TableHelp> condition)
    {
        TableHelp result = null;
        if (g_Help != null)
            result = g_Help.Find(condition);
        return result;
    }

    public static System.Collections.Generic.List<TableHttpErrorCode> GetHttpErrorCodeList() {
        return g_HttpErrorCode;
    }
    /// <summary>
    /// Example: with Count 12, idx 12 gives null and idx 11 gives the last row.
    /// </summary>
    public static TableHttpErrorCode GetHttpErrorCodeByIndex(int idx) {
        if(g_HttpErrorCode !=null && g_HttpErrorCode.Count > idx && idx >=0) {
            return g_HttpErrorCode[idx];
        }
        return null;
    }
    /// <summary>
    /// The argument is compared with each row's id field, not with its position, so id 3 need not
    /// sit at index 3.
    /// </summary>
    public static TableHttpErrorCode GetHttpErrorCodeByID(int id)
    {
        TableHttpErrorCode result = null;
        if (g_HttpErrorCode != null)
            result = g_HttpErrorCode.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// Find checks rows in index order and calls condition up to Count times.
    /// </summary>
    public static TableHttpErrorCode GetHttpErrorCode(Predicate<TableHttpErrorCode> condition)
    {
        TableHttpErrorCode result = null;
        if (g_HttpErrorCode != null)
            result = g_HttpErrorCode.Find(condition);
        return result;
    }

    /// <summary>
    /// Calls between two loads get the same object, so two callers comparing references see them as
    /// equal.
    /// </summary>
    public static System.Collections.Generic.List<TableLanguage> GetLanguageList() {
        return g_Language;
    }
    public static TableLanguage GetLanguageByIndex(int idx) {
        if(g_Language !=null && g_Language.Count > idx && idx >=0) {
            return g_Language[idx];
        }
        return null;
    }
    /// <summary>
    /// An absent id costs a full scan of Count rows before null comes back.
    /// </summary>
    public static TableLanguage GetLanguageByID(int id)
    {
        TableLanguage result = null;
        if (g_Language != null)
            result = g_Language.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// A predicate that always returns true yields the row at index 0, or null for an empty table.
    /// </summary>
    public static TableLanguage GetLanguage(Predicate<TableLanguage> condition)
    {
        TableLanguage result = null;
        if (g_Language != null)
            result = g_Language.Find(condition);
        return result;
    }

    /// <summary>
    /// Changes made through the returned list bypass the loaders and last only until the next
    /// ClearTables.
    /// </summary>
    public static System.Collections.Generic.List<TableLevelTarget> GetLevelTargetList() {
        return g_LevelTarget;
    }
    /// <summary>
    /// The range test uses Count at call time, so while a load has this table emptied, every idx
    /// returns null.
    /// </summary>
    public static TableLevelTarget GetLevelTargetByIndex(int idx) {
        if(g_LevelTarget !=null && g_LevelTarget.Count > idx && idx >=0) {
            return g_LevelTarget[idx];
        }
        return null;
    }
    /// <summary>
    /// Example: with ids 1, 2 and 3 stored at indexes 0, 1 and 2, id 2 is found after two
    /// comparisons.
    /// </summary>
    public static TableLevelTarget GetLevelTargetByID(int id)
    {
        TableLevelTarget result = null;
        if (g_LevelTarget != null)
            result = g_LevelTarget.Find(table => table.id == id);
        return result;
    }
    public static TableLevelTarget GetLevelTarget(Predicate<TableLevelTarget> condition)
    {
        TableLevelTarget result = null;
        if (g_LevelTarget != null)
            result = g_LevelTarget.Find(condition);
        return result;
    }

    /// <summary>
    /// The field is filled only by assignment from a loader; no method here adds single rows.
    /// </summary>
    public static System.Collections.Generic.List<TableMap> GetMapList() {
        return g_Map;
    }
    public static TableMap GetMapByIndex(int idx) {
        if(g_Map !=null && g_Map.Count > idx && idx >=0) {
            return g_Map[idx];
        }
        return null;
    }
    /// <summary>
    /// The found row is shared, so mutating it changes every later GetMapByID result for that id.
    /// </summary>
    public static TableMap GetMapByID(int id)
    {
        TableMap result = null;
        if (g_Map != null)
            result = g_Map.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// A null list returns null without calling condition, while a null condition on a non-null
    /// list throws ArgumentNullException.
    /// </summary>
    public static TableMap GetMap(Predicate<TableMap> condition)
    {
        TableMap result = null;
        if (g_Map != null)
            result = g_Map.Find(condition);
        return result;
    }

    /// <summary>
    /// Returns a list with Count 0 before the first load, since the initializer creates an empty
    /// list.
    /// </summary>
    public static System.Collections.Generic.List<TablePlayerName> GetPlayerNameList() {
        return g_PlayerName;
    }
    /// <summary>
    /// Example: with Count 100, idx 0 to 99 are valid, while idx 100 or -5 give null.
    /// </summary>
    public static TablePlayerName GetPlayerNameByIndex(int idx) {
        if(g_PlayerName !=null && g_PlayerName.Count > idx && idx >=0) {
            return g_PlayerName[idx];
        }
        return null;
    }
    public static TablePlayerName GetPlayerNameByID(int id)
    {
        TablePlayerName result = null;
        if (g_PlayerName != null)
            result = g_PlayerName.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// Returns the first match only; to choose among several rows, filter GetPlayerNameList with
    /// FindAll.
    /// </summary>
    public static TablePlayerName GetPlayerName(Predicate<TablePlayerName> condition)
    {
        TablePlayerName result = null;
        if (g_PlayerName != null)
            result = g_PlayerName.Find(condition);
        return result;
    }

    public static System.Collections.Generic.List<TablePromotion> GetPromotionList() {
        return g_Promotion;
    }
    /// <summary>
    /// The list must be non-null, idx below Count, and idx non-negative; failing any one of these
    /// returns null.
    /// </summary>
    public static TablePromotion GetPromotionByIndex(int idx) {
        if(g_Promotion !=null && g_Promotion.Count > idx && idx >=0) {
            return g_Promotion[idx];
        }
        return null;
    }
    /// <summary>
    /// Each call allocates a closure for id and scans again, so keeping a result between loads
    /// saves repeated scans.
    /// </summary>
    public static TablePromotion GetPromotionByID(int id)
    {
        TablePromotion result = null;
        if (g_Promotion != null)
            result = g_Promotion.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// Exceptions thrown inside condition reach the caller unchanged.
    /// </summary>
    public static TablePromotion GetPromotion(Predicate<TablePromotion> condition)
    {
        TablePromotion result = null;
        if (g_Promotion != null)
            result = g_Promotion.Find(condition);
        return result;
    }

    public static System.Collections.Generic.List<TablePropsShop> GetPropsShopList() {
        return g_PropsShop;
    }
    public static TablePropsShop GetPropsShopByIndex(int idx) {
        if(g_PropsShop !=null && g_PropsShop.Count > idx && idx >=0) {
            return g_PropsShop[idx];
        }
        return null;
    }
    /// <summary>
    /// Rows here are searched separately from TableProps rows, even where the id values coincide.
    /// </summary>
    public static TablePropsShop GetPropsShopByID(int id)
    {
        TablePropsShop result = null;
        if (g_PropsShop != null)
            result = g_PropsShop.Find(table => table.id == id);
        return result;
    }
    public static TablePropsShop GetPropsShop(Predicate<TablePropsShop> condition)
    {
        TablePropsShop result = null;
        if (g_PropsShop != null)
            result = g_PropsShop.Find(condition);
        return result;
    }

    /// <summary>
    /// Props comes right after PropsShop in every loader, so after a load that throws at Props,
    /// this list is empty while PropsShop is filled.
    /// </summary>
    public static System.Collections.Generic.List<TableProps> GetPropsList() {
        return g_Props;
    }
    public static TableProps GetPropsByIndex(int idx) {
        if(g_Props !=null && g_Props.Count > idx && idx >=0) {
            return g_Props[idx];
        }
        return null;
    }
    /// <summary>
    /// Example: an absent id 999 in a 40-row table costs 40 comparisons and then returns null.
    /// </summary>
    public static TableProps GetPropsByID(int id)
    {
        TableProps result = null;
        if (g_Props != null)
            result = g_Props.Find(table => table.id == id);
        return result;
    }
    public static TableProps GetProps(Predicate<TableProps> condition)
    {
        TableProps result = null;
        if (g_Props != null)
            result = g_Props.Find(condition);
        return result;
    }

    public static System.Collections.Generic.List<TableResources> GetResourcesList() {
        return g_Resources;
    }
    /// <summary>
    /// Example: idx 0 on an empty table fails Count &gt; 0 and returns null.
    /// </summary>
    public static TableResources GetResourcesByIndex(int idx) {
        if(g_Resources !=null && g_Resources.Count > idx && idx >=0) {
            return g_Resources[idx];
        }
        return null;
    }
    public static TableResources GetResourcesByID(int id)
    {
        TableResources result = null;
        if (g_Resources != null)
            result = g_Resources.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// A predicate that throws on a particular row stops the search there, even if a later row
    /// would have matched.
    /// </summary>
    public static TableResources GetResources(Predicate<TableResources> condition)
    {
        TableResources result = null;
        if (g_Resources != null)
            result = g_Resources.Find(condition);
        return result;
    }

    /// <summary>
    /// Returns this table's own list; RewardPack rows live in a separate list, and nothing here
    /// links rows between the two.
    /// </summary>
    public static System.Collections.Generic.List<TableReward> GetRewardList() {
        return g_Reward;
    }
    public static TableReward GetRewardByIndex(int idx) {
        if(g_Reward !=null && g_Reward.Count > idx && idx >=0) {
            return g_Reward[idx];
        }
        return null;
    }
    /// <summary>
    /// Matches on equality only; there is no range or nearest-id lookup.
    /// </summary>
    public static TableReward GetRewardByID(int id)
    {
        TableReward result = null;
        if (g_Reward != null)
            result = g_Reward.Find(table => table.id == id);
        return result;
    }
    public static TableReward GetReward(Predicate<TableReward> condition)
    {
        TableReward result = null;
        if (g_Reward != null)
            result = g_Reward.Find(condition);
        return result;
    }

    public static System.Collections.Generic.List<TableRewardPack> GetRewardPackList() {
        return g_RewardPack;
    }
    /// <summary>
    /// An index refers to load order, so after a reload with reordered source rows, the same idx
    /// may return a different row.
    /// </summary>
    public static TableRewardPack GetRewardPackByIndex(int idx) {
        if(g_RewardPack !=null && g_RewardPack.Count > idx && idx >=0) {
            return g_RewardPack[idx];
        }
        return null;
    }
    /// <summary>
    /// Returns null when the id is missing or the list field is null.
    /// </summary>
    public static TableRewardPack GetRewardPackByID(int id)
    {
        TableRewardPack result = null;
        if (g_RewardPack != null)
            result = g_RewardPack.Find(table => table.id == id);
        return result;
    }
    public static TableRewardPack GetRewardPack(Predicate<TableRewardPack> condition)
    {
        TableRewardPack result = null;
        if (g_RewardPack != null)
            result = g_RewardPack.Find(condition);
        return result;
    }

    /// <summary>
    /// The list is returned even when empty; the getter never replaces a null or empty list with
    /// defaults.
    /// </summary>
    public static System.Collections.Generic.List<TableRounds> GetRoundsList() {
        return g_Rounds;
    }
    public static TableRounds GetRoundsByIndex(int idx) {
        if(g_Rounds !=null && g_Rounds.Count > idx && idx >=0) {
            return g_Rounds[idx];
        }
        return null;
    }
    /// <summary>
    /// Example: with ids 5, 5 and 8, id 5 returns the row at index 0 and id 8 the row at index 2.
    /// </summary>
    public static TableRounds GetRoundsByID(int id)
    {
        TableRounds result = null;
        if (g_Rounds != null)
            result = g_Rounds.Find(table => table.id == id);
        return result;
    }
    public static TableRounds GetRounds(Predicate<TableRounds> condition)
    {
        TableRounds result = null;
        if (g_Rounds != null)
            result = g_Rounds.Find(condition);
        return result;
    }

    public static System.Collections.Generic.List<TableChallengeMapBot> GetChallengeMapBotList() {
        return g_ChallengeMapBot;
    }
    /// <summary>
    /// idx equal to Count returns null; valid positions run from 0 to Count - 1.
    /// </summary>
    public static TableChallengeMapBot GetChallengeMapBotByIndex(int idx) {
        if(g_ChallengeMapBot !=null && g_ChallengeMapBot.Count > idx && idx >=0) {
            return g_ChallengeMapBot[idx];
        }
        return null;
    }
    public static TableChallengeMapBot GetChallengeMapBotByID(int id)
    {
        TableChallengeMapBot result = null;
        if (g_ChallengeMapBot != null)
            result = g_ChallengeMapBot.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// The condition may test any field, but the result is still a single row or null.
    /// </summary>
    public static TableChallengeMapBot GetChallengeMapBot(Predicate<TableChallengeMapBot> condition)
    {
        TableChallengeMapBot result = null;
        if (g_ChallengeMapBot != null)
            result = g_ChallengeMapBot.Find(condition);
        return result;
    }

    /// <summary>
    /// Changes a caller makes through this list survive until the next load clears this object.
    /// </summary>
    public static System.Collections.Generic.List<TableChallengeTask> GetChallengeTaskList() {
        return g_ChallengeTask;
    }
    public static TableChallengeTask GetChallengeTaskByIndex(int idx) {
        if(g_ChallengeTask !=null && g_ChallengeTask.Count > idx && idx >=0) {
            return g_ChallengeTask[idx];
        }
        return null;
    }
    /// <summary>
    /// Each call is a linear search; loading builds no index by id.
    /// </summary>
    public static TableChallengeTask GetChallengeTaskByID(int id)
    {
        TableChallengeTask result = null;
        if (g_ChallengeTask != null)
            result = g_ChallengeTask.Find(table => table.id == id);
        return result;
    }
    public static TableChallengeTask GetChallengeTask(Predicate<TableChallengeTask> condition)
    {
        TableChallengeTask result = null;
        if (g_ChallengeTask != null)
            result = g_ChallengeTask.Find(condition);
        return result;
    }

    public static System.Collections.Generic.List<TableChallengeBot> GetChallengeBotList() {
        return g_ChallengeBot;
    }
    /// <summary>
    /// Example: with Count 3, idx -1 returns null and idx 1 returns the second row.
    /// </summary>
    public static TableChallengeBot GetChallengeBotByIndex(int idx) {
        if(g_ChallengeBot !=null && g_ChallengeBot.Count > idx && idx >=0) {
            return g_ChallengeBot[idx];
        }
        return null;
    }
    public static TableChallengeBot GetChallengeBotByID(int id)
    {
        TableChallengeBot result = null;
        if (g_ChallengeBot != null)
            result = g_ChallengeBot.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// A null condition with a null list returns null; with a non-null list it throws
    /// ArgumentNullException.
    /// </summary>
    public static TableChallengeBot GetChallengeBot(Predicate<TableChallengeBot> condition)
    {
        TableChallengeBot result = null;
        if (g_ChallengeBot != null)
            result = g_ChallengeBot.Find(condition);
        return result;
    }

    public static System.Collections.Generic.List<TableSurvey> GetSurveyList() {
        return g_Survey;
    }
    public static TableSurvey GetSurveyByIndex(int idx) {
        if(g_Survey !=null && g_Survey.Count > idx && idx >=0) {
            return g_Survey[idx];
        }
        return null;
    }
    /// <summary>
    /// Returns the first row in list order with this id; SurveyQuestion rows sit in a separate
    /// list, searched by GetSurveyQuestionByID.
    /// </summary>
    public static TableSurvey GetSurveyByID(int id)
    {
        TableSurvey result = null;
        if (g_Survey != null)
            result = g_Survey.Find(table => table.id == id);
        return result;
    }
    public static TableSurvey GetSurvey(Predicate<TableSurvey> condition)
    {
        TableSurvey result = null;
        if (g_Survey != null)
            result = g_Survey.Find(condition);
        return result;
    }

    /// <summary>
    /// This is a live list, so FindAll on it returns every row matching a test, where
    /// GetSurveyQuestion returns only the first.
    /// </summary>
    public static System.Collections.Generic.List<TableSurveyQuestion> GetSurveyQuestionList() {
        return g_SurveyQuestion;
    }
    public static TableSurveyQuestion GetSurveyQuestionByIndex(int idx) {
        if(g_SurveyQuestion !=null && g_SurveyQuestion.Count > idx && idx >=0) {
            return g_SurveyQuestion[idx];
        }
        return null;
    }
    public static TableSurveyQuestion GetSurveyQuestionByID(int id)
    {
        TableSurveyQuestion result = null;
        if (g_SurveyQuestion != null)
            result = g_SurveyQuestion.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// Example: if the test gives false, true, true for three rows, the row at index 1 is returned
    /// and the one at index 2 is never reached.
    /// </summary>
    public static TableSurveyQuestion GetSurveyQuestion(Predicate<TableSurveyQuestion> condition)
    {
        TableSurveyQuestion result = null;
        if (g_SurveyQuestion != null)
            result = g_SurveyQuestion.Find(condition);
        return result;
    }

    public static System.Collections.Generic.List<TableShop> GetShopList() {
        return g_Shop;
    }
    /// <summary>
    /// Example: with Count 6, idx 5 is the last row and idx 6 returns null.
    /// </summary>
    public static TableShop GetShopByIndex(int idx) {
        if(g_Shop !=null && g_Shop.Count > idx && idx >=0) {
            return g_Shop[idx];
        }
        return null;
    }
    /// <summary>
    /// A missing id returns null after all rows are scanned; no exception is thrown.
    /// </summary>
    public static TableShop GetShopByID(int id)
    {
        TableShop result = null;
        if (g_Shop != null)
            result = g_Shop.Find(table => table.id == id);
        return result;
    }
    public static TableShop GetShop(Predicate<TableShop> condition)
    {
        TableShop result = null;
        if (g_Shop != null)
            result = g_Shop.Find(condition);
        return result;
    }

    /// <summary>
    /// ClearTables empties this list rather than replacing it, so a saved reference reads Count 0
    /// after any reload.
    /// </summary>
    public static System.Collections.Generic.List<TableStory> GetStoryList() {
        return g_Story;
    }
    public static TableStory GetStoryByIndex(int idx) {
        if(g_Story !=null && g_Story.Count > idx && idx >=0) {
            return g_Story[idx];
        }
        return null;
    }
    public static TableStory GetStoryByID(int id)
    {
        TableStory result = null;
        if (g_Story != null)
            result = g_Story.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// The predicate runs synchronously on the calling thread, once per row until a match.
    /// </summary>
    public static TableStory GetStory(Predicate<TableStory> condition)
    {
        TableStory result = null;
        if (g_Story != null)
            result = g_Story.Find(condition);
        return result;
    }

    public static System.Collections.Generic.List<TableTask> GetTaskList() {
        return g_Task;
    }
    /// <summary>
    /// Out-of-range and negative idx values both return null instead of throwing.
    /// </summary>
    public static TableTask GetTaskByIndex(int idx) {
        if(g_Task !=null && g_Task.Count > idx && idx >=0) {
            return g_Task[idx];
        }
        return null;
    }
    /// <summary>
    /// Only this table's rows are searched; TaskRule, WorldTask and ChallengeTask each have their
    /// own lists.
    /// </summary>
    public static TableTask GetTaskByID(int id)
    {
        TableTask result = null;
        if (g_Task != null)
            result = g_Task.Find(table => table.id == id);
        return result;
    }
    public static TableTask GetTask(Predicate<TableTask> condition)
    {
        TableTask result = null;
        if (g_Task != null)
            result = g_Task.Find(condition);
        return result;
    }

    public static System.Collections.Generic.List<TableTaskRule> GetTaskRuleList() {
        return g_TaskRule;
    }
    public static TableTaskRule GetTaskRuleByIndex(int idx) {
        if(g_TaskRule !=null && g_TaskRule.Count > idx && idx >=0) {
            return g_TaskRule[idx];
        }
        return null;
    }
    /// <summary>
    /// Example: with 25 rows and the id at index 24, 25 comparisons run before the row is returned.
    /// </summary>
    public static TableTaskRule GetTaskRuleByID(int id)
    {
        TableTaskRule result = null;
        if (g_TaskRule != null)
            result = g_TaskRule.Find(table => table.id == id);
        return result;
    }
    public static TableTaskRule GetTaskRule(Predicate<TableTaskRule> condition)
    {
        TableTaskRule result = null;
        if (g_TaskRule != null)
            result = g_TaskRule.Find(condition);
        return result;
    }

    /// <summary>
    /// Every call returns the same list object until a loader reassigns g_Waiter.
    /// </summary>
    public static System.Collections.Generic.List<TableWaiter> GetWaiterList() {
        return g_Waiter;
    }
    public static TableWaiter GetWaiterByIndex(int idx) {
        if(g_Waiter !=null && g_Waiter.Count > idx && idx >=0) {
            return g_Waiter[idx];
        }
        return null;
    }
    public static TableWaiter GetWaiterByID(int id)
    {
        TableWaiter result = null;
        if (g_Waiter != null)
            result = g_Waiter.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// A null return means either no match or a null field; the condition's own results cannot be
    /// read back.
    /// </summary>
    public static TableWaiter GetWaiter(Predicate<TableWaiter> condition)
    {
        TableWaiter result = null;
        if (g_Waiter != null)
            result = g_Waiter.Find(condition);
        return result;
    }

    public static System.Collections.Generic.List<TableWorld> GetWorldList() {
        return g_World;
    }
    /// <summary>
    /// Example: with Count 1, only idx 0 returns a row.
    /// </summary>
    public static TableWorld GetWorldByIndex(int idx) {
        if(g_World !=null && g_World.Count > idx && idx >=0) {
            return g_World[idx];
        }
        return null;
    }
    /// <summary>
    /// Uses == on id, and an object that appears twice in the list is found at its first position.
    /// </summary>
    public static TableWorld GetWorldByID(int id)
    {
        TableWorld result = null;
        if (g_World != null)
            result = g_World.Find(table => table.id == id);
        return result;
    }
    public static TableWorld GetWorld(Predicate<TableWorld> condition)
    {
        TableWorld result = null;
        if (g_World != null)
            result = g_World.Find(condition);
        return result;
    }

    public static System.Collections.Generic.List<TableWorldChef> GetWorldChefList() {
        return g_WorldChef;
    }
    public static TableWorldChef GetWorldChefByIndex(int idx) {
        if(g_WorldChef !=null && g_WorldChef.Count > idx && idx >=0) {
            return g_WorldChef[idx];
        }
        return null;
    }
    /// <summary>
    /// An empty table returns null without a single comparison.
    /// </summary>
    public static TableWorldChef GetWorldChefByID(int id)
    {
        TableWorldChef result = null;
        if (g_WorldChef != null)
            result = g_WorldChef.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// Stops at the first row for which condition is true.
    /// </summary>
    public static TableWorldChef GetWorldChef(Predicate<TableWorldChef> condition)
    {
        TableWorldChef result = null;
        if (g_WorldChef != null)
            result = g_WorldChef.Find(condition);
        return result;
    }

    /// <summary>
    /// Each loader loads this right after WorldChef, so if its load throws, WorldChef holds fresh
    /// rows while this list stays empty.
    /// </summary>
    public static System.Collections.Generic.List<TableWorldChefReward> GetWorldChefRewardList() {
        return g_WorldChefReward;
    }
    public static TableWorldChefReward GetWorldChefRewardByIndex(int idx) {
        if(g_WorldChefReward !=null && g_WorldChefReward.Count > idx && idx >=0) {
            return g_WorldChefReward[idx];
        }
        return null;
    }
    public static TableWorldChefReward GetWorldChefRewardByID(int id)
    {
        TableWorldChefReward result = null;
        if (g_WorldChefReward != null)
            result = g_WorldChefReward.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// Which of several matches is returned depends on list order, and that order comes from the
    /// loader.
    /// </summary>
    public static TableWorldChefReward GetWorldChefReward(Predicate<TableWorldChefReward> condition)
    {
        TableWorldChefReward result = null;
        if (g_WorldChefReward != null)
            result = g_WorldChefReward.Find(condition);
        return result;
    }

    public static System.Collections.Generic.List<TableWorldTask> GetWorldTaskList() {
        return g_WorldTask;
    }
    /// <summary>
    /// Example: with Count 8, idx 8 returns null and idx 0 returns the first row.
    /// </summary>
    public static TableWorldTask GetWorldTaskByIndex(int idx) {
        if(g_WorldTask !=null && g_WorldTask.Count > idx && idx >=0) {
            return g_WorldTask[idx];
        }
        return null;
    }
    public static TableWorldTask GetWorldTaskByID(int id)
    {
        TableWorldTask result = null;
        if (g_WorldTask != null)
            result = g_WorldTask.Find(table => table.id == id);
        return result;
    }
    public static TableWorldTask GetWorldTask(Predicate<TableWorldTask> condition)
    {
        TableWorldTask result = null;
        if (g_WorldTask != null)
            result = g_WorldTask.Find(condition);
        return result;
    }

    /// <summary>
    /// This is the second-to-last table loaded, so after a load that threw at any earlier table,
    /// this list is empty.
    /// </summary>
    public static System.Collections.Generic.List<TableDailyStore> GetDailyStoreList() {
        return g_DailyStore;
    }
    public static TableDailyStore GetDailyStoreByIndex(int idx) {
        if(g_DailyStore !=null && g_DailyStore.Count > idx && idx >=0) {
            return g_DailyStore[idx];
        }
        return null;
    }
    public static TableDailyStore GetDailyStoreByID(int id)
    {
        TableDailyStore result = null;
        if (g_DailyStore != null)
            result = g_DailyStore.Find(table => table.id == id);
        return result;
    }
    public static TableDailyStore GetDailyStore(Predicate<TableDailyStore> condition)
    {
        TableDailyStore result = null;
        if (g_DailyStore != null)
            result = g_DailyStore.Find(condition);
        return result;
    }

    /// <summary>
    /// Before any load, or after a load that threw at any earlier table, this list has Count 0.
    /// </summary>
    public static System.Collections.Generic.List<TableDailyBonus> GetDailyBonusList() {
        return g_DailyBonus;
    }
    /// <summary>
    /// Example: with Count 30, idx 29 returns the last row and idx 30 returns null.
    /// </summary>
    public static TableDailyBonus GetDailyBonusByIndex(int idx) {
        if(g_DailyBonus !=null && g_DailyBonus.Count > idx && idx >=0) {
            return g_DailyBonus[idx];
        }
        return null;
    }
    public static TableDailyBonus GetDailyBonusByID(int id)
    {
        TableDailyBonus result = null;
        if (g_DailyBonus != null)
            result = g_DailyBonus.Find(table => table.id == id);
        return result;
    }
    /// <summary>
    /// This last accessor, like the others, returns null both for a null list and for a missing
    /// match.
    /// </summary>
    public static TableDailyBonus GetDailyBonus(Predicate<TableDailyBonus> condition)
    {
        TableDailyBonus result = null;
        if (g_DailyBonus != null)
            result = g_DailyBonus.Find(condition);
        return result;
    }
    
    //-------------------global table---------------------------
    private static List<TableABGroups> g_ABGroups = new List<TableABGroups>();
    /// <summary>
    /// Each field starts as an empty list created by its initializer. The initializers run before
    /// any static method of the class uses the fields, even though the declarations sit at the end
    /// of the class.
    /// </summary>
    private static List<TableAchievement> g_Achievement = new List<TableAchievement>();
    private static List<TableActivity> g_Activity = new List<TableActivity>();
    private static List<TableAdConfig> g_AdConfig = new List<TableAdConfig>();
    private static List<TableAudio> g_Audio = new List<TableAudio>();
    private static List<TableAvatar> g_Avatar = new List<TableAvatar>();
    private static List<TableChefLevel> g_ChefLevel = new List<TableChefLevel>();
    private static List<TableCombo> g_Combo = new List<TableCombo>();
    private static List<TableContactUsIssue> g_ContactUsIssue = new List<TableContactUsIssue>();
    private static List<TableCustomer> g_Customer = new List<TableCustomer>();
    private static List<TableCustomerAvatar> g_CustomerAvatar = new List<TableCustomerAvatar>();
    private static List<TableDelivery> g_Delivery = new List<TableDelivery>();
    private static List<TableEntrance> g_Entrance = new List<TableEntrance>();
    private static List<TableFakerAvatar> g_FakerAvatar = new List<TableFakerAvatar>();
    private static List<TableOffer> g_Offer = new List<TableOffer>();
    private static List<TableGlobals> g_Globals = new List<TableGlobals>();
    private static List<TableGuide> g_Guide = new List<TableGuide>();
    private static List<TableGuideStep> g_GuideStep = new List<TableGuideStep>();
    private static List<TableHelp> g_Help = new List<TableHelp>();
    private static List<TableHttpErrorCode> g_HttpErrorCode = new List<TableHttpErrorCode>();
    private static List<TableLanguage> g_Language = new List<TableLanguage>();
    private static List<TableLevelTarget> g_LevelTarget = new List<TableLevelTarget>();
    private static List<TableMap> g_Map = new List<TableMap>();
    private static List<TablePlayerName> g_PlayerName = new List<TablePlayerName>();
    private static List<TablePromotion> g_Promotion = new List<TablePromotion>();
    private static List<TablePropsShop> g_PropsShop = new List<TablePropsShop>();
    private static List<TableProps> g_Props = new List<TableProps>();
    private static List<TableResources> g_Resources = new List<TableResources>();
    private static List<TableReward> g_Reward = new List<TableReward>();
    private static List<TableRewardPack> g_RewardPack = new List<TableRewardPack>();
    private static List<TableRounds> g_Rounds = new List<TableRounds>();
    private static List<TableChallengeMapBot> g_ChallengeMapBot = new List<TableChallengeMapBot>();
    private static List<TableChallengeTask> g_ChallengeTask = new List<TableChallengeTask>();
    private static List<TableChallengeBot> g_ChallengeBot = new List<TableChallengeBot>();
    private static List<TableSurvey> g_Survey = new List<TableSurvey>();
    private static List<TableSurveyQuestion> g_SurveyQuestion = new List<TableSurveyQuestion>();
    private static List<TableShop> g_Shop = new List<TableShop>();
    private static List<TableStory> g_Story = new List<TableStory>();
    private static List<TableTask> g_Task = new List<TableTask>();
    private static List<TableTaskRule> g_TaskRule = new List<TableTaskRule>();
    private static List<TableWaiter> g_Waiter = new List<TableWaiter>();
    private static List<TableWorld> g_World = new List<TableWorld>();
    private static List<TableWorldChef> g_WorldChef = new List<TableWorldChef>();
    private static List<TableWorldChefReward> g_WorldChefReward = new List<TableWorldChefReward>();
    private static List<TableWorldTask> g_WorldTask = new List<TableWorldTask>();
    private static List<TableDailyStore> g_DailyStore = new List<TableDailyStore>();
    /// <summary>
    /// This is the last of the 47 fields. Its position matches DailyBonus in the three loaders,
    /// ClearTables and GetTableList, which all list the tables in the same order.
    /// </summary>
    private static List<TableDailyBonus> g_DailyBonus = new List<TableDailyBonus>();
}
