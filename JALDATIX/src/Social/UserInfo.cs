/*
 * Holds a user's profile strings. The constructor sets every field to an empty string, and every
 * setter except name ignores null, so those getters never return null. The name getter passes the
 * stored name through SocialManager.GetNameDescription with a limit of 15. GetLimitedLengthName
 * lets the caller choose that limit, and originalName gives the stored value unchanged.
 */
namespace Social
{
	public class UserInfo
	{
		private string _id;
		private string _name;
		private string _link;
		private string _gender;
		private string _locale;
		private string _email;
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

		public string originalName => _name;

		public string GetLimitedLengthName(int len)
		{
			return SingletonPersistent<SocialManager>.Instance.GetNameDescription(_name, len);
		}

		public string name
		{
			get
			{
				return SingletonPersistent<SocialManager>.Instance.GetNameDescription(_name,15);
			}
			set
			{
				// Unlike the other setters this one accepts null, after which originalName returns
				// null.
				_name = value;
			}
		}

		public string link
		{
			get
			{
				return _link;
			}
			set
			{
				if (value != null)
				{
					_link = value;
				}
			}
		}

		public string gender
		{
			get
			{
				return _gender;
			}
			set
			{
				if (value != null)
				{
					_gender = value;
				}
			}
		}

		public string locale
		{
			get
			{
				return _locale;
			}
			set
			{
				if (value != null)
				{
					_locale = value;
				}
			}
		}

		public string email
		{
			get
			{
				return _email;
			}
			set
			{
				if (value != null)
				{
					_email = value;
				}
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

		public UserInfo()
		{
			_id = "";
			_name = "";
			_link = "";
			_gender = "";
			_locale = "";
			_email = "";
			_picture = "";
		}
	}
}
