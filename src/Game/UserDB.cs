using System.Collections.Generic;
using Api;

namespace Game
{
	/// <summary>
	/// Other users met in friend lists, rankings and maps, by mid, so a screen can find the name
	/// and flags of a user that another screen loaded. A later add of the same mid replaces the
	/// earlier one.
	/// </summary>
	public class UserDB
	{
		private static UserDB _instance;

		public static UserDB instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new UserDB();
				}
				return _instance;
			}
		}

		private Dictionary<string, STSnsFriend> _users = new Dictionary<string, STSnsFriend>();

		public void add(STSnsFriend user)
		{
			if (user == null || user.mid == null)
			{
				return;
			}
			_users[user.mid] = user;
		}

		public STSnsFriend findSnsFriend(string mid)
		{
			STSnsFriend user;
			if (mid == null || !_users.TryGetValue(mid, out user))
			{
				return null;
			}
			return user;
		}

		/// <summary>
		/// Null when the user is unknown or was added only with the social profile.
		/// </summary>
		public STGameFriend findGameFriend(string mid)
		{
			return findSnsFriend(mid) as STGameFriend;
		}
	}
}
