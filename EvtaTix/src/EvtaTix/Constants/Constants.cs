using System;

namespace EvtaTix.Constants
{
	/// <summary>
	/// Game-wide tuning values, store ids and text tokens. Store ids are upper-case, as GameStoreData
	/// keeps them.
	/// </summary>
	public static class Constants
	{
		// Board layout, in board units (one slot is one unit)
		public const float SlotWidth = 1f;
		public const int VisibleBoardRowCount = 9;
		public const int VisibleBoardColCount = 9;
		// Distance between the centres of two boards of a multi-board level: a full board plus a gap.
		public const int BoardDistance = 10;
		// How far above (against gravity) a new piece starts before it falls into its slot.
		public const float SpawnPositionOffset = 1f;
		public const int DifficultyLevelCount = 3;

		// Board timing, in seconds
		public const float BoardSceneWaitTime = 0.5f;
		public const float BoardSettleWaitingDuration = 0.1f;
		public const float MoveDuration = 0.2f;
		public const float PostActionWaitDuration = 0.5f;
		public const float HintingWaitDuration = 5f;
		public const float GravityNotificationInterval = 4f;
		public const float GravityNotificationDelayPerIndex = 0.05f;
		public const float ColorWheelExplosionDelay = 0.5f;
		public const float ScrollingDurationPerGrid = 0.1f;
		public const float ScrollingDurationPerBoard = 1f;
		public const float PostLevelTransformInterval = 0.2f;
		public const float PostLevelTrailDuration = 0.5f;

		// Board retry limits
		public const int PieceRandomizeFailureCount = 100;
		public const int BoardShuffleFailureCount = 5;

		// Effects speeds, in units per second
		public const float BeamSpeed = 20f;
		public const float BonusTrailMoveSpeed = 15f;

		public const string BoardRaycastLayerName = "Board";
		public const string EffectsRaycastLayerName = "Effects";

		// Audio
		public const int MaxSimulanteousAudioSources = 16;
		public const float SoundFadeOutDuration = 0.5f;
		public const float CrossfadeTimeAmount = 2f;

		// Quest UI, in seconds
		public const float QuestRewardItemAnimationDelta = 0.2f;
		public const float QuestItemComponentClaimAnimDelay = 1f;

		// Regions
		public const int DefaultRegionId = 1;

		// Store item and bundle ids
		public const string HardCurrencyItemID = "GOLD";
		public const string UnlimitedLivesItemId = "UNLIMITED_LIVES";
		public const string RefillLivesBundleId = "REFILL_LIVES";
		public const string LifeLifterBundleId = "LIFE_LIFTER";
		public const string RefillEventLivesBundleId = "REFILL_EVENT_LIVES";
		public const string GuildCreateBundleId = "GUILD_CREATE";
		public const string GuildToken = "GUILD_TOKEN";

		// Guilds
		public const int GuildEventMaxLives = 5;
		public const string GuildTutorialEventId = "GUILD_TUTORIAL_EVENT";
		public const string GuildTutorialEventQuestId = "GUILD_TUTORIAL_QUEST";
		public const int GuildTutorialEventRegionId = 201;
		public static readonly TimeSpan GuildTutorialEventDuration = TimeSpan.FromDays(7);

		// Tokens replaced in localized texts
		public const string PLAYER_NAME_TOKEN = "{PLAYER_NAME}";
		public const string LEVEL_TOKEN = "{LEVEL}";
		public const string BUILDABLE_TOKEN = "{BUILDABLE}";
		public const string GUILD_ROLE_TOKEN = "{GUILD_ROLE}";
		public const string REGION_NAME_TOKEN = "{REGION_NAME}";
	}
}
