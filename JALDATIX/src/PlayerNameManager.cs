/*
 * Produces random display names for players, either "Player" plus a random id or a name from one
 * of six language-specific makers chosen by weight. Initialize builds the makers lazily from
 * configured weights and fills them from the player-name table, and RandomName calls it first, so
 * the first name request does the setup. Makers form a small hierarchy: SimpleNameMaker picks one
 * name, FullNameMaker adds a surname joined after the name with a space, and ChineseNameMaker puts
 * the surname first with no space.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 玩家ID和玩家名称管理器
/// </summary>
public class PlayerNameManager : Singleton<PlayerNameManager> {
    /// <summary>
    /// 名字创建器
    /// </summary>
    private List<IPlayerNameMaker> makerList = new List<IPlayerNameMaker>();

    /// <summary>
    /// 创建器总权值，用于按权值随机
    /// </summary>
    private int totalWeight;

    /// <summary>
    /// Not read or written by any method in this class.
    /// </summary>
    private IPlayerNameMaker debugMaker = null;

    /// <summary>
    /// 随机一个名字，或者加上id
    /// </summary>
    /// <returns></returns>
    public string RandomName() {
        Initialize(false);

        // prob is 0–99, so a playerIdProb of 30 gives the id form about 30% of the time, 0 never
        // does, and 100 always does.
        int prob = UnityEngine.Random.Range(0, 100);
        if (prob < Singleton<Globals>.Instance.V.playerIdProb) {
            int id = RandomPlayerId();
            return string.Format("Player{0}", id);
        }

        // Weighted pick: with weights 5, 3 and 2, a draw of 6 skips the first maker (6−5=1), and
        // then 1<3 selects the second.
        int weight = Random.Range(0, totalWeight);

        for (int i = 0; i < makerList.Count; i++) {
            if (weight < makerList[i].GetWeight()) {
                return makerList[i].RandomName();
            }

            weight -= makerList[i].GetWeight();
        }

        // Reached when every weight is 0: Random.Range(0, 0) returns 0, and 0 < 0 fails for each
        // maker.
        return makerList[0].RandomName();
    }

    /// <summary>
    /// 随机一个玩家ID
    /// </summary>
    /// <returns></returns>
    private int RandomPlayerId() {
        // Up to three draws try to avoid the player's own id. If all three hit it, region.max + 1
        // is used, which lies outside the configured range.
        int playerID = Singleton<NetworkManager>.Instance.playerId;

        int id = 0;
        IntRegion region = Singleton<Globals>.Instance.V.playeridRange;
        for (int i = 0; i < 3; i++) {
            id = region.Value(true);
            // 最多尝试3次，尽可能的避免随机到和玩家自己的ID相同的情况
            if (id != playerID) {
                break;
            }
        }

        if (id == playerID) {
            id = region.max + 1;
        }

        return id;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="forceClear"></param>
    public void Initialize(bool forceClear = false) {
        // Without forceClear, a non-empty list means setup is already done. With it, the makers
        // are rebuilt from current config and table data, and totalWeight is recomputed from zero.
        if (forceClear) {
            makerList.Clear();
        }

        if (makerList.Count > 0) {
            return;
        }

        totalWeight = 0;

        // Maker order is fixed (us, jp, kr, cn, ru, fr), and the weighted pick in RandomName walks
        // the makers in this order.
        List<TablePlayerName> nameDataList = TableManager.GetPlayerNameList();

        // 尽量wrap构建起来，就可以脱离当前代码和SystemLanguage
        //      一、美国，欧洲
        FullNameMaker usMaker = new FullNameMaker(SystemLanguage.English);
        {
            usMaker.weight = Singleton<Globals>.Instance.V.usNameWeight;
            makerList.Add(usMaker);
        }

        //      二、日本
        ChineseNameMaker jpMaker = new ChineseNameMaker(SystemLanguage.Japanese);
        {
            jpMaker.weight = Singleton<Globals>.Instance.V.jpNameWeight;
            makerList.Add(jpMaker);
        }

        //      三、韩国
        ChineseNameMaker krMaker = new ChineseNameMaker(SystemLanguage.Korean);
        {
            krMaker.weight = Singleton<Globals>.Instance.V.krNameWeight;
            makerList.Add(krMaker);
        }

        //      四、中国
        ChineseNameMaker cnMaker = new ChineseNameMaker(SystemLanguage.Chinese);
        {
            cnMaker.weight = Singleton<Globals>.Instance.V.cnNameWeight;
            makerList.Add(cnMaker);
        }

        //      五、俄罗斯
        SimpleNameMaker ruMaker = new SimpleNameMaker(SystemLanguage.Russian);
        {
            ruMaker.weight = Singleton<Globals>.Instance.V.ruNameWeight;
            makerList.Add(ruMaker);
        }

        //      六、法国
        SimpleNameMaker frMaker = new SimpleNameMaker(SystemLanguage.French);
        {
            frMaker.weight = Singleton<Globals>.Instance.V.frNameWeight;
            makerList.Add(frMaker);
        }

        // 遍历权值表
        for (int i = 0; i < makerList.Count; i++) {
            totalWeight += makerList[i].GetWeight();
        }

        // 遍历名字配置表，存表
        for (int i = 0; i < nameDataList.Count; i++) {
            TablePlayerName data = nameDataList[i];

            if (!string.IsNullOrEmpty(data.usName)) {
                usMaker.AddName(data.usName);
            }
            if (!string.IsNullOrEmpty(data.usSurname)) {
                usMaker.AddSurname(data.usSurname);
            }

            if (!string.IsNullOrEmpty(data.jpName)) {
                jpMaker.AddName(data.jpName);
            }
            if (!string.IsNullOrEmpty(data.jpSurname)) {
                jpMaker.AddSurname(data.jpSurname);
            }

            if (!string.IsNullOrEmpty(data.krName)) {
                krMaker.AddName(data.krName);
            }
            if (!string.IsNullOrEmpty(data.krSurname)) {
                krMaker.AddSurname(data.krSurname);
            }

            if (!string.IsNullOrEmpty(data.cnName)) {
                cnMaker.AddName(data.cnName);
            }
            if (!string.IsNullOrEmpty(data.cnSurname)) {
                cnMaker.AddSurname(data.cnSurname);
            }

            if (!string.IsNullOrEmpty(data.ruName)) {
                ruMaker.AddName(data.ruName);
            }

            if (!string.IsNullOrEmpty(data.frName)) {
                frMaker.AddName(data.frName);
            }
        }
    }

    public void MarkDebug(SystemLanguage language) {
       
    }

    /// <summary>
    /// 创建器接口，抽象类，不同国家的有不同的实现
    /// </summary>
    public interface IPlayerNameMaker {
        // 名字展示的语言包，例如英文名Jerry和中文名BoJun，都属于SystemLanguage.English
        SystemLanguage GetLanguage();

        // 随机一个名字
        string RandomName();

        // 添加名字到群音
        void AddName(string name);

        // 清空当前往名称库
        void Clear();

        // 获取权值，用于总的随机
        int GetWeight();
    }

    /// <summary>
    /// 最简易的名字构建器，只有名字，没有姓氏
    /// </summary>
    public class SimpleNameMaker : PlayerNameManager.IPlayerNameMaker {
        protected SystemLanguage language = SystemLanguage.Unknown;
        protected List<string> names = new List<string>();
        public int weight = 0;

        public SimpleNameMaker(SystemLanguage language) {
            this.language = language;
        }

        public SystemLanguage GetLanguage() {
            return language;
        }

        /// <summary>
        /// Returns "" when no names were added, and otherwise a uniformly chosen entry.
        /// </summary>
        public virtual string RandomName() {
            if (names.Count == 0) {
                return "";
            }

            int index = UnityEngine.Random.Range(0, names.Count);
            return names[index];
        }

        public virtual void AddName(string name) {
            names.Add(name);
        }

        public virtual void Clear() {
            names.Clear();
        }

        public virtual int GetWeight() {
            return weight;
        }
    }

    /// <summary>
    /// 完整名字构建器，有姓有名的。姓名的顺序根据具体国家来决定，可用于美国，欧洲
    /// </summary>
    public class FullNameMaker : PlayerNameManager.SimpleNameMaker {
        private List<string> surnames = new List<string>();

        public FullNameMaker(SystemLanguage language) : base(language) {

        }

        /// <summary>
        /// Name and surname are drawn independently, and an empty list leaves its part as "". With
        /// names ["Jerry"] and no surnames the result is "Jerry " with a trailing space.
        /// </summary>
        public override string RandomName()
        {
            string sn = "";
            string n = "";

            int index = 0;
            if (names.Count > 0) {
                index = UnityEngine.Random.Range(0, names.Count);
                n = names[index];
            }

            if (surnames.Count > 0) {
                index = UnityEngine.Random.Range(0, surnames.Count);
                sn = surnames[index];
            }

            return GetFullName(sn, n);
        }

        /// <summary>
        /// Default order is given name, a space, then surname, so ("Smith", "Jerry") gives "Jerry
        /// Smith".
        /// </summary>
        public virtual string GetFullName(string surname, string name) {
            return string.Format("{0} {1}", name, surname);
        }

        public virtual void AddSurname(string surname) {
            surnames.Add(surname);
        }

        /// <summary>
        /// Also empties the surname list, which the base Clear does not touch.
        /// </summary>
        public override void Clear() {
            names.Clear();
            surnames.Clear();
        }
    }

    /// <summary>
    /// 中文名字构建器，姓名紧挨着
    /// </summary>
    public class ChineseNameMaker : PlayerNameManager.FullNameMaker {
        public ChineseNameMaker(SystemLanguage language) : base(language) {

        }

        /// <summary>
        /// Surname first with no separator, so ("Li", "Ming") gives "LiMing".
        /// </summary>
        public override string GetFullName(string surname, string name) {
            return string.Format("{0}{1}", surname, name);
        }
    }
}
