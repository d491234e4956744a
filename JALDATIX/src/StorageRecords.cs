/*
 * Save-data records built on StorageItem, whose fields sit behind setters that raise a dirty flag
 * for each field. A set marks the field and the record only when both the record's IsDirtyActive
 * and the global StorageDirtyFlag.isDirtyActive are true. ToJson writes every field, while
 * ToJsonLite writes only changed fields under dotted keys, or the whole record once when it was
 * built with firstCreate true. Parse writes backing fields directly, so loaded records start
 * clean. MergeDirty and CacheAndResetDirty pass on to the record's own flag, each field flag and
 * any nested records.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.Concurrent;
using SimpleJSON;
using System.Runtime;

#pragma warning disable 0219
#pragma warning disable 0414

/// <summary>
/// Device details, filled by StorageManager.RefreshDeviceData, which compares each value before
/// assigning it.
/// </summary>
public class StorageDevice : StorageItem {
	//flag

	protected bool isFirstCreated;
	// inner value, with flag
	string _region;
	long _mem;
	string _model;
	string _locale;
	string _origlocale;
	int _pt;
	string _adid;
	int _deviceType;
	// flag enable
	protected StorageDirtyFlag regionFlag = new StorageDirtyFlag();
	protected StorageDirtyFlag memFlag = new StorageDirtyFlag();
	protected StorageDirtyFlag modelFlag = new StorageDirtyFlag();
	protected StorageDirtyFlag localeFlag = new StorageDirtyFlag();
	protected StorageDirtyFlag origlocaleFlag = new StorageDirtyFlag();
	protected StorageDirtyFlag ptFlag = new StorageDirtyFlag();
	protected StorageDirtyFlag adidFlag = new StorageDirtyFlag();
	protected StorageDirtyFlag deviceTypeFlag = new StorageDirtyFlag();

	/// <summary>
	/// -1 marks "not yet known". A parsed record keeps -1 if the JSON has no "ispad" key.
	/// </summary>
	int _ispad = -1;
	// flag enable
	protected StorageDirtyFlag ispadFlag = new StorageDirtyFlag();

	string _nativeV;
	// flag enable
	protected StorageDirtyFlag nativeVFlag = new StorageDirtyFlag();

	//contructor
	public StorageDevice(){
	}

	/// <summary>
	/// Passing true makes the next ToJsonLite write the whole object instead of field paths. Parse
	/// uses the parameterless constructor, so loaded records never do this.
	/// </summary>
	public StorageDevice(bool firstCreate){
		isFirstCreated = firstCreate;
	}

	// get and set accessor
	public string region {
		get{
			return _region;
		}
		set{
			// The field flag is raised before the value is stored, even when the new value equals
			// the old one. IsDirty = true here sets only the record-level flag.
			if( IsDirtyActive && StorageDirtyFlag.isDirtyActive ){
				regionFlag.isDirty = true;
				IsDirty = true;
			}
			_region = value;
		}
	}

	public long mem {
		get{
			return _mem;
		}
		set{
			if( IsDirtyActive && StorageDirtyFlag.isDirtyActive ){
				memFlag.isDirty = true;
				IsDirty = true;
			}
			_mem = value;
		}
	}

	public string model {
		get{
			return _model;
		}
		set{
			if( IsDirtyActive && StorageDirtyFlag.isDirtyActive ){
				modelFlag.isDirty = true;
				IsDirty = true;
			}
			_model = value;
		}
	}

	public string locale {
		get{
			return _locale;
		}
		set{
			if( IsDirtyActive && StorageDirtyFlag.isDirtyActive ){
				localeFlag.isDirty = true;
				IsDirty = true;
			}
			_locale = value;
		}
	}

	public string origlocale {
		get{
			return _origlocale;
		}
		set{
			if( IsDirtyActive && StorageDirtyFlag.isDirtyActive ){
				origlocaleFlag.isDirty = true;
				IsDirty = true;
			}
			_origlocale = value;
		}
	}

	public int pt {
		get{
			return _pt;
		}
		set{
			if( IsDirtyActive && StorageDirtyFlag.isDirtyActive ){
				ptFlag.isDirty = true;
				IsDirty = true;
			}
			_pt = value;
		}
	}

	public string adid {
		get{
			return _adid;
		}
		set{
			if( IsDirtyActive && StorageDirtyFlag.isDirtyActive ){
				adidFlag.isDirty = true;
				IsDirty = true;
			}
			_adid = value;
		}
	}

	public int deviceType {
		get{
			return _deviceType;
		}
		set{
			if( IsDirtyActive && StorageDirtyFlag.isDirtyActive ){
				deviceTypeFlag.isDirty = true;
				IsDirty = true;
			}
			_deviceType = value;
		}
	}

	public int ispad {
		get{
			return _ispad;
		}
		set{
			if( IsDirtyActive && StorageDirtyFlag.isDirtyActive ){
				ispadFlag.isDirty = true;
				IsDirty = true;
			}
			_ispad = value;
		}
	}

	public string nativeV {
		get{
			return _nativeV;
		}
		set{
			if( IsDirtyActive && StorageDirtyFlag.isDirtyActive ){
				nativeVFlag.isDirty = true;
				IsDirty = true;
			}
			_nativeV = value;
		}
	}

	/// <summary>
	/// True if the record flag or any of the ten field flags is set. The setter touches only the
	/// record flag, so assigning false leaves field flags as they are.
	/// </summary>
	public override bool IsDirty {
		get {
			if( flag.isDirty == true ) return true;
			if( regionFlag.isDirty == true ) return true;
			if( memFlag.isDirty == true ) return true;
			if( modelFlag.isDirty == true ) return true;
			if( localeFlag.isDirty == true ) return true;
			if( origlocaleFlag.isDirty == true ) return true;
			if( ptFlag.isDirty == true ) return true;
			if( adidFlag.isDirty == true ) return true;
			if( deviceTypeFlag.isDirty == true ) return true;
			if( ispadFlag.isDirty == true ) return true;
			if( nativeVFlag.isDirty == true ) return true;

			return false;
		}

		set {
			flag.isDirty = value;
		}
	}

	/// <summary>
	/// The getter reports whether any flag has it set; the setter writes the value to all eleven
	/// flags, the record's own and the ten field flags.
	/// </summary>
	public override bool IsAutoDirty {
		get {
			if( flag.isAutoDirty == true ) return true;
			if( regionFlag.isAutoDirty == true ) return true;
			if( memFlag.isAutoDirty == true ) return true;
			if( modelFlag.isAutoDirty == true ) return true;
			if( localeFlag.isAutoDirty == true ) return true;
			if( origlocaleFlag.isAutoDirty == true ) return true;
			if( ptFlag.isAutoDirty == true ) return true;
			if( adidFlag.isAutoDirty == true ) return true;
			if( deviceTypeFlag.isAutoDirty == true ) return true;
			if( ispadFlag.isAutoDirty == true ) return true;
			if( nativeVFlag.isAutoDirty == true ) return true;

			return false;
		}

		set {
			flag.isAutoDirty = value;

			regionFlag.isAutoDirty = value;
			memFlag.isAutoDirty = value;
			modelFlag.isAutoDirty = value;
			localeFlag.isAutoDirty = value;
			origlocaleFlag.isAutoDirty = value;
			ptFlag.isAutoDirty = value;
			adidFlag.isAutoDirty = value;
			deviceTypeFlag.isAutoDirty = value;
			ispadFlag.isAutoDirty = value;
			nativeVFlag.isAutoDirty = value;
		}
	}

	/// <summary>
	/// Calls the base merge first, then each field flag in declaration order.
	/// </summary>
	public override void MergeDirty() {
		base.MergeDirty ();
		regionFlag.Merge ();
		memFlag.Merge ();
		modelFlag.Merge ();
		localeFlag.Merge ();
		origlocaleFlag.Merge ();
		ptFlag.Merge ();
		adidFlag.Merge ();
		deviceTypeFlag.Merge ();
		ispadFlag.Merge ();
		nativeVFlag.Merge ();
	}

	/// <summary>
	/// A new field must also be added to IsDirty, IsAutoDirty, MergeDirty, this method and
	/// ToJsonLite, or its changes go unreported.
	/// </summary>
	public override void CacheAndResetDirty() {
		base.CacheAndResetDirty ();
		regionFlag.CacheAndReset ();
		memFlag.CacheAndReset ();
		modelFlag.CacheAndReset ();
		localeFlag.CacheAndReset ();
		origlocaleFlag.CacheAndReset ();
		ptFlag.CacheAndReset ();
		adidFlag.CacheAndReset ();
		deviceTypeFlag.CacheAndReset ();
		ispadFlag.CacheAndReset ();
		nativeVFlag.CacheAndReset ();
	}

	/// <summary>
	/// Writes into N as flat keys: with key "device" and only mem changed, N gets "device.mem". It
	/// reads isDirty, not isAutoDirty, and clears no flags itself.
	/// </summary>
	public void ToJsonLite(string key, JSONNode N) {
		if( isFirstCreated ) {
			// The first-create state is used up here, so later calls fall back to per-field paths.
			isFirstCreated =  false;
			N[key] = ToJson ();
			return;
		}

		if( regionFlag.isDirty ) {
			string tarKey = string.Format("{0}.{1}", key, "region");
			N[tarKey] = region;
		}
		if( memFlag.isDirty ) {
			string tarKey = string.Format("{0}.{1}", key, "mem");
			N[tarKey] = mem;
		}
		if( modelFlag.isDirty ) {
			string tarKey = string.Format("{0}.{1}", key, "model");
			N[tarKey] = model;
		}
		if( localeFlag.isDirty ) {
			string tarKey = string.Format("{0}.{1}", key, "locale");
			N[tarKey] = locale;
		}
		if( origlocaleFlag.isDirty ) {
			string tarKey = string.Format("{0}.{1}", key, "origlocale");
			N[tarKey] = origlocale;
		}
		if( ptFlag.isDirty ) {
			string tarKey = string.Format("{0}.{1}", key, "pt");
			N[tarKey] = pt;
		}
		if( adidFlag.isDirty ) {
			string tarKey = string.Format("{0}.{1}", key, "adid");
			N[tarKey] = adid;
		}
		if( deviceTypeFlag.isDirty ) {
			string tarKey = string.Format("{0}.{1}", key, "deviceType");
			N[tarKey] = deviceType;
		}
		if( ispadFlag.isDirty ) {
			string tarKey = string.Format("{0}.{1}", key, "ispad");
			N[tarKey] = ispad;
		}
		if( nativeVFlag.isDirty ) {
			string tarKey = string.Format("{0}.{1}", key, "nativeV");
			N[tarKey] = nativeV;
		}
	}

	/// <summary>
	/// Reads through the getters and writes all ten fields whether they are dirty or not.
	/// </summary>
	public JSONNode ToJson() {
		JSONObject jsonObj = new JSONObject ();
		jsonObj ["region"] = region;
		jsonObj ["mem"] = mem;
		jsonObj ["model"] = model;
		jsonObj ["locale"] = locale;
		jsonObj ["origlocale"] = origlocale;
		jsonObj ["pt"] = pt;
		jsonObj ["adid"] = adid;
		jsonObj ["deviceType"] = deviceType;
		jsonObj ["ispad"] = ispad;
		jsonObj ["nativeV"] = nativeV;
		return jsonObj;
	}

	/// <summary>
	/// Keys missing from N keep the field defaults, such as ispad -1. Writing backing fields skips
	/// the setters, so no flag is raised.
	/// </summary>
	public static StorageDevice Parse(JSONNode N) {
		StorageDevice item = new StorageDevice ();
		if (N ["region"] != null) {
			item._region = N ["region"].Value;
		}
		if (N ["mem"] != null) {
			item._mem = N ["mem"].AsLong;
		}
		if (N ["model"] != null) {
			item._model = N ["model"].Value;
		}
		if (N ["locale"] != null) {
			item._locale = N ["locale"].Value;
		}
		if (N ["origlocale"] != null) {
			item._origlocale = N ["origlocale"].Value;
		}
		if (N ["pt"] != null) {
			item._pt = N ["pt"].AsInt;
		}
		if (N ["adid"] != null) {
			item._adid = N ["adid"].Value;
		}
		if (N ["deviceType"] != null) {
			item._deviceType = N ["deviceType"].AsInt;
		}
		if (N ["ispad"] != null) {
			item._ispad = N ["ispad"].AsInt;
		}
		if (N ["nativeV"] != null) {
			item._nativeV = N ["nativeV"].Value;
		}
		return item;
	}
}

/// <summary>
/// Two-field record, c and id, that follows the same dirty pattern as the other records in this
/// file.
/// </summary>
public class StorageEnergyBuff : StorageItem {
	//flag

	protected bool isFirstCreated;
	// inner value, with flag
	int _c;
	// flag enable
	protected StorageDirtyFlag cFlag = new StorageDirtyFlag();

	string _id;
	// flag enable
	protected StorageDirtyFlag idFlag = new StorageDirtyFlag();

	//contructor
	public StorageEnergyBuff(){
	}

	/// <summary>
	/// Only this constructor can set isFirstCreated, so only records made in code can be sent whole
	/// by ToJsonLite.
	/// </summary>
	public StorageEnergyBuff(bool firstCreate){
		isFirstCreated = firstCreate;
	}

	// get and set accessor
	public int c {
		get{
			return _c;
		}
		set{
			// Any assignment of c marks it dirty, including one with an equal value, while
			// tracking is active.
			if( IsDirtyActive && StorageDirtyFlag.isDirtyActive ){
				cFlag.isDirty = true;
				IsDirty = true;
			}
			_c = value;
		}
	}

	public string id {
		get{
			return _id;
		}
		set{
			if( IsDirtyActive && StorageDirtyFlag.isDirtyActive ){
				idFlag.isDirty = true;
				IsDirty = true;
			}
			_id = value;
		}
	}

	/// <summary>
	/// The setter changes only the record flag, so cFlag and idFlag stay set until
	/// CacheAndResetDirty or another call clears them.
	/// </summary>
	public override bool IsDirty {
		get {
			if( flag.isDirty == true ) return true;
			if( cFlag.isDirty == true ) return true;
			if( idFlag.isDirty == true ) return true;

			return false;
		}

		set {
			flag.isDirty = value;
		}
	}

	public override bool IsAutoDirty {
		get {
			if( flag.isAutoDirty == true ) return true;
			if( cFlag.isAutoDirty == true ) return true;
			if( idFlag.isAutoDirty == true ) return true;

			return false;
		}

		set {
			flag.isAutoDirty = value;

			cFlag.isAutoDirty = value;
			idFlag.isAutoDirty = value;
		}
	}

	public override void MergeDirty() {
		base.MergeDirty ();
		cFlag.Merge ();
		idFlag.Merge ();
	}

	public override void CacheAndResetDirty() {
		base.CacheAndResetDirty ();
		cFlag.CacheAndReset ();
		idFlag.CacheAndReset ();
	}

	/// <summary>
	/// With key "buff" and only c changed, N receives "buff.c"; unchanged fields are left out.
	/// </summary>
	public void ToJsonLite(string key, JSONNode N) {
		if( isFirstCreated ) {
			isFirstCreated =  false;
			N[key] = ToJson ();
			return;
		}

		if( cFlag.isDirty ) {
			string tarKey = string.Format("{0}.{1}", key, "c");
			N[tarKey] = c;
		}
		if( idFlag.isDirty ) {
			string tarKey = string.Format("{0}.{1}", key, "id");
			N[tarKey] = id;
		}
	}

	public JSONNode ToJson() {
		JSONObject jsonObj = new JSONObject ();
		jsonObj ["c"] = c;
		jsonObj ["id"] = id;
		return jsonObj;
	}

	/// <summary>
	/// A missing "c" leaves 0 and a missing "id" leaves null.
	/// </summary>
	public static StorageEnergyBuff Parse(JSONNode N) {
		StorageEnergyBuff item = new StorageEnergyBuff ();
		if (N ["c"] != null) {
			item._c = N ["c"].AsInt;
		}
		if (N ["id"] != null) {
			item._id = N ["id"].Value;
		}
		return item;
	}
}

/// <summary>
/// Record with reward and shareTime integers, tracked field by field like the others.
/// </summary>
public class StorageFbBind : StorageItem {
	//flag

	protected bool isFirstCreated;
	// inner value, with flag
	int _reward;
	// flag enable
	protected StorageDirtyFlag rewardFlag = new StorageDirtyFlag();

	int _shareTime;
	// flag enable
	protected StorageDirtyFlag shareTimeFlag = new StorageDirtyFlag();

	//contructor
	public StorageFbBind(){
	}

	public StorageFbBind(bool firstCreate){
		isFirstCreated = firstCreate;
	}

	// get and set accessor
	public int reward {
		get{
			return _reward;
		}
		set{
			// The flag is set before the value is stored, and only while both tracking switches
			// are on. Init uses the global switch to assign values quietly.
			if( IsDirtyActive && StorageDirtyFlag.isDirtyActive ){
				rewardFlag.isDirty = true;
				IsDirty = true;
			}
			_reward = value;
		}
	}

	public int shareTime {
		get{
			return _shareTime;
		}
		set{
			if( IsDirtyActive && StorageDirtyFlag.isDirtyActive ){
				shareTimeFlag.isDirty = true;
				IsDirty = true;
			}
			_shareTime = value;
		}
	}

	/// <summary>
	/// Reports the record flag first, then each field flag, and stops at the first one that is set.
	/// </summary>
	public override bool IsDirty {
		get {
			if( flag.isDirty == true ) return true;
			if( rewardFlag.isDirty == true ) return true;
			if( shareTimeFlag.isDirty == true ) return true;

			return false;
		}

		set {
			flag.isDirty = value;
		}
	}

	public override bool IsAutoDirty {
		get {
			if( flag.isAutoDirty == true ) return true;
			if( rewardFlag.isAutoDirty == true ) return true;
			if( shareTimeFlag.isAutoDirty == true ) return true;

			return false;
		}

		set {
			flag.isAutoDirty = value;

			rewardFlag.isAutoDirty = value;
			shareTimeFlag.isAutoDirty = value;
		}
	}

	public override void MergeDirty() {
		base.MergeDirty ();
		rewardFlag.Merge ();
		shareTimeFlag.Merge ();
	}

	public override void CacheAndResetDirty() {
		base.CacheAndResetDirty ();
		rewardFlag.CacheAndReset ();
		shareTimeFlag.CacheAndReset ();
	}

	/// <summary>
	/// Example: key "fb" with shareTime changed writes N["fb.shareTime"]; a record built with
	/// firstCreate true writes N["fb"] as a whole object once.
	/// </summary>
	public void ToJsonLite(string key, JSONNode N) {
		if( isFirstCreated ) {
			isFirstCreated =  false;
			N[key] = ToJson ();
			return;
		}

		if( rewardFlag.isDirty ) {
			string tarKey = string.Format("{0}.{1}", key, "reward");
			N[tarKey] = reward;
		}
		if( shareTimeFlag.isDirty ) {
			string tarKey = string.Format("{0}.{1}", key, "shareTime");
			N[tarKey] = shareTime;
		}
	}

	public JSONNode ToJson() {
		JSONObject jsonObj = new JSONObject ();
		jsonObj ["reward"] = reward;
		jsonObj ["shareTime"] = shareTime;
		return jsonObj;
	}

	/// <summary>
	/// Missing keys leave 0, and the new record has no dirty flags raised.
	/// </summary>
	public static StorageFbBind Parse(JSONNode N) {
		StorageFbBind item = new StorageFbBind ();
		if (N ["reward"] != null) {
			item._reward = N ["reward"].AsInt;
		}
		if (N ["shareTime"] != null) {
			item._shareTime = N ["shareTime"].AsInt;
		}
		return item;
	}
}

/// <summary>
/// Holds an instanceId and a list pi of product records. Dirty checks, flag merges and lite
/// serialization go down into every element of pi.
/// </summary>
public class StorageFestivalOffer : StorageItem {
	//flag

	protected bool isFirstCreated;
	// inner value, with flag
	string _instanceId;
	// flag enable
	protected StorageDirtyFlag instanceIdFlag = new StorageDirtyFlag();

	/// <summary>
	/// Starts as an empty list; Parse replaces it only when the JSON has a "pi" key.
	/// </summary>
	List<StorageFestivalOfferProduct> _pi = new List<StorageFestivalOfferProduct> ();

	//contructor
	public StorageFestivalOffer(){
	}

	public StorageFestivalOffer(bool firstCreate){
		isFirstCreated = firstCreate;
	}

	// get and set accessor
	public string instanceId {
		get{
			return _instanceId;
		}
		set{
			if( IsDirtyActive && StorageDirtyFlag.isDirtyActive ){
				instanceIdFlag.isDirty = true;
				IsDirty = true;
			}
			_instanceId = value;
		}
	}

	/// <summary>
	/// Replacing the list raises only the record flag, which ToJsonLite does not read. What it
	/// writes for the list comes from each element's own flags or first-create state. Adding to the
	/// list goes through no setter at all.
	/// </summary>
	public List<StorageFestivalOfferProduct> pi {
		get{
			return _pi;
		}
		set{
			if( IsDirtyActive && StorageDirtyFlag.isDirtyActive ){
				IsDirty = true;
			}
			_pi = value;
		}
	}

	/// <summary>
	/// Also true when any product in pi is dirty, so a nested change makes the offer dirty.
	/// </summary>
	public override bool IsDirty {
		get {
			if( flag.isDirty == true ) return true;
			if( instanceIdFlag.isDirty == true ) return true;
	
			if (pi != null) {
				for (int i = 0; i < pi.Count; i++) {
					if( pi[i].IsDirty == true ) return true;
				}
			}
			return false;
		}

		set {
			flag.isDirty = value;
		}
	}

	public override bool IsAutoDirty {
		get {
			if( flag.isAutoDirty == true ) return true;
			if( instanceIdFlag.isAutoDirty == true ) return true;
	
			if (pi != null) {
				for (int i = 0; i < pi.Count; i++) {
					if( pi[i].IsAutoDirty == true ) return true;
				}
			}
			return false;
		}

		// Reaches only the elements present now; products added later keep their own setting.
		set {
			flag.isAutoDirty = value;

			instanceIdFlag.isAutoDirty = value;
	
			if (pi != null) {
				for (int i = 0; i < pi.Count; i++) {
					pi[i].IsAutoDirty = value;
				}
			}
		}
	}

	public override void MergeDirty() {
		base.MergeDirty ();
		instanceIdFlag.Merge ();

		if (pi != null) {
			for(int i =0;i<pi.Count;i++){
				pi [i].MergeDirty ();
			}
		}
	}

	public override void CacheAndResetDirty() {
		base.CacheAndResetDirty ();
		instanceIdFlag.CacheAndReset ();

		if (pi != null) {
			for(int i =0;i<pi.Count;i++){
				pi [i].CacheAndResetDirty ();
			}
		}
	}

	/// <summary>
	/// Elements are addressed by index, e.g. "offer.pi.0.purchased", so removing or reordering
	/// products changes which path each one writes to.
	/// </summary>
	public void ToJsonLite(string key, JSONNode N) {
		if( isFirstCreated ) {
			isFirstCreated =  false;
			N[key] = ToJson ();
			return;
		}

		if( instanceIdFlag.isDirty ) {
			string tarKey = string.Format("{0}.{1}", key, "instanceId");
			N[tarKey] = instanceId;
		}

		if (pi != null) {
			for (int i = 0; i < pi.Count; i++) {
				string tarKey = string.Format("{0}.{1}.{2}", key, "pi", i);
				pi [i].ToJsonLite (tarKey, N);
			}
		}
	}

	public JSONNode ToJson() {
		JSONObject jsonObj = new JSONObject ();
		jsonObj ["instanceId"] = instanceId;
		if (pi != null) {
			jsonObj ["pi"] = new JSONArray ();
			for (int i = 0; i < pi.Count; i++) {
				// An index of -1 on a SimpleJSON array appends, so the array keeps list order.
				jsonObj ["pi"] [-1] = pi [i].ToJson ();
			}
		}
		return jsonObj;
	}

	/// <summary>
	/// Null array entries are skipped, so list positions can differ from JSON positions. If "pi" is
	/// not an array, the list stays empty.
	/// </summary>
	public static StorageFestivalOffer Parse(JSONNode N) {
		StorageFestivalOffer item = new StorageFestivalOffer ();
		if (N ["instanceId"] != null) {
			item._instanceId = N ["instanceId"].Value;
		}

		if (N ["pi"] != null) {
			item._pi = new List<StorageFestivalOfferProduct> ();
			JSONArray arrayObj = N ["pi"].AsArray;
			if (arrayObj != null) {
				for (int i = 0; i < arrayObj.Count; i++) {
					if (arrayObj [i] == null) {
						continue;
					}
					item.pi.Add (StorageFestivalOfferProduct.Parse (arrayObj [i]));
				}
			}
		}
		return item;
	}
}


/// <summary>
/// Product entry inside a festival offer. Its paths under ToJsonLite sit below the offer's
/// "pi.&lt;index&gt;" key.
/// </summary>
public class StorageFestivalOfferProduct : StorageItem {
	//flag

	protected bool isFirstCreated;
	// inner value, with flag
	string _pid;
	// flag enable
	protected StorageDirtyFlag pidFlag = new StorageDirtyFlag();

	int _purchased;
	// flag enable
	protected StorageDirtyFlag purchasedFlag = new StorageDirtyFlag();

	int _dt;
	// flag enable
	protected StorageDirtyFlag dtFlag = new StorageDirtyFlag();

	//contructor
	public StorageFestivalOfferProduct(){
	}

	/// <summary>
	/// StorageFestivalOffer.ToJsonLite calls this record's ToJsonLite, so a product made with true
	/// is written whole under its index key the first time.
	/// </summary>
	public StorageFestivalOfferProduct(bool firstCreate){
		isFirstCreated = firstCreate;
	}

	// get and set accessor
	public string pid {
		get{
			return _pid;
		}
		set{
			if( IsDirtyActive && StorageDirtyFlag.isDirtyActive ){
				pidFlag.isDirty = true;
				IsDirty = true;
			}
			_pid = value;
		}
	}

	public int purchased {
		get{
			return _purchased;
		}
		set{
			if( IsDirtyActive && StorageDirtyFlag.isDirtyActive ){
				purchasedFlag.isDirty = true;
				IsDirty = true;
			}
			_purchased = value;
		}
	}

	public int dt {
		get{
			return _dt;
		}
		set{
			if( IsDirtyActive && StorageDirtyFlag.isDirtyActive ){
				dtFlag.isDirty = true;
				IsDirty = true;
			}
			_dt = value;
		}
	}

	/// <summary>
	/// StorageFestivalOffer.IsDirty reads this getter for each element.
	/// </summary>
	public override bool IsDirty {
		get {
			if( flag.isDirty == true ) return true;
			if( pidFlag.isDirty == true ) return true;
			if( purchasedFlag.isDirty == true ) return true;
			if( dtFlag.isDirty == true ) return true;

			return false;
		}

		set {
			flag.isDirty = value;
		}
	}

	public override bool IsAutoDirty {
		get {
			if( flag.isAutoDirty == true ) return true;
			if( pidFlag.isAutoDirty == true ) return true;
			if( purchasedFlag.isAutoDirty == true ) return true;
			if( dtFlag.isAutoDirty == true ) return true;

			return false;
		}

		set {
			flag.isAutoDirty = value;

			pidFlag.isAutoDirty = value;
			purchasedFlag.isAutoDirty = value;
			dtFlag.isAutoDirty = value;
		}
	}

	public override void MergeDirty() {
		base.MergeDirty ();
		pidFlag.Merge ();
		purchasedFlag.Merge ();
		dtFlag.Merge ();
	}

	public override void CacheAndResetDirty() {
		base.CacheAndResetDirty ();
		pidFlag.CacheAndReset ();
		purchasedFlag.CacheAndReset ();
		dtFlag.CacheAndReset ();
	}

	/// <summary>
	/// With key "offer.pi.2" and dt changed, N receives "offer.pi.2.dt".
	/// </summary>
	public void ToJsonLite(string key, JSONNode N) {
		if( isFirstCreated ) {
			isFirstCreated =  false;
			N[key] = ToJson ();
			return;
		}

		if( pidFlag.isDirty ) {
			string tarKey = string.Format("{0}.{1}", key, "pid");
			N[tarKey] = pid;
		}
		if( purchasedFlag.isDirty ) {
			string tarKey = string.Format("{0}.{1}", key, "purchased");
			N[tarKey] = purchased;
		}
		if( dtFlag.isDirty ) {
			string tarKey = string.Format("{0}.{1}", key, "dt");
			N[tarKey] = dt;
		}
	}

	public JSONNode ToJson() {
		JSONObject jsonObj = new JSONObject ();
		jsonObj ["pid"] = pid;
		jsonObj ["purchased"] = purchased;
		jsonObj ["dt"] = dt;
		return jsonObj;
	}

	/// <summary>
	/// A missing "pid" leaves null, and missing integers leave 0.
	/// </summary>
	public static StorageFestivalOfferProduct Parse(JSONNode N) {
		StorageFestivalOfferProduct item = new StorageFestivalOfferProduct ();
		if (N ["pid"] != null) {
			item._pid = N ["pid"].Value;
		}
		if (N ["purchased"] != null) {
			item._purchased = N ["purchased"].AsInt;
		}
		if (N ["dt"] != null) {
			item._dt = N ["dt"].AsInt;
		}
		return item;
	}
}

/// <summary>
/// Record with an id and a level, tracked field by field like the others.
/// </summary>
public class StorageFood : StorageItem {
	//flag

	protected bool isFirstCreated;
	// inner value, with flag
	int _id;
	// flag enable
	protected StorageDirtyFlag idFlag = new StorageDirtyFlag();

	/// <summary>
	/// New records, and parsed records without an "lv" key, start at level 1.
	/// </summary>
	int _lv = 1;
	// flag enable
	protected StorageDirtyFlag lvFlag = new StorageDirtyFlag();

	//contructor
	public StorageFood(){
	}

	public StorageFood(bool firstCreate){
		isFirstCreated = firstCreate;
	}

	// get and set accessor
	public int id {
		get{
			return _id;
		}
		set{
			if( IsDirtyActive && StorageDirtyFlag.isDirtyActive ){
				idFlag.isDirty = true;
				IsDirty = true;
			}
			_id = value;
		}
	}

	public int lv {
		get{
			return _lv;
		}
		set{
			if( IsDirtyActive && StorageDirtyFlag.isDirtyActive ){
				lvFlag.isDirty = true;
				IsDirty = true;
			}
			_lv = value;
		}
	}

	public override bool IsDirty {
		get {
			if( flag.isDirty == true ) return true;
			if( idFlag.isDirty == true ) return true;
			if( lvFlag.isDirty == true ) return true;

			return false;
		}

		set {
			flag.isDirty = value;
		}
	}

	public override bool IsAutoDirty {
		get {
			if( flag.isAutoDirty == true ) return true;
			if( idFlag.isAutoDirty == true ) return true;
			if( lvFlag.isAutoDirty == true ) return true;

			return false;
		}

		set {
			flag.isAutoDirty = value;

			idFlag.isAutoDirty = value;
			lvFlag.isAutoDirty = value;
		}
	}

	public override void MergeDirty() {
		base.MergeDirty ();
		idFlag.Merge ();
		lvFlag.Merge ();
	}

	public override void CacheAndResetDirty() {
		base.CacheAndResetDirty ();
		idFlag.CacheAndReset ();
		lvFlag.CacheAndReset ();
	}

	/// <summary>
	/// With key "food" and lv changed, N receives "food.lv"; a first-created record writes "food"
	/// as a whole object instead.
	/// </summary>
	public void ToJsonLite(string key, JSONNode N) {
		if( isFirstCreated ) {
			isFirstCreated =  false;
			N[key] = ToJson ();
			return;
		}

		if( idFlag.isDirty ) {
			string tarKey = string.Format("{0}.{1}", key, "id");
			N[tarKey] = id;
		}
		if( lvFlag.isDirty ) {
			string tarKey = string.Format("{0}.{1}", key, "lv");
			N[tarKey] = lv;
		}
	}

	public JSONNode ToJson() {
		JSONObject jsonObj = new JSONObject ();
		jsonObj ["id"] = id;
		jsonObj ["lv"] = lv;
		return jsonObj;
	}

	/// <summary>
	/// An "lv" key that is present overrides the default of 1 with whatever AsInt returns.
	/// </summary>
	public static StorageFood Parse(JSONNode N) {
		StorageFood item = new StorageFood ();
		if (N ["id"] != null) {
			item._id = N ["id"].AsInt;
		}
		if (N ["lv"] != null) {
			item._lv = N ["lv"].AsInt;
		}
		return item;
	}
}
