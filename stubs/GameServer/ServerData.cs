// Stand-in for the game's HTTP server: the data it is started with and keeps in memory (settings, users, tracks). Not the game server's code; written from the game's calls.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace GameServer
{
	public class ServerData
	{
		public string Country = "US";
		public List<string> ForbiddenCountries = new List<string> { "RU", "UA", "GB", "CY", "BY" };
		public int[] LeaguePoints = { 0, 100, 300, 600 };
		public int ScoreDelta = 200;
		public int[] RewardPoints = { 25, 15, 5, -5 };
		public int ActiveMinutes = 15;
		public int TokenLifetimeSeconds = 86400;
		public List<User> Users = new List<User>();
		public List<Track> Tracks = new List<Track>();

		public static ServerData Load(string path)
		{
			return JsonConvert.DeserializeObject<ServerData>(File.ReadAllText(path));
		}

		public class User
		{
			public string Id, DeviceId, GameCenterId, Nickname, CountryCode;
			public int Rating;
			public List<string> Friends = new List<string>();
			public DateTime LastEntry;
			[JsonIgnore] public string Access, Refresh;
			[JsonIgnore] public DateTime AccessExpires;
		}

		public class Track
		{
			public string Id, Owner, Level, Character;
			public int Time;
			public bool IsFail;
			public byte[] File;
		}
	}
}
