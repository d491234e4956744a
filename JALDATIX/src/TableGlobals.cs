/*
 * Holds the global settings row: version bounds, store URLs, energy rules, friend and share
 * limits, upload intervals, name weights and unlock levels. All rows are loaded from an
 * AssetBundle, from Resources, or from a dictionary of preloaded text, and the table is loaded
 * like every other table. The name with the A/B test suffix is tried first, then the plain name
 * "globals". The text is parsed by JsonHelper.FromListJson, and each loader logs an error and
 * returns null when no asset is found, so callers must handle a null list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TableGlobals {

   	/// <summary>
   	/// Base asset name, to which the loaders append ABTestSuffix.
   	/// </summary>
   	private const string TAB_FILE = "globals";

	public int id;
	public int appVersion;  //应用审查版本:http请求中的版本在此范围内，请求失败，强制更新
	public int targetVersion;  //应用目标版本:http请求中的版本在此范围外，请求失败，弹窗提示更新
	public int gvMax;
	public string iosUrl;  //IOS访问地址URL
	public string androidUrl;  //Android访问地址URL
	public string fanPageUrl;  //粉丝主页访问地址URL
	public int iosReview;  //评论地址
	public int energyInterval;  //体力恢复时间间隔（秒）
	public int energyMax;  //治愈药水最大上限
	public int energyCost;  //治愈药水关卡消耗
	public int[] energyPrice;  //通关收取补充体力支付
	public int energyAd;  //广告看视频领取体力
	public int energyUnlimitMax;  //成功级数
	public int energySent;  //主动发送体力
	public int energyAsk;  //主动申请体力
	public int energyReward;  //领取体力
	public int lvSeparate;  //基础服级数
	public int lvSpStart;  //开放勾芡
	public int expServed;  //餐厅服务
	public int taskRefresh;  //任务刷新
	public int singleTaskRefresh;  //单个任务刷新价格
	public int guideCookTime;  //推荐菜品制作时间比例
	public int newBeeDuration;  //新手保护时长（小时）
	public float dustbinPunishRatio;  //垃圾桶惩罚比例
	public float comboRatio;  //基础服起步倍数
	public int autoClaimTime;  //任务自动领取
	public MapLevel avatarUnlock;  //解锁头像框
	/// <summary>
	/// This field is a float, so a fraction of an hour such as 0.5 can be set here, unlike the int
	/// hour fields.
	/// </summary>
	public float uploadPeriod;  //定时上传时间间隔（小时）
	public int uploadWholeStorageInterval;  //本地存储当前时间与上次存储信息上传时间间隔超过该值时，会自动上传本地存储信息（小时）
	public int openTask;  //任务开启
	public int openRateusOrLikeUsLimit;  //评论ｏｒ点赞开放
	public int openRateUsSpecialLevel;  //评论开放级数（必现）
	public int openIosRateusDay;  //iOS评论开放时间（天）
	public int likeusReward;  //点赞奖励金额
	public int fbbindReward;  //绑定奖励首次
	public int fbbindReward2;  //绑定奖励非首次
	public int friendPayBackLimit;  //点击每日奖励返回钻石上限
	public int friendPayBackLimitLevelModulus;  //每隔level层解锁一次返回钻石数量
	public int friendHelpEnergyLimit;  //好友帮助赠送
	public int friendSendEnergyLimit;  //好友赠送体力上限
	public int friendInviteLimit;  //每日上限
	public int friendInviteReward;  //单次奖励
	public int friendInviteMinCount;  //最低好友要求
	public int shareCDTime;  //挑战赛CD
	public int shareOpenLevel;  //开放级数
	public int shareOpen;  //开放天数
	public int vipcLevelRange;  //升级一等级加倍天数
	public int vipcAmount;  //期望奖励金额
	public MapLevel vipcUnlock;  //挑战赛升级开放级数
	public int vipMinLevel;  //VIP成功最小等级
	public string gdprLink;  //隐私政策链接
	public float likeRatio;  //任务加成
	public int ownMedalLimit;  //可拥有勋章上限
	public int medalRewardEachLevel;  //每级勋章累积奖励金额
	public int deliveryRefreshCost;  //运输刷新费用
	public float deliveryWatchVideoReduceHours;  //运输观看视频减免时间（小时）
	public int deliveryNoneRandomBuffNumLimit;  //运输最多不减免时间次数
	public int deliveryUnlockLevelId;  //运输开启lv
	public int firstLevelId;  //起始关卡ID
	public int newbeeUnlimitedEnergy;  //无限次体力时间（小时）
	public int newMapReward;  //解锁新地图发钻石数量
	public string[] resetRateVersions;
	public string dailyEnergy;
	public int[] levelBeginDontShowUpgradeLevelIds;  //游戏开始不展示升级特殊关卡ids
	public string[] shareLinks;  //分享链接:日文，繁体,韩文,中文简,英文,印度,泰国,土耳其,西班牙,东南亚,巴西葡萄牙
	public string shareRestaurantLink;  //分享餐厅链接
	public string shareSurveyLink;  //分享调研链接
	public string shareAvatarLink;  //分享头像框链接
	public string shareChallengeLink;  //分享挑战链接
	public int ratingNum;  //0星 - 1星  之间的点赞比例
	public int sharecoinsNum;  //分享调研后获得的钻石数量
	public int surveycoinsNum;  //完成调研获得的钻石数量
	public IntRegion playeridRange;  //随机范围
	public int playerIdProb;  //随机到数字的概率
	public int usNameWeight;  //美国人名权重
	public int jpNameWeight;  //日本人名权重
	public int krNameWeight;  //韩国人名权重
	public int cnNameWeight;  //中国人名权重
	public int ruNameWeight;  //俄罗斯人名权重
	public int frNameWeight;  //法国人名权重
	public long avatarLikeLimit;  //点赞上限ID
	public int normalLevelRecommend;  //普通图推荐菜品时间（时）
	public int hardLevelRecommend;  //困难图推荐菜品时间（时）
	public float diamondFoodRecommend;  //钻石回扣比例
	public float couponRate;  //优惠券概率
	public string valentineCfg;  //情人节主题活动对话文本配置
	public int loseRetryBuffLevelLimit;  //虚拟按钮解锁玩法级数
	public float loseRetryCoinBuffRatioLimit;  //再增加金币比例
	public float loseRetryPatienceBuffRatioLimit;  //增加耐心值的比例
	public float loseRetryTimeBuffRatioLimit;
	public int giveInfiniteEnergyLevelLimit;  //可以每日领取的级数
	public int giveInfiniteEnergySeconds;  //每日领取的时间
	public int dailyStoreOpenLimit;
	public int storeOpenLimit;
	public float worldFindKeyScrollMaxDuration;  //快速时长（秒）
	public int dailyBonusOpenLimit;  //开放等级

    public static string GetInstanceFile() {
        return TAB_FILE;
    }

    public static List<TableGlobals> LoadTable(AssetBundle bundle, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        // Contains is checked first, so LoadAsset runs only once, on whichever name was chosen.
        if (!bundle.Contains(assetFile)) {
            assetFile = GetInstanceFile();
        }

        TextAsset textAsset = bundle.LoadAsset(assetFile, typeof(TextAsset)) as TextAsset;
        if (textAsset == null) {
            // The message names the plain file even when the suffixed asset was the one loaded and
            // failed the cast.
            UnityEngine.Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableGlobals>(textAsset.text);
    }

    public static List<TableGlobals> LoadTable(string filePath, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        // Resources.Load takes a path relative to a Resources folder with no file extension, so
        // filePath must be such a prefix.
        TextAsset textAsset = Resources.Load(filePath + assetFile, typeof(TextAsset)) as TextAsset;
        if (textAsset == null) {
            assetFile = GetInstanceFile();
            textAsset = Resources.Load(filePath + assetFile, typeof(TextAsset)) as TextAsset;
            if (textAsset == null) {
                UnityEngine.Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }

        return JsonHelper.FromListJson<TableGlobals>(textAsset.text);
    }

    public static List<TableGlobals> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        // Lookups use the dictionary's own comparer. With the default comparer, "Globals" would
        // not match "globals".
        if (!assets.ContainsKey(assetFile)) {
            assetFile = GetInstanceFile();
            if (!assets.ContainsKey(assetFile)) {
                UnityEngine.Debug.LogError("TextAsset Error:" + assetFile);
                return null;
            }
        }

        // This index cannot throw KeyNotFoundException, because one of the two ContainsKey checks
        // above passed for assetFile.
        return JsonHelper.FromListJson<TableGlobals>(assets[assetFile]);
    }
}
