/*
 * Holds two version numbers that are read from and written to the JSON keys minVersion and
 * targetVersion.
 */
using System;
using SimpleJSON;


	[Serializable()]
	public class VersionLimitInfo
	{
		public int minVersion;
		public int targetVersion;
		public JSONNode ToJson ()
		{
			var object2 = new JSONObject ();
			object2 ["minVersion"] = this.minVersion;
			object2 ["targetVersion"] = this.targetVersion;
			return object2;
		}

		protected virtual void _Parse (JSONNode N)
		{
			// A null node or missing keys leave the fields at 0, and Parse still returns a new
			// instance rather than null.
			if (N == null)
				return;
			if (N ["minVersion"] != null) {
				this.minVersion = N ["minVersion"].AsInt;
			}
			if (N ["targetVersion"] != null) {
				this.targetVersion = N ["targetVersion"].AsInt;
			}
		}

		public static VersionLimitInfo Parse (JSONNode N)
		{
			var res = new VersionLimitInfo ();
			res._Parse (N);
			return res;
		}
	}
