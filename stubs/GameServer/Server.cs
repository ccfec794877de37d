// Stand-in for the game's HTTP server: an HttpListener on 127.0.0.1 serving the /v1/... endpoints the game calls from ServerData in memory. Not the game server's code; written from the game's calls.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using User = GameServer.ServerData.User;

namespace GameServer
{
	public class Server
	{
		readonly HttpListener listener = new HttpListener();
		readonly Dictionary<string, User> tokens = new Dictionary<string, User>();

		public ServerData Data { get; private set; }
		public string Url { get; private set; }

		public static Server Start(int port = 0, ServerData data = null)
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Server server = new Server { Data = data ?? new ServerData(), Url = "http://127.0.0.1:" + port };
			server.listener.Prefixes.Add(server.Url + "/");
			server.listener.Start();
			server.Listen();
			return server;
		}

		public void Stop()
		{
			listener.Close();
		}

		async void Listen()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await listener.GetContextAsync().ConfigureAwait(false); }
				catch (Exception) { return; }
				_ = Task.Run(() => Serve(context));
			}
		}

		void Serve(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;
			try
			{
				var fields = new Dictionary<string, string>();
				byte[] file = null;
				if (request.HasEntityBody)
				{
					byte[] body;
					using (var stream = new MemoryStream())
					{
						request.InputStream.CopyTo(stream);
						body = stream.ToArray();
					}
					string type = request.ContentType ?? "";
					if (type.StartsWith("multipart/form-data"))
						file = ReadMultipart(body, type.Substring(type.IndexOf("boundary=") + 9).Trim('"'), fields);
					else if (body.Length > 0)
						fields = JsonConvert.DeserializeObject<Dictionary<string, string>>(Encoding.UTF8.GetString(body)) ?? fields;
				}
				string auth = request.Headers["Authorization"];
				string token = auth != null && auth.StartsWith("Bearer ") ? auth.Substring(7) : request.Cookies["token"] != null ? request.Cookies["token"].Value : null;
				string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
				object answer = null;
				int status;
				lock (Data)
				{
					status = path.Length > 1 && path[0] == "v1" ? Handle(request.HttpMethod, path.Skip(1).ToArray(), request.QueryString, token, fields, file, out answer) : 404;
					if (status == 404)
						answer = Error("NOT_FOUND", request.HttpMethod + " " + request.Url.AbsolutePath);
					// the session cookie carries the token to the calls that send none (as BestHTTP keeps cookies)
					User session = answer as User;
					if (session != null || auth != null && tokens.TryGetValue(token, out session) && session.Access == token)
						response.AppendHeader("Set-Cookie", "token=" + session.Access + "; Path=/");
				}
				byte[] bytes = answer as byte[] ?? Encoding.UTF8.GetBytes(answer as string ?? JsonConvert.SerializeObject(answer is User ? TokenInfo((User)answer) : answer));
				response.StatusCode = status;
				response.ContentType = answer is byte[] ? "application/octet-stream" : "application/json";
				response.OutputStream.Write(bytes, 0, bytes.Length);
			}
			catch (Exception e)
			{
				Console.WriteLine("GameServer: " + request.Url + " failed: " + e.Message);
				response.StatusCode = 500;
			}
			response.Close();
		}

		int Handle(string method, string[] path, NameValueCollection query, string token, Dictionary<string, string> fields, byte[] file, out object answer)
		{
			answer = null;
			string route = method + " " + path[0] + (path.Length > 1 ? "/" + path[1] : "") + (path.Length > 2 ? "/" + path[2] : "");
			User user = null;
			if (route == "POST users/login")
			{
				string device = Field(fields, "deviceId"), gameCenter = Field(fields, "gameCenterId");
				user = Data.Users.Find(u => gameCenter != "" && u.GameCenterId == gameCenter) ?? Data.Users.Find(u => device != "" && u.DeviceId == device);
				if (user == null)
				{
					if (device == "" && gameCenter == "")
						return Fail(400, "NO_DEVICE", "deviceId or gameCenterId is required", out answer);
					user = new User { Id = Guid.NewGuid().ToString("N"), DeviceId = device, Nickname = Field(fields, "nickname"), CountryCode = Data.Country };
					user.Nickname = user.Nickname != "" ? user.Nickname : "Player" + (Data.Users.Count + 1);
					Data.Users.Add(user);
				}
				if (gameCenter != "")
					user.GameCenterId = gameCenter;
				answer = Issue(user);
				return 200;
			}
			if (route == "POST users/token")
			{
				string refresh = Field(fields, "tokenRefresh");
				user = Data.Users.Find(u => refresh != "" && u.Refresh == refresh);
				if (user == null)
					return Fail(401, "UNAUTHORIZED", "unknown refresh token", out answer);
				answer = Issue(user);
				return 200;
			}
			if (route == "GET users/active/count")
			{
				answer = Data.Users.Count(u => (DateTime.UtcNow - u.LastEntry).TotalMinutes < Data.ActiveMinutes).ToString();
				return 200;
			}
			if (route.StartsWith("GET users/") && path.Length == 2 && path[1] != "me")
			{
				user = Data.Users.Find(u => u.Id == path[1]);
				answer = new { message = Info(user) };
				return user != null ? 200 : 404;
			}
			if (route == "GET leagues")
			{
				answer = new { leagues = Data.LeaguePoints.Select((p, i) => new { league = i + 1, points = p }), scoreDelta = Data.ScoreDelta };
				return 200;
			}
			if (route == "GET rewards")
			{
				answer = Data.RewardPoints.Select((p, i) => new { position = i + 1, points = p });
				return 200;
			}
			if (route == "GET info/checkcountry")
			{
				answer = Data.ForbiddenCountries.Contains(Data.Country) ? "true" : "false";
				return 200;
			}
			if (method == "GET" && path.Length == 3 && path[0] == "tracks" && path[2] == "file")
			{
				ServerData.Track track = Data.Tracks.Find(t => t.Id == path[1]);
				answer = track != null ? track.File : null;
				return track != null ? 200 : 404;
			}
			if (route == "GET rating/world")
			{
				answer = new { results = Scope("world", null).Take(Limit(query)).Select(Info) };
				return 200;
			}
			if (route == "GET tracks")
			{
				tokens.TryGetValue(token ?? "", out user);
				answer = FindTracks(query["level"], Limit(query), user);
				return 200;
			}
			int code = Authorize(token, out user, out answer);
			if (code != 200)
				return code;
			switch (route)
			{
				case "GET users/me":
					answer = new { user = Info(user) };
					return 200;
				case "POST users/nickname":
					string nickname = Field(fields, "nickname").Trim();
					if (nickname == "" || nickname.Length > 24)
						return Fail(400, "WRONG_NICKNAME", "nickname must have 1 to 24 letters", out answer);
					user.Nickname = nickname;
					answer = new { user = Info(user) };
					return 200;
				case "GET rating/country":
				case "GET rating/friends":
					answer = new { results = Scope(path[1], user).Take(Limit(query)).Select(Info) };
					return 200;
				case "GET rating/position/world":
				case "GET rating/position/country":
				case "GET rating/position/friends":
					answer = new { position = Scope(path[2], user).IndexOf(user) + 1 };
					return 200;
				case "POST tracks":
					if (file == null || Field(fields, "level") == "")
						return Fail(400, "NO_TRACK", "level and data are required", out answer);
					float seconds;
					float.TryParse(Field(fields, "time"), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds);
					var added = new ServerData.Track { Id = Guid.NewGuid().ToString("N"), Owner = user.Id, Level = fields["level"], Character = Field(fields, "character"), Time = (int)(seconds * 1000), IsFail = Field(fields, "isFail").ToLower() == "true", File = file };
					Data.Tracks.Add(added);
					answer = new { message = TrackInfo(added, Data.Tracks.Count) };
					return 200;
				case "POST tracks/rating":
					int place;
					if (!int.TryParse(Field(fields, "place"), out place) || place < 1 || place > Data.RewardPoints.Length)
						return Fail(400, "WRONG_PLACE", "place must be 1 to " + Data.RewardPoints.Length, out answer);
					user.Rating = Math.Max(0, user.Rating + Data.RewardPoints[place - 1]);
					answer = new { user = Info(user) };
					return 200;
			}
			return 404;
		}

		int Authorize(string token, out User user, out object answer)
		{
			answer = null;
			if (token == null || !tokens.TryGetValue(token, out user))
			{
				user = null;
				return Fail(401, "UNAUTHORIZED", "no valid token", out answer);
			}
			if (user.Access != token)
				return Fail(401, "PARALLEL_ENTER", "the account has signed in elsewhere", out answer);
			if (DateTime.UtcNow > user.AccessExpires)
				return Fail(401, "TOKEN_EXPIRED", "the access token has expired", out answer);
			user.LastEntry = DateTime.UtcNow;
			return 200;
		}

		User Issue(User user)
		{
			user.Access = Guid.NewGuid().ToString("N");
			user.Refresh = Guid.NewGuid().ToString("N");
			user.AccessExpires = DateTime.UtcNow.AddSeconds(Data.TokenLifetimeSeconds);
			user.LastEntry = DateTime.UtcNow;
			tokens[user.Access] = user;
			return user;
		}

		List<User> Scope(string scope, User user)
		{
			return Data.Users.Where(u => scope == "world" || scope == "country" && u.CountryCode == user.CountryCode || scope == "friends" && (u == user || user.Friends.Contains(u.Id)))
				.OrderByDescending(u => u.Rating).ToList();
		}

		object FindTracks(string level, int limit, User user)
		{
			int rating = user != null ? user.Rating : 0;
			var found = Data.Tracks.Where(t => !t.IsFail && (level == null || t.Level == level) && (user == null || t.Owner != user.Id))
				.GroupBy(t => t.Owner).Select(g => g.OrderBy(t => t.Time).First())
				.OrderBy(t => Math.Abs(Owner(t).Rating - rating)).Take(limit).ToList();
			return new { number = found.Count.ToString(), results = found.Select(t => TrackInfo(t, Data.Tracks.IndexOf(t) + 1)) };
		}

		object TrackInfo(ServerData.Track track, int number)
		{
			User owner = Owner(track);
			return new { _id = track.Id, time = track.Time, level = track.Level, isFail = track.IsFail, owner = track.Owner, number = number.ToString(), countryCode = owner.CountryCode, nickname = owner.Nickname, url = Url + "/v1/tracks/" + track.Id + "/file" };
		}

		User Owner(ServerData.Track track)
		{
			return Data.Users.Find(u => u.Id == track.Owner) ?? new User { Nickname = "", CountryCode = "" };
		}

		static object Info(User u)
		{
			return u == null ? null : new { _id = u.Id, nickname_HR = u.Nickname, rating_HR = u.Rating, countryCode = u.CountryCode, lastEntry = u.LastEntry.ToString("o") };
		}

		static object TokenInfo(User u)
		{
			return new { tokenAccess = u.Access, tokenRefresh = u.Refresh, userId = u.Id };
		}

		static int Limit(NameValueCollection query)
		{
			int limit;
			return int.TryParse(query["limit"], out limit) && limit >= 0 ? limit : int.MaxValue;
		}

		static string Field(Dictionary<string, string> fields, string name)
		{
			string value;
			return fields.TryGetValue(name, out value) && value != null ? value : "";
		}

		static object Error(string code, string message)
		{
			return new { code, message };
		}

		static int Fail(int status, string code, string message, out object answer)
		{
			answer = Error(code, message);
			return status;
		}

		// multipart/form-data: text parts go to fields, the file part is returned
		static byte[] ReadMultipart(byte[] body, string boundary, Dictionary<string, string> fields)
		{
			byte[] file = null;
			byte[] mark = Encoding.ASCII.GetBytes("--" + boundary);
			int start = IndexOf(body, mark, 0);
			while (start >= 0)
			{
				int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
				int next = IndexOf(body, mark, start + mark.Length);
				if (headEnd < 0 || next < 0)
					break;
				string head = Encoding.UTF8.GetString(body, start, headEnd - start);
				byte[] content = body.Skip(headEnd + 4).Take(next - 2 - headEnd - 4).ToArray();
				int nameAt = head.IndexOf("name=");
				string name = nameAt < 0 ? "" : head.Substring(nameAt + 5).Split(';', '\r')[0].Trim('"');
				if (head.Contains("filename="))
					file = content;
				else
					fields[name] = Encoding.UTF8.GetString(content);
				start = next;
			}
			return file;
		}

		static int IndexOf(byte[] data, byte[] part, int from)
		{
			for (int i = from; i <= data.Length - part.Length; i++)
			{
				int j = 0;
				while (j < part.Length && data[i + j] == part[j])
					j++;
				if (j == part.Length)
					return i;
			}
			return -1;
		}
	}
}
