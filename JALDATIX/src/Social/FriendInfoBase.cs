/*
 * Holds a friend's id, name and picture; the id and picture setters ignore null, while the
 * constructor stores whatever it is given, null included.
 */
namespace Social
{
	public class FriendInfoBase
	{
		private const string KEY_ID = "id";

		private const string KEY_NAME = "name";

		private const string KEY_PICTURE = "picture";

		private string _id;

		private string _name;

		private string _picture;

		public string id
		{
			get
			{
				return _id;
			}
			set
			{
				if (value != null)
				{
					_id = value;
				}
			}
		}

		public string name
		{
			get
			{
				// The stored name is passed through SocialManager.GetNameDescription with a limit
				// of 15 on every read.
				return SingletonPersistent<SocialManager>.Instance.GetNameDescription(_name,15);
			}
			set
			{
				_name = value;
			}
		}

		public string picture
		{
			get
			{
				return _picture;
			}
			set
			{
				if (value != null)
				{
					_picture = value;
				}
			}
		}

		public FriendInfoBase(string theId, string theName, string thePicture)
		{
			_id = theId;
			_name = theName;
			_picture = thePicture;
		}
	}
}
