/*
 * Central table of asset path strings, grouped into nested static classes for prefabs, sprites and
 * music. Each group builds its paths by putting a folder prefix in front of a file path during
 * type initialization, so callers pass these values instead of literal paths. Achievement badge
 * sprites are kept in a dictionary keyed by achievement id. The strings only name assets; nothing
 * here loads them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Velrolia.CodyCross.Controller
{
	public static class ResourcesHash
	{
		/// <summary>
		/// Paths of prefab assets, most of them built on the Prefabs/ folder prefix.
		/// </summary>
		public static class Prefab
		{
			/// <summary>
			/// Must stay above the fields that use it. Static initializers run in textual order, so
			/// a field placed before it would see null and lose the prefix.
			/// </summary>
			private static readonly string PrefabFolder = "Prefabs/";

			/// <summary>
			/// For example, this yields "Prefabs/JogadaGuiada/JogadaGuiadaGameplay".
			/// </summary>
			public static readonly string JogadaGuiadaGameplay = PrefabFolder + "JogadaGuiada/JogadaGuiadaGameplay";
			public static readonly string JogadaGuiadaReportWord = PrefabFolder + "JogadaGuiada/JogadaGuiadaReportWord";
			public static readonly string JogadaGuiadaPalavraMae = PrefabFolder + "JogadaGuiada/JogadaGuiadaPalavraMae";

			public static readonly string MenuTemplate = PrefabFolder + "Modal/Menu/ModalTemplate";
			public static readonly string MenuSettings = PrefabFolder + "Modal/Menu/SettingsMenu";
			public static readonly string MenuShop = PrefabFolder + "Modal/Menu/ShopMenu";
			public static readonly string MenuAchievements = PrefabFolder + "Modal/Menu/AchievementsMenu";

			/// <summary>
			/// Animated and Static entries name two versions of the same screen element; nothing
			/// here chooses between them.
			/// </summary>
			public static readonly string MapPackCompleteAnimated = PrefabFolder + "Modal/Map/PackCompleteAnimated";
			public static readonly string MapPackCompleteStatic = PrefabFolder + "Modal/Map/PackCompleteStatic";
			public static readonly string MapPromoNag = PrefabFolder + "Modal/Map/PromoNag";

			public static readonly string PuzzleAdPlacementPuzzleStart = PrefabFolder + "Puzzle/AdPlacementPuzzleStart";
			public static readonly string PuzzleModalPuzzleCompleteAnimated = PrefabFolder + "Puzzle/ModalPuzzleCompleteAnimated";
			public static readonly string PuzzleModalPuzzleCompleteStatic = PrefabFolder + "Puzzle/ModalPuzzleCompleteStatic";

			public static readonly string PuzzleCompleteCodyAnimated = PrefabFolder + "PuzzleComplete/PuzzleCompleteCodyAnimated";
			public static readonly string PuzzleCompleteCodyStatic = PrefabFolder + "PuzzleComplete/PuzzleCompleteCodyStatic";

			public static readonly string HomeCodyAnimated = PrefabFolder + "Home/CodyHomeAnimated";
			public static readonly string HomeCodyStatic = PrefabFolder + "Home/CodyHomeStatic";

			public static readonly string ModalCollect = "Modal/Collect/CollectTokens";
			public static readonly string ModalSubscriptionContentEnd = PrefabFolder + "Modal/Subscription/ModalSubscriptionContentEnd";
			public static readonly string ModalSubscriptionDefault = PrefabFolder + "Modal/Subscription/ModalSubscriptionDefault";
			public static readonly string ModalSubscriptionPromo = PrefabFolder + "Modal/Subscription/ModalSubscriptionPromo";
			public static readonly string ModalGdpr = PrefabFolder + "Modal/Gdpr/gdpr_modal_controller";
		}

		/// <summary>
		/// Sprite paths under Sprites/. The three home backgrounds differ only in file name.
		/// </summary>
		public static class Sprite
		{
			private static readonly string SpriteFolder = "Sprites/";
			public static readonly string HomeBackground = SpriteFolder + "Home/bg_home";
			public static readonly string HomeBackgroundWide = SpriteFolder + "Home/bg_home_wide";
			public static readonly string HomeBackgroundWide1x = SpriteFolder + "Home/bg_home_wide@1x";
			/// <summary>
			/// Declared before Achievements for the same initialization-order reason as the folder
			/// prefixes.
			/// </summary>
			private static readonly string AchievementsFolder = "Achievement/";
			/// <summary>
			/// Maps an achievement id to its badge sprite path; for example "achievement.world.[3]"
			/// gives "Sprites/Achievement/badge_map3". Keys must be unique, because a duplicate in
			/// this initializer throws during type initialization. An id that is not listed throws
			/// KeyNotFoundException through the indexer, while TryGetValue returns false.
			/// </summary>
			public static readonly Dictionary<string, string> Achievements = new Dictionary<string, string>
			{
				{"achievement.facebookconnect", SpriteFolder + AchievementsFolder + "badge_checking"},
				{"achievement.facebookshare", SpriteFolder + AchievementsFolder + "badge_spreading"},
				{"achievement.facebookinvite", SpriteFolder + AchievementsFolder + "badge_recruit"},
				{"achievement.puzzle.[1]", SpriteFolder + AchievementsFolder + "badge_one_done"},
				{"achievement.puzzle.[5]", SpriteFolder + AchievementsFolder + "badge_beginner"},
				{"achievement.puzzle.[10]", SpriteFolder + AchievementsFolder + "badge_letter"},
				{"achievement.puzzle.[50]", SpriteFolder + AchievementsFolder + "badge_word"},
				{"achievement.puzzle.[150]", SpriteFolder + AchievementsFolder + "badge_brainiac"},
				{"achievement.puzzle.[500]", SpriteFolder + AchievementsFolder + "badge_summa_cody"},
				{"achievement.daily.[7]", SpriteFolder + AchievementsFolder + "badge_wizard"},
				{"achievement.world.[1]", SpriteFolder + AchievementsFolder + "badge_map1"},
				{"achievement.world.[2]", SpriteFolder + AchievementsFolder + "badge_map2"},
				{"achievement.world.[3]", SpriteFolder + AchievementsFolder + "badge_map3"},
				{"achievement.world.[4]", SpriteFolder + AchievementsFolder + "badge_map4"},
				{"achievement.world.[5]", SpriteFolder + AchievementsFolder + "badge_map5"},
				{"achievement.world.[6]", SpriteFolder + AchievementsFolder + "badge_map6"},
				{"achievement.world.[7]", SpriteFolder + AchievementsFolder + "badge_map7"},
				{"achievement.world.[8]", SpriteFolder + AchievementsFolder + "badge_map8"},
				{"achievement.world.[9]", SpriteFolder + AchievementsFolder + "badge_map9"},
				{"achievement.world.[10]", SpriteFolder + AchievementsFolder + "badge_map10"},
				{"achievement.world.[11]", SpriteFolder + AchievementsFolder + "badge_map11"},
				{"achievement.world.[12]", SpriteFolder + AchievementsFolder + "badge_map12"},
				{"achievement.world.[13]", SpriteFolder + AchievementsFolder + "badge_map13"},
				{"achievement.world.[14]", SpriteFolder + AchievementsFolder + "badge_map14"},
				{"achievement.world.[15]", SpriteFolder + AchievementsFolder + "badge_map15"},
				{"achievement.world.[16]", SpriteFolder + AchievementsFolder + "badge_map16"},
				{"achievement.world.[17]", SpriteFolder + AchievementsFolder + "badge_map17"},
				{"achievement.world.[18]", SpriteFolder + AchievementsFolder + "badge_map18"},
				{"achievement.world.[19]", SpriteFolder + AchievementsFolder + "badge_map19"},
				{"achievement.world.[20]", SpriteFolder + AchievementsFolder + "badge_map20"},
				{"achievement.world.[21]", SpriteFolder + AchievementsFolder + "badge_map21"},
				{"achievement.world.[22]", SpriteFolder + AchievementsFolder + "badge_map22"},
				{"achievement.world.[23]", SpriteFolder + AchievementsFolder + "badge_map23"},
				{"achievement.world.[24]", SpriteFolder + AchievementsFolder + "badge_map24"},
				{"achievement.world.[25]", SpriteFolder + AchievementsFolder + "badge_map25"},
				{"achievement.world.[26]", SpriteFolder + AchievementsFolder + "badge_map26"},
				{"achievement.world.[27]", SpriteFolder + AchievementsFolder + "badge_map27"},
				{"achievement.world.[28]", SpriteFolder + AchievementsFolder + "badge_map28"}
			};
		}

		/// <summary>
		/// Background music paths under Sounds/Music/, one per group of screens; for example
		/// Settings yields "Sounds/Music/track_chillout".
		/// </summary>
		public static class Music
		{
			private static readonly string MusicFolder = "Sounds/Music/";
			public static readonly string Home = MusicFolder + "home_ambient";
			public static readonly string Maps = MusicFolder + "track_maps";
			public static readonly string Gameplay = MusicFolder + "track_gameplay";
			public static readonly string Settings = MusicFolder + "track_chillout";
		}
	}
}
