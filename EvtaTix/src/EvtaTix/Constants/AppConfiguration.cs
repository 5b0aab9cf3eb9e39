using UnityEngine;

namespace EvtaTix.Constants
{
	/// <summary>
	/// These are compile-time constants, so any assembly that references them gets the values
	/// copied in and must be rebuilt after a change.
	/// </summary>
	public static class AppConfiguration
	{
		public const string S3_BUCKET_NAME = "example-studio-assets-game1";
		public const string APP_NAME = "TreasureMatch";
		public const string PRODUCT_NAME = "Travel Blast!";
		
		//Bundle Ids
		public const string BUNDLE_ID_DEV = "com.evtatix.treasurematch";
		/// <summary>
		/// One bundle id per build environment: dev, QA, stage and production.
		/// </summary>
		public const string BUNDLE_ID_QA = "com.evtatix.treasurematchqa";
		public const string BUNDLE_ID_STAGE = "com.examplestudio.treasurestage";
		public const string BUNDLE_ID_PROD = "com.examplestudio.treasure";

		//Google Play Game Services - ID for Leaderboard and Achievements:
		public const string GPGS_ID_PROD = "YOUR_GPGS_APP_ID_PROD";
		public const string GPGS_ID_DEV = "YOUR_GPGS_APP_ID_DEV";

		//Facebook Life App Id:
		public const string OG_LIFE_ID = "YOUR_FACEBOOK_LIFE_APP_ID";
		// Facebook Guild Invite App Id (Created from 'Facebook Games on Graph' - LaunchURL: http://localhost://run_game)
		public const string OG_GUILD_INVITE_ID = "YOUR_FACEBOOK_GUILD_INVITE_APP_ID";         
		
		

		/// <summary>
		/// The server and bucket base URLs and the folder base end with a slash, so a relative path
		/// can be appended straight after them.
		/// </summary>
		public const string COGNITO_IDENTITY_POOL_ID = "YOUR_COGNITO_IDENTITY_POOL_ID";
		public const string GAME_SERVER_BASE_URL = "https://prod-game.game1.example/game/";
		public const string GAME_DATA_BUCKET_BASE_URL = "https://prod-assets.game1.example/";
		public const string GAME_DATA_FOLDER_BASE = "prod/";

		//Key to verify in IAP google Purchase
		public const string GOOGLE_STORE_API_KEY = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

		// Play Store - Official leaderboard ID.
		public const string GOOGLE_PLAY_LEADERBOARD_ID = "YOUR_GOOGLE_PLAY_LEADERBOARD_ID";

		// Lives:
		public const int LIVES_REQUEST_RESET = 86400;	// (in seconds)
	}
}
