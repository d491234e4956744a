/*
 * Holds feature switches that are written to and read from the JSON keys starterPack, vipCustomer
 * and ecpm.
 */
using System;
using SimpleJSON;


	[Serializable()]
	public class SwitchFlag
	{
		public int starterPack = 1;
		public int vipCustomer = 0;
		public bool ecpm = false;
		public JSONNode ToJson ()
		{
			var object2 = new JSONObject ();
			object2 ["starterPack"] = this.starterPack;
			object2 ["vipCustomer"] = this.vipCustomer;
			object2 ["ecpm"] = this.ecpm;
			return object2;
		}

		protected virtual void _Parse (JSONNode N)
		{
			if (N == null)
				return;
			// Absent keys keep the field defaults, so an empty object or a null node gives
			// starterPack 1, vipCustomer 0 and ecpm false.
			if (N ["starterPack"] != null) {
				this.starterPack = N ["starterPack"].AsInt;
			}
			if (N ["vipCustomer"] != null) {
				this.vipCustomer = N ["vipCustomer"].AsInt;
			}
			if (N ["ecpm"] != null) {
				this.ecpm = N ["ecpm"].AsBool;
			}
		}

		public static SwitchFlag Parse (JSONNode N)
		{
			var res = new SwitchFlag ();
			res._Parse (N);
			return res;
		}
	}
