/*
 * A payload type with no fields: ToJson yields an empty object, and Parse returns a new instance
 * without reading any key.
 */
using System;
using SimpleJSON;


	[Serializable()]
	public class SendGiftData
	{
		public JSONNode ToJson ()
		{
			var object2 = new JSONObject ();

			return object2;
		}

		protected virtual void _Parse (JSONNode N)
		{
			if (N == null)
				return;
		}

		public static SendGiftData Parse (JSONNode N)
		{
			var res = new SendGiftData ();
			res._Parse (N);
			return res;
		}
	}
