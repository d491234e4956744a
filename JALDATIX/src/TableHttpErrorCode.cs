/*
 * Holds a row of HTTP and server result codes, one int field per named outcome, and loads all rows
 * from an AssetBundle, from Resources, or from a dictionary of text. The codes come from data, not
 * from constants in code, so code that checks a response against them needs a loaded row. Loading
 * tries the suffixed name, then "httperrorcode". The text is parsed by JsonHelper.FromListJson,
 * and a missing asset gives a logged error and a null result.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TableHttpErrorCode {

   	private const string TAB_FILE = "httperrorcode";

	public int id;  //本地ID
	/// <summary>
	/// Each code is an instance field set from the table, so its numeric value is fixed only when a
	/// row is loaded.
	/// </summary>
	public int SUCCESS;  //请求成功
	public int FAILURE;  //请求失败
	public int PARAMS_ERROR;  //参数错误
	public int PROFILE_ERROR;  //用户数据错误
	public int PROFILE_EXISTS;  //用户已存在
	public int PROFILE_NOT_EXISTS;  //用户不存在
	public int PAYMENT_ERROR;  //支付错误
	public int PAYMENT_NOT_EXIST;  //支付不存在
	public int PAYMENT_FULFILLED;  //已验证
	public int PAYMENT_VERIFY_ERROR;  //收据验证错误
	public int FB_AUTH_ERROR;  //facebook登陆错误
	public int FB_AUTH_EXPIRE;  //facebook授权过期
	public int TOKEN_ERROR;  //数据校验错误
	public int TOKEN_EXPIRE;  //时间校验错误
	public int CHECKSUM_ERROR;  //md5校验错误
	public int HTTP_ERR;  //http错误
	public int NET_TIMEOUT;  //网路超时
	public int NET_ERR;  //网络错误
	public int FB_LOGIN_ERR;  //fb登陆错误
	public int SESSION_ERROR;  //玩家验证Session错误
	public int SESSION_EXPIRE;  //玩家校验Session授权过期
	public int SESSION_HB_ERROR;  //玩家验证Session心跳错误
	public int SESSION_SERVER_MAINTAINING_ERROR;
	public int DATABASE_UNKNOWN;
	public int RewardKeyError;  //奖励中心验证错误
	public int RewardKeyNotExistError;  //奖励中心验证错误
	public int RewardKeyAlreadyClaimedError;  //奖励中心验证错误
	public int RewardKeyExpireError;  //奖励中心验证错误

    public static string GetInstanceFile() {
        return TAB_FILE;
    }

    public static List<TableHttpErrorCode> LoadTable(AssetBundle bundle, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        // The suffixed asset is used when the bundle holds it. Otherwise the plain name is tried,
        // whether or not it exists.
        if (!bundle.Contains(assetFile)) {
            assetFile = GetInstanceFile();
        }

        TextAsset textAsset = bundle.LoadAsset(assetFile, typeof(TextAsset)) as TextAsset;
        // A null result after the as cast covers both a missing asset and an asset of the wrong
        // type.
        if (textAsset == null) {
            UnityEngine.Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableHttpErrorCode>(textAsset.text);
    }

    public static List<TableHttpErrorCode> LoadTable(string filePath, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        TextAsset textAsset = Resources.Load(filePath + assetFile, typeof(TextAsset)) as TextAsset;
        // The fallback reloads under the plain name. When the suffix is empty, this is the same
        // path as the first attempt.
        if (textAsset == null) {
            assetFile = GetInstanceFile();
            textAsset = Resources.Load(filePath + assetFile, typeof(TextAsset)) as TextAsset;
            if (textAsset == null) {
                UnityEngine.Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }

        return JsonHelper.FromListJson<TableHttpErrorCode>(textAsset.text);
    }

    public static List<TableHttpErrorCode> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "") {
        string assetFile = GetInstanceFile() + ABTestSuffix;
        if (!assets.ContainsKey(assetFile)) {
            assetFile = GetInstanceFile();
            if (!assets.ContainsKey(assetFile)) {
                UnityEngine.Debug.LogError("TextAsset Error:" + assetFile);
                // Returns null instead of throwing, so a caller that reads the codes must check
                // for a null list first.
                return null;
            }
        }

        return JsonHelper.FromListJson<TableHttpErrorCode>(assets[assetFile]);
    }
}
