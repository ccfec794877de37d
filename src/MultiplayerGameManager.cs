/*
 * Keeps the multiplayer state of a Unity game in a singleton component. It fetches league
 * thresholds and placement rewards from an HTTP server, turns a player's rating into ranks and
 * leagues, loads leaderboards and player positions, uploads and filters tracks, and fills a local
 * race room according to the chosen multiplayer mode. Each request goes through LLNetworkManager
 * with a response handler. A 200 response is parsed into fields such as leaguesInfo and
 * rewardsValues, which the rating properties and rank methods read. A 401 response is parsed into
 * ErrorInfo and raised through NetworkUserManager.OnGetUnauthorizedError, which Awake subscribes
 * to. League data must have arrived before the rank methods run, because several of them index
 * leaguesInfo.leagues without a null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;


    /// <summary>
    /// Gets its single shared instance through SingletonMonoBehaviour. Its Awake and OnDestroy
    /// overrides call the base versions, first in Awake and last in OnDestroy.
    /// </summary>
    public class MultiplayerGameManager : SingletonMonoBehaviour<MultiplayerGameManager> 
    {
        public static Action OnGetUnauthorizedError;

		/// <summary>
		/// Raised by OnGetTopWorldUsers with the parsed list after a successful world leaderboard
		/// request. The country and friends events work the same way through their own handlers.
		/// </summary>
		public static Action<List<NetworkUser>> OnGetTopWorldRatingPlayers;
        public static Action<List<NetworkUser>> OnGetTopCountryRatingPlayers;
        public static Action<List<NetworkUser>> OnGetTopFriendsRatingPlayers;

        /// <summary>
        /// Positions in leaguesInfo.leagues whose points give each league's opening rating. The
        /// server array must hold at least four entries for the Platina lookup to stay in range.
        /// </summary>
        public const int INDEX_SILVER_LEAGUE = 1;
        public const int INDEX_GOLD_LEAGUE = 2;
        public const int INDEX_PLATINA_LEAGUE = 3;

        /// <summary>
        /// Positions in rewardsValues, one per finishing place. The fourth-place property needs at
        /// least four entries.
        /// </summary>
        public const int INDEX_FIRST_POSITION_REWARD = 0;
        public const int INDEX_SECOND_POSITION_REWARD = 1;
        public const int INDEX_THIRD_POSITION_REWARD = 2;
        public const int INDEX_FOURTH_POSITION_REWARD = 3;

        /// <summary>
        /// Returns the server's scoreDelta, the number of rating points per rank above the last
        /// listed league (see GetRank). Before league data arrives it returns int.MaxValue, not
        /// zero.
        /// </summary>
        public int DeltaRating
        {
            get
            {
                return (leaguesInfo != null) ? leaguesInfo.scoreDelta : int.MaxValue;
            }
        }

        /// <summary>
        /// Compares the number of passed levels with the threshold set in the inspector. For
        /// example, a threshold of 10 and exactly 10 passed levels gives true.
        /// </summary>
        public bool IsMultiplayerAvailable
		{
			get
			{
				return (SingletonMonoBehaviour<StatisticsManager>.Instance.LevelsPass >= countLevelPassToUnlockMultiplayer);
			}
		}

        public int CountLevelsToUnlockMultiplayer
        {
            get
            {
                return countLevelPassToUnlockMultiplayer;
            }
        }

		public bool IsRecievedLeaguesValues
        {
            get
            {
                return isRecievedLeaguesValues;
            }
        }

        public bool IsRecievedRewardsValues
        {
            get
            {
                return isRecievedRewardsValues;
            }
        }

        public bool IsTopWorldPlayersRecieved
        {
            get
            {
                return isTopWorldPlayersRecieved;
            }
        }

        public bool IsTopCountryPlayersRecieved
        {
            get
            {
                return isTopCountryPlayersRecieved;
            }
        }

        public bool IsTopFriendsPlayersRecieved
        {
            get
            {
                return isTopFriendsPlayersRecieved;
            }
        }

        /// <summary>
        /// Reads the current user's rating with no null check, so a signed-in NetworkUser must
        /// exist. The rating is mapped through GetCurrentLeague.
        /// </summary>
        public LeagueType CurrentLeague
        {
            get
            {
                return GetCurrentLeague(NetworkUserManager.Instance.CurrentNetworkUser.Rating);
            }
        }

        /// <summary>
        /// Scans ShopManager's character list once for the first item tagged with the Silver league
        /// and caches it. If no item matches, the field stays null and the scan runs again on every
        /// access. The Gold and Platina properties below follow the same pattern.
        /// </summary>
        public StoreItemCharacter CachedSilverStoreCharacter
        {
            get
            {
                if (cachedSilverStoreCharacter == null)
                {
                    for (int i = 0, length = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters.Count; i < length; i++)
                    {
                        StoreItemCharacter storeItemCharacter = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters[i];
                        if (storeItemCharacter != null)
                        {
                            if (storeItemCharacter.SpecialLeagueType == LeagueCharacterEnum.Silver)
                            {
                                cachedSilverStoreCharacter = storeItemCharacter;
                                break;
                            }
                        }
                    }
                }
                return cachedSilverStoreCharacter;
            }
        }

        public StoreItemCharacter CachedGoldStoreCharacter
        {
            get
            {
                if (cachedGoldStoreCharacter == null)
                {
                    for (int i = 0, length = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters.Count; i < length; i++)
                    {
                        StoreItemCharacter storeItemCharacter = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters[i];
                        if (storeItemCharacter != null)
                        {
                            if (storeItemCharacter.SpecialLeagueType == LeagueCharacterEnum.Gold)
                            {
                                cachedGoldStoreCharacter = storeItemCharacter;
                                break;
                            }
                        }
                    }
                }
                return cachedGoldStoreCharacter;
            }
        }

        public StoreItemCharacter CachedPlatinaStoreCharacter
        {
            get
            {
                if (cachedPlatinaStoreCharacter == null)
                {
                    for (int i = 0, length = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters.Count; i < length; i++)
                    {
                        StoreItemCharacter storeItemCharacter = SingletonMonoBehaviour<ShopManager>.Instance.StoreItemsCharacters[i];
                        if (storeItemCharacter != null)
                        {
                            if (storeItemCharacter.SpecialLeagueType == LeagueCharacterEnum.Platina)
                            {
                                cachedPlatinaStoreCharacter = storeItemCharacter;
                                break;
                            }
                        }
                    }
                }
                return cachedPlatinaStoreCharacter;
            }
        }

		/// <summary>
		/// True only when all of these hold: the stored flag says the reward was not yet received,
		/// league values have arrived, the rating reaches the Silver threshold, and the Silver
		/// character exists and is not bought. The Gold and Platina versions below differ only in
		/// the flag key, the threshold and the character.
		/// </summary>
		public bool IsSilverLeagueRewardAvailable
		{
			get
			{
                var result = !CustomPlayerPrefs.GetBool("Is_silver_league_reward_recieved");
				result &= IsRecievedLeaguesValues;
				// Unlike &&, the &= operator always evaluates its right side, so
				// CurrentNetworkUser must be non-null even when an earlier condition has already
				// failed.
				result &= networkUserManager.CurrentNetworkUser.Rating >= RatingForSilverLeagueOpen;
				result &= CachedSilverStoreCharacter != null;
				// The check switches to && here so that Bought is read only after the character
				// was found; a null character would otherwise throw.
				result = result && !CachedSilverStoreCharacter.Bought;
				return result;
			}
		}

		public bool IsGoldLeagueRewardAvailable
		{
			get
			{
                var result = !CustomPlayerPrefs.GetBool("Is_gold_league_reward_recieved");
				result &= IsRecievedLeaguesValues;
                result &= networkUserManager.CurrentNetworkUser.Rating >= RatingForGoldLeagueOpen;
				result &= CachedGoldStoreCharacter != null;
				result = result && !CachedGoldStoreCharacter.Bought;
				return result;
			}
		}

		public bool IsPlatinaLeagueRewardAvailable
		{
			get
			{
                var result = !CustomPlayerPrefs.GetBool("Is_platina_league_reward_recieved");
				result &= IsRecievedLeaguesValues;
                result &= networkUserManager.CurrentNetworkUser.Rating >= RatingForPlatinaLeagueOpen;
				result &= CachedPlatinaStoreCharacter != null;
				result = result && !CachedPlatinaStoreCharacter.Bought;
				return result;
			}
		}

		/// <summary>
		/// True when any one of the three league rewards can be claimed. Each check needs the
		/// current user to be present.
		/// </summary>
		public bool IsLeagueRewardAvailable
		{
			get
			{
                return IsSilverLeagueRewardAvailable || IsGoldLeagueRewardAvailable || IsPlatinaLeagueRewardAvailable;
			}
		}

        /// <summary>
        /// Opening rating of the Silver league, or 0 before leagues arrive. Because all three
        /// thresholds read 0 before loading, GetCurrentLeague reports Platina for any non-negative
        /// rating until the data is in.
        /// </summary>
        public int RatingForSilverLeagueOpen
        {
            get
            {
                return (leaguesInfo != null && leaguesInfo.leagues != null) ? leaguesInfo.leagues[INDEX_SILVER_LEAGUE].points : 0;
            }
        }

        public int RatingForGoldLeagueOpen
        {
            get
            {
                return (leaguesInfo != null && leaguesInfo.leagues != null) ? leaguesInfo.leagues[INDEX_GOLD_LEAGUE].points : 0;
            }
        }

        public int RatingForPlatinaLeagueOpen
        {
            get
            {
                return (leaguesInfo != null && leaguesInfo.leagues != null) ? leaguesInfo.leagues[INDEX_PLATINA_LEAGUE].points : 0;
            }
        }

		/// <summary>
		/// Reward points for first place, or 0 until GetRewardsValues succeeds. The next three
		/// properties read the second to fourth entries the same way.
		/// </summary>
		public int RewardFirstPlace
		{
			get
			{
                return (rewardsValues != null) ? rewardsValues[INDEX_FIRST_POSITION_REWARD].points : 0;
			}
		}

		public int RewardSecondPlace
		{
			get
			{
                return (rewardsValues != null) ? rewardsValues[INDEX_SECOND_POSITION_REWARD].points : 0;
			}
		}

		public int RewardThirdPlace
		{
			get
			{
                return (rewardsValues != null) ? rewardsValues[INDEX_THIRD_POSITION_REWARD].points : 0;
			}
		}

		public int RewardFourthPlace
		{
			get
			{
                return (rewardsValues != null) ? rewardsValues[INDEX_FOURTH_POSITION_REWARD].points : 0;
			}
		}

        /// <summary>
        /// Exposes the raw league array from the server, or null while no league data has been
        /// received.
        /// </summary>
        public NetworkLeagueInfo[] NetworkLeaguesInfos
        {
            get
            {
                return (leaguesInfo != null) ? leaguesInfo.leagues : null;
            }
        }

        /// <summary>
        /// Number of passed levels that unlocks multiplayer, set in the inspector.
        /// </summary>
        [SerializeField]
        private int countLevelPassToUnlockMultiplayer;
        /// <summary>
        /// Cached in Awake from NetworkUserManager.Instance; the reward-availability checks read
        /// the current user through it.
        /// </summary>
        private NetworkUserManager networkUserManager;
        /// <summary>
        /// Filled by GetRewardsValues and indexed by the INDEX_*_POSITION_REWARD constants.
        /// </summary>
        private NetworkRewardsInfo[] rewardsValues;
        /// <summary>
        /// Filled by GetLeaguesValues. Every threshold property and rank method reads it; the ones
        /// without a guard throw while it is null.
        /// </summary>
        private NetworkLeaguesInfo leaguesInfo;

        private StoreItemCharacter cachedSilverStoreCharacter;
        private StoreItemCharacter cachedGoldStoreCharacter;
        private StoreItemCharacter cachedPlatinaStoreCharacter;
        /// <summary>
        /// The five received flags are set to true after a successful response and are never reset
        /// to false in this class.
        /// </summary>
        private bool isRecievedLeaguesValues;
        private bool isRecievedRewardsValues;
        private bool isTopWorldPlayersRecieved;
        private bool isTopCountryPlayersRecieved;
        private bool isTopFriendsPlayersRecieved;

        /// <summary>
        /// Raised by OnGetDataRequestToken with the raw downloaded bytes.
        /// </summary>
        public static event Action<byte[]> OnDataLoaded;

        /// <summary>
        /// Error codes compared with ErrorInfo.code in NetworkUserManager_OnGetUnauthorizedError;
        /// each one selects a different reaction.
        /// </summary>
        private const string PARALLEL_ENTER = "PARALLEL_ENTER";
        private const string ACCOUNT_ALREADY_EXIST = "ACCOUNT_ALREADY_EXIST";
        private const string TOKEN_EXPIRED = "TOKEN_EXPIRED";

        /// <summary>
        /// Initializes LLNetworkManager before any request can be sent. It then subscribes to
        /// NetworkUserManager's static events: successful user data triggers the rewards fetch, and
        /// every 401 handled in this class ends in the unauthorized handler.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            LLNetworkManager.Initialize();

            NetworkUserManager.OnGetUserDataInfo += NetworkUserManager_OnGetUserDataInfo;
            NetworkUserManager.OnGetUnauthorizedError += NetworkUserManager_OnGetUnauthorizedError;
            networkUserManager = NetworkUserManager.Instance;
            AwakeUnityNetwork();
        }

        /// <summary>
        /// Removes the same two handlers added in Awake, so the static events stop calling into a
        /// destroyed component.
        /// </summary>
        protected override void OnDestroy()
        {
            NetworkUserManager.OnGetUserDataInfo -= NetworkUserManager_OnGetUserDataInfo;
            NetworkUserManager.OnGetUnauthorizedError -= NetworkUserManager_OnGetUnauthorizedError;
            OnDestroyUnityNetwork();
            base.OnDestroy();
        }

        /// <summary>
        /// Walks adjacent pairs of leagues and returns the number of the first league whose
        /// successor starts above the user's rating; at or past the last threshold it returns the
        /// last league's number. For example, with points [0,100,300,600], league numbers [1,2,3,4]
        /// and rating 150, it returns 2. The strict &lt; means a rating of exactly 100 gives 2 here
        /// but 1 in GetRank. Unlike GetRank, it never adds the scoreDelta steps above the last
        /// league. It returns 0 when no user is signed in.
        /// </summary>
        public int GetCurrentRank()
        {
            int result = 0;
            if (NetworkUserManager.Instance.CurrentNetworkUser != null)
            {
                var userRating = NetworkUserManager.Instance.CurrentNetworkUser.Rating;
                // Stopping one short of Length keeps i + 1 in range. Pairs with a null entry are
                // skipped.
                for (int i = 0; i < leaguesInfo.leagues.Length - 1; i++)
                {
                    var currentLeague = leaguesInfo.leagues[i];
                    var nextLeague = leaguesInfo.leagues[i + 1];
                    if (currentLeague != null && nextLeague != null)
                    {
                        if (userRating < nextLeague.points)
                        {
                            result = currentLeague.league;
                            return result;
                        }
                    }
                }
                return leaguesInfo.leagues[leaguesInfo.leagues.Length - 1].league;
            }
            return result;
        }

        /// <summary>
        /// Returns the rating at which the next rank begins. Above the last listed league, ranks
        /// repeat every scoreDelta points. For example, with the last league at 600 points,
        /// scoreDelta 200 and rating 750, the difference is 150, floor(0.75) + 1 = 1, and the
        /// result is 800. Below that, it reads leagues[userRank], which relies on league numbers
        /// being their array index plus one. It returns 0 without a user or without league data.
        /// </summary>
        public int GetNextRankRating(int rating)
        {
            if (NetworkUserManager.Instance.CurrentNetworkUser != null && leaguesInfo != null)
            {
                int userRank = GetRank(rating);
                NetworkLeagueInfo lastLeague = leaguesInfo.leagues[leaguesInfo.leagues.Length - 1];
                if (userRank >= lastLeague.league && leaguesInfo.scoreDelta > 0)
                {
                    int ratingDifference = rating - lastLeague.points;
                    int nextLevel = (int)Mathf.Floor((float)ratingDifference / leaguesInfo.scoreDelta) + 1;
                    return lastLeague.points + nextLevel * leaguesInfo.scoreDelta;
                }

                return leaguesInfo.leagues[userRank].points;
            }
            return 0;
        }

        /// <summary>
        /// Returns the rating at which the current rank began. In the example above (last league at
        /// 600, scoreDelta 200), rating 750 gives floor(0.75) = 0, so the result is 600. For a
        /// listed league it reads leagues[userRank - 1]; with points [0,100,300,600], rating 150 is
        /// rank 2, which gives 100.
        /// </summary>
        public int GetCurrentRankRating(int rating)
        {
            if (NetworkUserManager.Instance.CurrentNetworkUser != null && leaguesInfo != null)
            {
                int userRank = GetRank(rating);
                NetworkLeagueInfo lastLeague = leaguesInfo.leagues[leaguesInfo.leagues.Length - 1];
                if (userRank >= lastLeague.league && leaguesInfo.scoreDelta > 0)
                {
                    int ratingDifference = rating - lastLeague.points;
                    int nextLevel = (int)Mathf.Floor((float)ratingDifference / leaguesInfo.scoreDelta);
                    return lastLeague.points + nextLevel * leaguesInfo.scoreDelta;
                }

                return leaguesInfo.leagues[userRank - 1].points;
            }
            return 0;
        }

        /// <summary>
        /// Maps any rating to a rank number. Inside the listed leagues, a rating equal to a
        /// league's threshold still counts as the league below (&lt;=). Past the last threshold,
        /// one rank is added per full scoreDelta. With points [0,100,300,600], numbers 1 to 4 and
        /// delta 200: rating 600 gives 3, rating 601 gives 4, and rating 800 gives 4 + 1 = 5. It
        /// checks for a signed-in user but not for null leaguesInfo.
        /// </summary>
        public int GetRank(int rating)
        {
            int result = 0;
            if (NetworkUserManager.Instance.CurrentNetworkUser != null)
            {
                for (int i = 0; i < leaguesInfo.leagues.Length - 1; i++)
                {
                    var currentLeague = leaguesInfo.leagues[i];
                    var nextLeague = leaguesInfo.leagues[i + 1];
                    if (currentLeague != null && nextLeague != null)
                    {
                        if (rating <= nextLeague.points)
                        {
                            result = currentLeague.league;
                            return result;
                        }
                    }
                }

                // This point is reached only when no listed pair contained the rating, that is,
                // above the last threshold or when null entries were skipped.
                NetworkLeagueInfo lastLeague = leaguesInfo.leagues[leaguesInfo.leagues.Length - 1];
                if (rating >= lastLeague.points && leaguesInfo.scoreDelta > 0)
                {
                    int ratingDifference = rating - lastLeague.points;
                    int nextLevel = (int)Mathf.Floor((float)ratingDifference / leaguesInfo.scoreDelta);
                    return  lastLeague.league + nextLevel;
                }

                return leaguesInfo.leagues[leaguesInfo.leagues.Length - 1].league;
            }
            return result;
        }

        /// <summary>
        /// Returns -1 when no league data is loaded, so callers can tell "unknown" apart from a
        /// real league number.
        /// </summary>
        public int GetMaxRank()
        {
            int result = -1;
            if (leaguesInfo != null && leaguesInfo.leagues != null && leaguesInfo.leagues.Length > 0)
            {
                result = leaguesInfo.leagues[leaguesInfo.leagues.Length - 1].league;
            }
            return result;
        }

        /// <summary>
        /// Inverse of GetRank for thresholds. Ranks above the maximum extend by scoreDelta: with
        /// max rank 4, last league at 600 and delta 200, rank 6 gives 600 + 2 × 200 = 1000. Lower
        /// ranks read leagues[rank - 1], so rank 2 gives the second entry's points. leaguesInfo
        /// itself must already be set.
        /// </summary>
        public int GetRatingValueForRank(int rank)
        {
            if (leaguesInfo.leagues != null)
            {
                if (rank > GetMaxRank())
                {
                    return leaguesInfo.leagues[leaguesInfo.leagues.Length - 1].points + (rank - GetMaxRank()) * leaguesInfo.scoreDelta;
                }
                return leaguesInfo.leagues[rank - 1].points;
            }
            return 0;
        }

        /// <summary>
        /// Compares the rating with the Silver, Gold and Platina thresholds in ascending order.
        /// Because the comparison is strict, a rating equal to a threshold already counts as the
        /// higher league.
        /// </summary>
        public LeagueType GetCurrentLeague(int rating)
        {
            if (rating < RatingForSilverLeagueOpen)
            {
                return LeagueType.Bronze;
            }

            if (rating < RatingForGoldLeagueOpen)
            {
                return LeagueType.Silver;
            }

            if (rating < RatingForPlatinaLeagueOpen)
            {
                return LeagueType.Gold;
            }

            return LeagueType.Platina;
        }

        /// <summary>
        /// Sends GET /v1/users/{userId} with the id appended as is. The callback receives
        /// nickname_HR only on a 200 response with a parsed message. Any other outcome never calls
        /// back, and a 401 is forwarded to the unauthorized handler.
        /// </summary>
        public void GetNicknameByUserId(string userId, Action<string> callback)
        {
            StringBuilder urlRequest = new StringBuilder(LLHTTPSettings.ServerURL());
            urlRequest.Append("/v1/users/");
            urlRequest.Append(userId);

            LLNetworkManager.SendGETRequest(urlRequest.ToString(), null, (response) =>
            {
                if (response != null && response.StatusCode == 200)
                {
                    NetworkUserData userData = UnityEngine.JsonUtility.FromJson<NetworkUserData>(response.DataAsText);
                    if (userData != null && userData.message != null)
                    {
                        var result = userData.message.nickname_HR;
                        if (callback != null)
                        {
                            callback(result);
                        }
                    }
                }
                else if (response != null && response.StatusCode == 401)
                {
                    ErrorInfo errorInfo = UnityEngine.JsonUtility.FromJson<ErrorInfo>(response.DataAsText);
                    if (NetworkUserManager.OnGetUnauthorizedError != null && errorInfo != null)
                    {
                        NetworkUserManager.OnGetUnauthorizedError(errorInfo);
                    }
                }
            });
        }

        /// <summary>
        /// Parses the body with Newtonsoft as a string-to-int map. If the "position" key is
        /// missing, TryGetValue leaves 0. The country and friends methods below differ only in the
        /// path. On failure the callback is not invoked.
        /// </summary>
        public void GetCurrentUserWorldPosition(Action<int> callback)
        {
            StringBuilder urlRequest = new StringBuilder(LLHTTPSettings.ServerURL());
            urlRequest.Append("/v1/rating/position/world");

            LLNetworkManager.SendGETRequest(urlRequest.ToString(), null, (response) =>
            {
                if (response != null && response.StatusCode == 200)
                {
                    var jsonData = JsonConvert.DeserializeObject<Dictionary<string, int>>(response.DataAsText);
                    int position = 0;
                    jsonData.TryGetValue("position", out position);

                    if (callback != null)
                    {
                        callback(position);
                    }
                }
                else if (response != null && response.StatusCode == 401)
                {
                    ErrorInfo errorInfo = UnityEngine.JsonUtility.FromJson<ErrorInfo>(response.DataAsText);
                    if (NetworkUserManager.OnGetUnauthorizedError != null && errorInfo != null)
                    {
                        NetworkUserManager.OnGetUnauthorizedError(errorInfo);
                    }
                }
            });
        }

        public void GetCurrentUserCountryPosition(Action<int> callback)
        {
            StringBuilder urlRequest = new StringBuilder(LLHTTPSettings.ServerURL());
            urlRequest.Append("/v1/rating/position/country");

            LLNetworkManager.SendGETRequest(urlRequest.ToString(), null, (response) =>
            {
                if (response != null && response.StatusCode == 200)
                {
                    var jsonData = JsonConvert.DeserializeObject<Dictionary<string, int>>(response.DataAsText);
                    int position = 0;
                    jsonData.TryGetValue("position", out position);

                    if (callback != null)
                    {
                        callback(position);
                    }
                }
                else if (response != null && response.StatusCode == 401)
                {
                    ErrorInfo errorInfo = UnityEngine.JsonUtility.FromJson<ErrorInfo>(response.DataAsText);
                    if (NetworkUserManager.OnGetUnauthorizedError != null && errorInfo != null)
                    {
                        NetworkUserManager.OnGetUnauthorizedError(errorInfo);
                    }
                }
            });
        }

        public void GetCurrentUserFriendsPosition(Action<int> callback)
        {
            StringBuilder urlRequest = new StringBuilder(LLHTTPSettings.ServerURL());
            urlRequest.Append("/v1/rating/position/friends");

            LLNetworkManager.SendGETRequest(urlRequest.ToString(), null, (response) =>
            {
                if (response != null && response.StatusCode == 200)
                {
                    var jsonData = JsonConvert.DeserializeObject<Dictionary<string, int>>(response.DataAsText);
                    int position = 0;
                    jsonData.TryGetValue("position", out position);

                    if (callback != null)
                    {
                        callback(position);
                    }
                }
                else if (response != null && response.StatusCode == 401)
                {
                    ErrorInfo errorInfo = UnityEngine.JsonUtility.FromJson<ErrorInfo>(response.DataAsText);
                    if (NetworkUserManager.OnGetUnauthorizedError != null && errorInfo != null)
                    {
                        NetworkUserManager.OnGetUnauthorizedError(errorInfo);
                    }
                }
            });
        }

        /// <summary>
        /// The endpoint returns a bare integer as its body. A body that does not parse yields 0
        /// instead of skipping the callback.
        /// </summary>
        public void GetOnlinePlayersNumber(Action<int> callback)
        {
            StringBuilder urlRequest = new StringBuilder(LLHTTPSettings.ServerURL());
            urlRequest.Append("/v1/users/active/count");

            LLNetworkManager.SendGETRequest(urlRequest.ToString(), null, (response) =>
            {
                if (response != null && response.StatusCode == 200)
                {
                    int onlinePlayers = 0;
                    if (!Int32.TryParse(response.DataAsText, out onlinePlayers))
                    {
                        onlinePlayers = 0;
                    }

                    if (callback != null)
                    {
                        callback(onlinePlayers);
                    }
                }
                else if (response != null && response.StatusCode == 401)
                {
                    ErrorInfo errorInfo = UnityEngine.JsonUtility.FromJson<ErrorInfo>(response.DataAsText);
                    if (NetworkUserManager.OnGetUnauthorizedError != null && errorInfo != null)
                    {
                        NetworkUserManager.OnGetUnauthorizedError(errorInfo);
                    }
                }
            });
        }

        /// <summary>
        /// Turns every pair into "key=value&amp;" with no URL encoding, so {a:1, b:2} becomes
        /// /v1/tracks?a=1&amp;b=2&amp; with a trailing ampersand. The caller's callback gets the
        /// raw response, so status checks, including 401, are the caller's job.
        /// </summary>
        public void LoadLevelByFilter(Dictionary<string, string> parameters, Action<BestHTTP.HTTPResponse> callback)
        {
            StringBuilder tageStringBuilder = new StringBuilder("/v1/tracks?");
            if(parameters != null)
            {
                foreach(var pair in parameters)
                {
                    tageStringBuilder.Append(pair.Key);
                    tageStringBuilder.Append("=");
                    tageStringBuilder.Append(pair.Value);
                    tageStringBuilder.Append("&");
                }
            }
            CustomDebug.Log(LLHTTPSettings.ServerURL() + tageStringBuilder.ToString());
            LLNetworkManager.SendGETRequest(LLHTTPSettings.ServerURL() + tageStringBuilder.ToString(), null, callback);
        }

        /// <summary>
        /// Sends the level bytes as a multipart POST together with the form parameters. Nothing is
        /// sent if either argument is null. The response is only logged.
        /// </summary>
        public void UploadLevel(byte[] buffer, Dictionary<string, string> parameters)
        {
            if (parameters != null && buffer != null)
            {
                LLNetworkManager.SendPOSTRequest(LLHTTPSettings.ServerURL() + "/v1/tracks", parameters, buffer, BestHTTP.Forms.HTTPFormUsage.Multipart, OnPostRequestToken, null);
            }
        }

        /// <summary>
        /// Posts the place result as RawJSon form usage with no byte buffer. Nothing is sent for
        /// null parameters, and the response is only logged.
        /// </summary>
        public void SendPlace(Dictionary<string, string> parameters)
        {
            if (parameters != null)
            {
                LLNetworkManager.SendPOSTRequest(LLHTTPSettings.ServerURL() + "/v1/tracks/rating", parameters, null, BestHTTP.Forms.HTTPFormUsage.RawJSon, OnPostPlaceRequestToken, null);
            }
        }

		/// <summary>
		/// Requests /v1/rating/world?limit=N. The result is delivered through the
		/// OnGetTopWorldRatingPlayers event, not a callback. The country and friends versions below
		/// mirror this one.
		/// </summary>
		public void GetTopWorldPlayers(int limit)
		{
			StringBuilder urlRequest = new StringBuilder(LLHTTPSettings.ServerURL());
			urlRequest.Append("/v1/rating/world?");
			urlRequest.Append("limit");
			urlRequest.Append("=");
			urlRequest.Append(limit.ToString());

			LLNetworkManager.SendGETRequest(urlRequest.ToString(), null, OnGetTopWorldUsers);
		}

		public void GetTopCountryPlayers(int limit)
		{
			StringBuilder urlRequest = new StringBuilder(LLHTTPSettings.ServerURL());
			urlRequest.Append("/v1/rating/country?");
			urlRequest.Append("limit");
			urlRequest.Append("=");
			urlRequest.Append(limit.ToString());

			LLNetworkManager.SendGETRequest(urlRequest.ToString(), null, OnGetTopCountryUsers);
		}

		public void GetTopFriendsPlayers(int limit)
		{
			StringBuilder urlRequest = new StringBuilder(LLHTTPSettings.ServerURL());
			urlRequest.Append("/v1/rating/friends?");
			urlRequest.Append("limit");
			urlRequest.Append("=");
			urlRequest.Append(limit.ToString());

			LLNetworkManager.SendGETRequest(urlRequest.ToString(), null, OnGetTopFriendsUsers);
		}

        /// <summary>
        /// Stores the rewards array and sets the received flag only when parsing gave a non-null
        /// array. There is no callback, so consumers check IsRecievedRewardsValues or read the
        /// Reward* properties.
        /// </summary>
        public void GetRewardsValues()
        {
            LLNetworkManager.SendGETRequest( LLHTTPSettings.ServerURL() + "/v1/rewards", null, (response) => 
            {
                if (response != null && response.StatusCode == 200)
                {
                    rewardsValues = JsonConvert.DeserializeObject<NetworkRewardsInfo[]>(response.DataAsText);
                    if (rewardsValues != null)
                    {
                        isRecievedRewardsValues = true;
                    }
                }
                else if (response != null && response.StatusCode == 401)
                {
                    ErrorInfo errorInfo = UnityEngine.JsonUtility.FromJson<ErrorInfo>(response.DataAsText);
                    if (NetworkUserManager.OnGetUnauthorizedError != null && errorInfo != null)
                    {
                        NetworkUserManager.OnGetUnauthorizedError(errorInfo);
                    }
                }
            });
        }

        /// <summary>
        /// On a 200 response with parsed data, it stores the leagues, sets the flag and calls
        /// callback(true), then refreshes StatisticsManager.CurrentRank. Because of that order, a
        /// callback that reads CurrentRank still sees the old value. Any non-200 or null response
        /// calls callback(false). A 200 response whose body parses to null calls neither.
        /// </summary>
        public void GetLeaguesValues(Action<bool> callback)
        {
            LLNetworkManager.SendGETRequest(LLHTTPSettings.ServerURL() + "/v1/leagues", null, (response) =>
            {
                if (response != null && response.StatusCode == 200)
                {
                    leaguesInfo = JsonConvert.DeserializeObject<NetworkLeaguesInfo>(response.DataAsText);
                    if (leaguesInfo != null)
                    {
                        isRecievedLeaguesValues = true;

                        if (callback != null)
                            callback(true);

                        // GetCurrentRank returns 0 here when no user is signed in.
                        SingletonMonoBehaviour<StatisticsManager>.Instance.CurrentRank = SingletonMonoBehaviour<MultiplayerGameManager>.Instance.GetCurrentRank();
                    }
                }
                else 
                {
                    if (response != null && response.StatusCode == 401)
                    {
                        ErrorInfo errorInfo = UnityEngine.JsonUtility.FromJson<ErrorInfo>(response.DataAsText);
                        if (NetworkUserManager.OnGetUnauthorizedError != null && errorInfo != null)
                        {
                            NetworkUserManager.OnGetUnauthorizedError(errorInfo);
                        }
                    }

                    if(callback != null)
                        callback(false);
                }
            });
        }

        /// <summary>
        /// Returns the localization key for the current league. Platina maps to the key ending in
        /// "emerald". Like CurrentLeague, it needs a signed-in user.
        /// </summary>
        public string GetCurrentLeagueName()
        {
            switch(CurrentLeague)
            {
                case LeagueType.Bronze:
                    return "ui.leaderboard.score.bronze";
                case LeagueType.Silver:
                    return "ui.leaderboard.score.silver";
                case LeagueType.Gold:
                    return "ui.leaderboard.score.gold";
                case LeagueType.Platina:
                    return "ui.leaderboard.score.emerald";
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the threshold of the league after the current one. 0 marks Platina, which has no
        /// next league.
        /// </summary>
        public int GetNextLeagueValueRatingValue()
        {
            int result = 0;
            switch (CurrentLeague)
            {
                case LeagueType.Bronze:
                    return RatingForSilverLeagueOpen;
                case LeagueType.Silver:
                    return RatingForGoldLeagueOpen;
                case LeagueType.Gold:
                    return RatingForPlatinaLeagueOpen;
                case LeagueType.Platina:
                    return 0;
            }
            return result;
        }

        /// <summary>
        /// First step of a two-step download. It reads the first result's url from the JSON listing
        /// and fetches it, and OnGetDataRequestToken then raises OnDataLoaded with the bytes. The
        /// status code is not checked before parsing.
        /// </summary>
        private void OnGetRequestToken(BestHTTP.HTTPResponse response)
        {
            if (response != null)
            {
                CustomDebug.Log("OnGetRequestToken");
                CustomDebug.Log("DataAsText" + response.DataAsText);
                CustomDebug.Log("Message" + response.Message);

                NetworkData networkData = UnityEngine.JsonUtility.FromJson<NetworkData>(response.DataAsText);
                if (networkData != null && networkData.results.Length > 0)
                {
                    NetworkDataInfo networkDataInfo = networkData.results[0];
                    if (networkDataInfo != null && !string.IsNullOrEmpty(networkDataInfo.url))
                    {
                        LLNetworkManager.SendGETRequest(networkDataInfo.url, null, OnGetDataRequestToken);
                    }
                }
            }
        }

        /// <summary>
        /// Raises OnDataLoaded only when the body bytes exist and at least one subscriber is
        /// attached.
        /// </summary>
        private void OnGetDataRequestToken(BestHTTP.HTTPResponse response)
        {
            if (response != null)
            {
                CustomDebug.Log("OnGetDataRequestToken");
                if (response.Data != null && OnDataLoaded != null)
                {
                    OnDataLoaded(response.Data);
                }
            }
        }

        /// <summary>
        /// SendPlace's response is only logged; its status is not inspected.
        /// </summary>
        private void OnPostPlaceRequestToken(BestHTTP.HTTPResponse response)
        {
            if (response != null)
            {
                CustomDebug.Log("OnPostRequestToken");
            }
        }

        private void OnPostRequestToken(BestHTTP.HTTPResponse response)
        {
            if (response != null)
            {
                CustomDebug.Log("OnPostRequestToken");
                CustomDebug.Log(response.Message);
            }
        }

        /// <summary>
        /// Parses a user list with JsonUtility and converts each entry through NetworkUser.Create,
        /// dropping null results. It returns an empty list when the results array is empty and null
        /// only when the body fails to parse.
        /// </summary>
        private List<NetworkUser> GetTopUser(BestHTTP.HTTPResponse response)
        {
            List<NetworkUser> result = new List<NetworkUser>();
            NetworkUserData networkUserData = UnityEngine.JsonUtility.FromJson<NetworkUserData>(response.DataAsText);
            if (networkUserData != null)
            {
                for (int i = 0, length = networkUserData.results.Length; i < length; i++)
                {
                    NetworkUser networkUser = NetworkUser.Create(networkUserData.results[i]);
                    if (networkUser != null)
                    {
                        result.Add(networkUser);
                    }
                }
                return result;
            }
            return null;
        }

		/// <summary>
		/// The event is raised and the received flag set only when a subscriber is attached. With
		/// no subscribers, the parsed list is discarded and the flag stays false.
		/// </summary>
		private void OnGetTopWorldUsers(BestHTTP.HTTPResponse response)
		{
			CustomDebug.Log("-----Get Top World Players info response");

			if (response != null && response.StatusCode == 200)
			{
                var worldRatingPlayers = GetTopUser(response);
                if (worldRatingPlayers != null && OnGetTopWorldRatingPlayers != null)
                {
                    OnGetTopWorldRatingPlayers(worldRatingPlayers);
                    isTopWorldPlayersRecieved = true;
                }
			}
            else if (response != null && response.StatusCode == 401)
            {
                ErrorInfo errorInfo = UnityEngine.JsonUtility.FromJson<ErrorInfo>(response.DataAsText);
                if (NetworkUserManager.OnGetUnauthorizedError != null && errorInfo != null)
                {
                    NetworkUserManager.OnGetUnauthorizedError(errorInfo);
                }
            }
		}

		private void OnGetTopCountryUsers(BestHTTP.HTTPResponse response)
		{
			CustomDebug.Log("-----Get Top Country Players info response");

			if (response != null && response.StatusCode == 200)
			{
                var countryRatingPlayers = GetTopUser(response);
                if (countryRatingPlayers != null && OnGetTopCountryRatingPlayers != null)
                {
                    OnGetTopCountryRatingPlayers(countryRatingPlayers);
                    isTopCountryPlayersRecieved = true;
                }
			}
            else if (response != null && response.StatusCode == 401)
            {
                ErrorInfo errorInfo = UnityEngine.JsonUtility.FromJson<ErrorInfo>(response.DataAsText);
                if (NetworkUserManager.OnGetUnauthorizedError != null && errorInfo != null)
                {
                    NetworkUserManager.OnGetUnauthorizedError(errorInfo);
                }
            }
		}

		private void OnGetTopFriendsUsers(BestHTTP.HTTPResponse response)
		{
			CustomDebug.Log("-----Get Top Friends Players info response");
			if (response != null && response.StatusCode == 200)
			{
                var friendsRatingPlayers = GetTopUser(response);
                if (friendsRatingPlayers != null && OnGetTopFriendsRatingPlayers != null)
                {
                    OnGetTopFriendsRatingPlayers(friendsRatingPlayers);
                    isTopFriendsPlayersRecieved = true;
                }
			}
            else if (response != null && response.StatusCode == 401)
            {
                ErrorInfo errorInfo = UnityEngine.JsonUtility.FromJson<ErrorInfo>(response.DataAsText);
                if (NetworkUserManager.OnGetUnauthorizedError != null && errorInfo != null)
                {
                    NetworkUserManager.OnGetUnauthorizedError(errorInfo);
                }
            }
		}
        /// <summary>
        /// Fetches rewards only after NetworkUserManager reports that user data loaded
        /// successfully.
        /// </summary>
        private void NetworkUserManager_OnGetUserDataInfo(bool result)
        {
            if (result)
            {
                GetRewardsValues();
            }
        }

        /// <summary>
        /// Reacts to server error codes. PARALLEL_ENTER shows a popup, logs out and returns to the
        /// main screen. ACCOUNT_ALREADY_EXIST only shows a popup. TOKEN_EXPIRED asks for a new
        /// access token with the refresh token. Any other code is only logged.
        /// </summary>
        private void NetworkUserManager_OnGetUnauthorizedError(ErrorInfo errorInfo)
        {
            if (errorInfo != null)
            {
                CustomDebug.Log(errorInfo.message);
                switch (errorInfo.code)
                {
                    case PARALLEL_ENTER:
                        {
                            GUIManager.ShowMessagePopup(MessagePopup.MessageType.ParallelEnter);
                            NetworkUserManager.Instance.LogOutCurrentUser();
                            GUIManager.ShowNextScreen(ScreenType.Main);
                        }
                        break;
                    case ACCOUNT_ALREADY_EXIST:
                        {
                            GUIManager.ShowMessagePopup(MessagePopup.MessageType.AccountAlreadyExists);
                        }
                        break;
                    case TOKEN_EXPIRED:
                        {
                            // On success, the new access token, refresh token and user id are
                            // saved. A failed request or an unparsable body logs the user out
                            // instead. This handler does not resend the request that got the 401.
                            NetworkUserManager.Instance.GetAcessTokenWithRefreshToken((response) =>
                            {
                                if (response != null && response.StatusCode == 200)
                                {
                                    FacebookTokenInfo facebookTokenInfo = UnityEngine.JsonUtility.FromJson<FacebookTokenInfo>(response.DataAsText);
                                    if (facebookTokenInfo != null)
                                    {
                                        NetworkUserManager.Instance.SaveAuthInfo(facebookTokenInfo.tokenAccess,
                                            facebookTokenInfo.tokenRefresh, facebookTokenInfo.userId);
                                    }
                                    else
                                    {
                                        NetworkUserManager.Instance.LogOutCurrentUser();
                                        GUIManager.ShowNextScreen(ScreenType.Main);
                                    }
                                }
                                else
                                {
                                    NetworkUserManager.Instance.LogOutCurrentUser();
                                    GUIManager.ShowNextScreen(ScreenType.Main);
                                }
                            });
                        }
                        break;
                }
            }
        }

		#region HAPPY_RACING_MULTIPLAYER

        /// <summary>
        /// Prefab references set in the inspector and exposed read-only below.
        /// </summary>
        [SerializeField]
        private GUIMultiplayerPlayerInfoBoard playerBoardPrefab;
        [SerializeField]
        private GUIMultiplayerPlayerPointer pointerPreafb;

        /// <summary>
        /// The level chosen last. Random picks exclude it so the same level does not come up twice
        /// in a row, and tutorial races set it to their level.
        /// </summary>
        private string lastLevelID;

        public string LastLevelID
        {
            get
            {
                return lastLevelID;
            }
        }

		public GUIMultiplayerPlayerInfoBoard PlayerBoardPrefab
		{
			get
			{
				return playerBoardPrefab;
			}
		}

		public GUIMultiplayerPlayerPointer PointerPreafb
		{
			get
			{
				return pointerPreafb;
			}
		}

        /// <summary>
        /// Uses the pack matching StatisticsManager's open multiplayer pack id, or the first pack
        /// if none matches. The id list is copied so that removing the last level does not change
        /// the pack itself. For example, pack [a,b,c] with last pick b chooses from [a,c]. The
        /// result is stored as lastLevelID and returned.
        /// </summary>
        public string GetRandomQuickRaceLevel()
        {
            var packs = SingletonMonoBehaviour<LevelManager>.Instance.MultiplayerPacksList;
            var targetPack = packs.Find(obj => obj.PackId == SingletonMonoBehaviour<StatisticsManager>.Instance.OpenMultiplauerPackID);
            if (targetPack == null)
            {
                targetPack = packs.FirstObject();
            }
            var levelsList = new List<string>(targetPack.LevelsIDsPack);
            if (levelsList.Contains(lastLevelID))
            {
                levelsList.Remove(lastLevelID);
            }
            lastLevelID = levelsList.RandomObject();
            return lastLevelID;
        }

        /// <summary>
        /// Uses the same pack choice as GetRandomQuickRaceLevel and returns that pack's background
        /// type.
        /// </summary>
        public BackgroundType GetBackGroundType()
        {
            var packs = SingletonMonoBehaviour<LevelManager>.Instance.MultiplayerPacksList;
            var targetPack = packs.Find(obj => obj.PackId == SingletonMonoBehaviour<StatisticsManager>.Instance.OpenMultiplauerPackID);
            if (targetPack == null)
            {
                targetPack = packs.FirstObject();
            }
            return targetPack.BackgroundType;
        }

        /// <summary>
        /// Picks from the pack at index 3, or the last pack when there are fewer than four; with
        /// two packs it uses index 1. The previous pick is excluded in the same way as above.
        /// </summary>
        public string GetRandomLevel()
        {
            var levelList = SingletonMonoBehaviour<LevelManager>.Instance.MultiplayerPacksList;
            int index = 3;
            var targetPack = levelList[index < levelList.Count ? index : levelList.Count - 1];
            var levels = new List<string>(targetPack.LevelsIDsPack);
            if (levels.Contains(lastLevelID))
            {
                levels.Remove(lastLevelID);
            }
            lastLevelID = levels.RandomObject();
            return lastLevelID;
        }

        private MultiplayerType multiplayerType;
		/// <summary>
		/// Assigning a value always clears the room first, even when the type does not change, and
		/// then rebuilds it for the new mode. Record fills slot 0 with the local player. Tutorial
		/// uses slot 0 for the player and slot 1 for a recorded bot. WiFi leaves the room empty.
		/// </summary>
		public MultiplayerType CurrentMultiplayerType
		{
			get
			{
				return multiplayerType;
			}
			set
			{
				multiplayerType = value;
                multiplayerRoom.ClearRoom();
                // Starts as LevelManager's current level. The Tutorial branch builds its room on
                // this level, and the quick-race branch replaces it with a random pick.
                var levelid = SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelID;

				switch (multiplayerType)
				{
				    case MultiplayerType.None:
                        {
                            multiplayerRoom.ClearRoom();
                        }
					    break;
				    case MultiplayerType.Record:
                        {
                            // Tutorial phases 2 and 3 run as Record races on the level and
                            // opponent count from TutorialManager entries 1 and 2. They pass that
                            // opponent count both to the track request and to the room
                            // initialization.
                            if (!SingletonMonoBehaviour<StatisticsManager>.Instance.TutorialPassPhase2)
                            {
                                var tutorialData = SingletonMonoBehaviour<TutorialManager>.Instance.Tutorials[1];
                                SingletonMonoBehaviour<RecorderManager>.Instance.SendRequestGetTracks(SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID, tutorialData.tutorialLevelId, tutorialData.opponentsCount);
                                multiplayerRoom.Initialize(tutorialData.tutorialLevelId, tutorialData.opponentsCount, 0);
                                // Recording the tutorial level here means a later random pick will
                                // not return it immediately if the open pack contains it.
                                lastLevelID = tutorialData.tutorialLevelId;
                                UnityEngine.Analytics.Analytics.CustomEvent("tutorial_2_start");
                            }
                            else if (!SingletonMonoBehaviour<StatisticsManager>.Instance.TutorialPassPhase3)
                            {
                                var tutorialData = SingletonMonoBehaviour<TutorialManager>.Instance.Tutorials[2];
                                SingletonMonoBehaviour<RecorderManager>.Instance.SendRequestGetTracks(SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID, tutorialData.tutorialLevelId, tutorialData.opponentsCount);
                                multiplayerRoom.Initialize(tutorialData.tutorialLevelId, tutorialData.opponentsCount, 0);
                                lastLevelID = tutorialData.tutorialLevelId;
                                UnityEngine.Analytics.Analytics.CustomEvent("tutorial_3_start");
                            }
                            else
                            {
                                // Once both tutorial phases are passed, a random quick-race level
                                // from the open pack is used, requesting tracks with a count of 3
                                // and initializing the room with 4.
                                levelid = GetRandomQuickRaceLevel();
                                SingletonMonoBehaviour<RecorderManager>.Instance.SendRequestGetTracks(SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID, levelid, 3);
                                multiplayerRoom.Initialize(levelid, 4, 0);
                            }

                            // Runs after all three Record branches. It logs the character to
                            // analytics, then sets slot 0 with the nickname, character, upgrade
                            // level and country, and marks the player created and ready.
                            var paramsDict = new Dictionary<string, object>();
                            paramsDict.Add("char_name", SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID);
                            UnityEngine.Analytics.Analytics.CustomEvent("quick_race_started_character_", paramsDict);
                            multiplayerRoom.AddNewPlayer(0, NetworkUserManager.Instance.CurrentUserNickname);
					        multiplayerRoom.SetCharacter(0, SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID);
					        multiplayerRoom.SetLevelCreated(0, true);
                            multiplayerRoom.SetCharacterUpgradeLevel(0, SingletonMonoBehaviour<StatisticsManager>.Instance.GetCharacterUpgradeLevel(SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID));
                            var user = NetworkUserManager.Instance.CurrentNetworkUser;
                            // The country code is upper-cased, or empty when no user is signed in.
                            var countryCode = user != null ? user.CountryCode.ToUpper() : string.Empty;
                            multiplayerRoom.SetCountry(0, countryCode);
					        multiplayerRoom.SetReady(0, true);

                            CustomDebug.Log("levelID : " + levelid);
                        }
					    break;
				    case MultiplayerType.WiFi:
					    break;
                    case MultiplayerType.Tutorial:
                        {
                            // The tutorial always forces the "homeless" character, even when phase
                            // 1 is already passed. In that case the room is left empty after the
                            // clear.
                            SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID = "homeless";
                            if (!SingletonMonoBehaviour<StatisticsManager>.Instance.TutorialPassPhase1)
                            {
                                multiplayerRoom.Initialize(levelid, 2, 0);
                                multiplayerRoom.AddNewPlayer(0, "User");
                                multiplayerRoom.SetCharacter(0, SingletonMonoBehaviour<CharacterManager>.Instance.CurrentCharacterID);
                                multiplayerRoom.SetLevelCreated(0, true);
                                string countryCode = string.Empty;
                                multiplayerRoom.SetCountry(0, countryCode);
                                multiplayerRoom.SetReady(0, true);

                                //bot
                                var data = SingletonMonoBehaviour<TutorialManager>.Instance.BotRecord;
                                // The bot is added only when TutorialManager has a recorded run.
                                // It uses a fixed name, a single-space country code and that
                                // recording as its data.
                                if (data != null)
                                {
                                    RecordUserData recordUserData = new RecordUserData();
                                    recordUserData.countryCode = " ";
                                    recordUserData.userName = "BOT";
                                    recordUserData.data = data;
                                    SingletonMonoBehaviour<RecorderManager>.Instance.CreateRecordUser(1, recordUserData);
                                }
                                UnityEngine.Analytics.Analytics.CustomEvent("tutorial_1_start");
                            }
                        }
                        break;
				}
			}
		}

		/// <summary>
		/// One room object created with the component and reused for its lifetime. The
		/// multiplayer-type setter fills it and StartGame reads its level.
		/// </summary>
		private MultiplayerRoom multiplayerRoom = new MultiplayerRoom();
		public MultiplayerRoom Room
		{
			get
			{
				return multiplayerRoom;
			}
		}

		/// <summary>
		/// Server and client components set in the inspector. The start and stop methods below
		/// switch between them.
		/// </summary>
		[SerializeField]
		private HappyRacingNetworkServer networkServer;
		public HappyRacingNetworkServer NetworkServer
		{
			get
			{
				return networkServer;
			}
		}

		[SerializeField]
		private HappyRacingNetworkClient networkClient;
		public HappyRacingNetworkClient NetworkClient
		{
			get
			{
				return networkClient;
			}
		}

		#region UNITY_NETWORK

		protected void AwakeUnityNetwork()
		{
			
		}

		protected void OnDestroyUnityNetwork()
		{
			
		}

		private void Update()
		{
            float deltaTime = Time.deltaTime;

			if (networkServer != null && networkClient != null)
			{
				
			}
		}

		private void FixedUpdate()
		{
			float deltaTime = Time.fixedDeltaTime;
			if (networkServer != null && networkClient != null)
			{
				
			}
		}

		/// <summary>
		/// Copies the room's level into LevelManager before GameManager starts, so the game loads
		/// the level the room was built for. The completion callback does nothing.
		/// </summary>
		public void StartGame()
		{
			SingletonMonoBehaviour<LevelManager>.Instance.CurrentLevelID = multiplayerRoom.LevelID;
			SingletonMonoBehaviour<GameManager>.Instance.StartGame(() => 
			{
				
			});
		}

        /// <summary>
        /// Starts the server and stops the client, so this instance runs in only one role. Nothing
        /// happens unless both references are assigned.
        /// </summary>
        public void StartServer()
        {
            if (networkServer != null && networkClient != null)
            {
                networkServer.StartConnection();
                networkClient.StopConnection();
            }
        }

        /// <summary>
        /// Mirror of StartServer: starts the client and stops the server, again only when both
        /// references are set.
        /// </summary>
        public void StartClient()
        {
            if (networkServer != null && networkClient != null)
            {
                networkClient.StartConnection();
                networkServer.StopConnection();
            }
        }

        public void StopServer()
        {
            networkServer.StopConnection();
        }

        /// <summary>
        /// Stops only the client, and only when both the server and client references are assigned.
        /// </summary>
        public void StopClient()
        {
            if (networkServer != null && networkClient != null)
            {
                networkClient.StopConnection();
            }
        }
		#endregion

		#endregion

	}
