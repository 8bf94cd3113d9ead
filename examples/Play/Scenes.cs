// The scene table, standing in for the game's scene files: each scene's root objects with their
// components, the children that the code looks up by name (a leading "!" starts one inactive), and
// the prefab files bound to fields. Serialized fields that nothing here names get the engine
// stand-in's blank placeholders.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Velrolia.CodyCross.Controller;
using Velrolia.CodyCross.Controller.Home;
using Velrolia.CodyCross.Controller.Map;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Controller.Modal.Collect;
using Velrolia.CodyCross.Controller.MotionComics;
using Velrolia.CodyCross.Controller.Puzzle;
using Velrolia.CodyCross.Controller.PuzzlePack;
using Velrolia.CodyCross.Controller.Test;
using Velrolia.CodyCross.Service;

namespace Play
{
	/// <summary>
	/// The scene controller of a scene that holds only a test component.
	/// </summary>
	sealed class TestSceneController : SceneController<TestSceneController.Data>
	{
		public sealed class Data : GameManager.SceneData
		{
			public Data() : base("")
			{
			}
		}

		public override void Init(Data data)
		{
		}
	}

	static class Scenes
	{
		static readonly Dictionary<string, List<SceneRoot>> table = new Dictionary<string, List<SceneRoot>>();

		/// <summary>
		/// Registers the table. The first scene also holds the GameManager and the other managers,
		/// which then live across scene loads. A first scene that is no scene of the table is a
		/// component type, opened as Unity opens a scene holding it.
		/// </summary>
		public static void Register(string firstScene, Func<string, Type> findType)
		{
			table.Clear();
			Launch();
			MotionComics();
			Home();
			Map();
			Puzzle();
			PuzzlePackCollection();
			PuzzlePack();
			AlertModalTemplate();
			CascataTest();
			AdServiceTest();
			DebugMapSelection();
			PlayerInfoDebug();
			Billing();
			FacebookTest();
			ParticleTest();
			ParallaxImageTest();
			GraphicTest();
			Type component = table.ContainsKey(firstScene) ? null : findType(firstScene);
			if (component != null && typeof(SceneController).IsAssignableFrom(component))
			{
				Add(firstScene, new SceneRoot(component.Name, "SceneController", component));
			}
			else if (component != null)
			{
				// A test component's scene still has a scene controller for the GameManager to find, as
				// the test scenes of the table have.
				Add(firstScene, new SceneRoot(component.Name, null, component), Controller(typeof(TestSceneController)));
			}
			Add(firstScene, Managers());
			foreach (var scene in table)
			{
				Engine.RegisterScene(scene.Key, scene.Value.ToArray());
			}
		}

		static SceneRoot[] Managers()
		{
			return new[]
			{
				new SceneRoot("GameManager", null, typeof(GameManager))
					.Set("GameManager.SoundManagerPrefab", "@Prefabs/Sound/SoundManager")
					.Set("GameManager.Overlay", "@Prefabs/Loading/Overlay")
					.Set("GameManager.Preloader", "@Prefabs/Loading/Preloader")
					.Set("GameManager.RegularAchievementNotificationList", "@Prefabs/Achievement/AchievementNotificationList")
					.Set("GameManager.PuzzleAchievementNotificationList", "@Prefabs/Achievement/AchievementNotificationList"),
				new SceneRoot("InternetService", null, typeof(InternetService)),
				new SceneRoot("AlertModalManager", null, typeof(AlertModalManager))
					.Set("AlertModalManager.AlertModalTemplatePrefab", "@Prefabs/Modal/Alert/AlertModalTemplate")
					.Set("AlertModalManager.ModalNoInternetContentPrefab", "@Prefabs/Modal/Alert/ModalNoInternetContent")
					.Set("AlertModalManager.ModalUpdateContentPrefab", "@Prefabs/Modal/Alert/ModalUpdateContent")
					.Set("AlertModalManager.ModalInviteFriendsContentPrefab", "@Prefabs/Modal/Alert/ModalInviteFriendsContent")
					.Set("AlertModalManager.ModalFacebookLoginSpecialsContentPrefab", "@Prefabs/Modal/Alert/ModalFacebookLoginSpecialsContent")
					.Set("AlertModalManager.ModalResetProgressPrefab", "@Prefabs/Modal/Alert/ModalResetProgressContent")
					.Set("AlertModalManager.ModalOutOfCoinsContent", "@Prefabs/Modal/Alert/ModalOutOfTokensContent"),
				new SceneRoot("ModalMenuManager", null, typeof(ModalMenuManager)),
				new SceneRoot("CollectModalManager", null, typeof(CollectModalManager)),
			};
		}

		static void Launch()
		{
			Add("Launch", Controller(typeof(LaunchSceneController)).Child("ProgressBarHolder/Progress", typeof(Image)));
		}

		static void MotionComics()
		{
			Add("MotionComics", Controller(typeof(MotionComicsSceneController)));
		}

		/// <summary>
		/// The top and bottom menus of the scenes that show them, tagged for GameManager to find (prefab
		/// files: the bars, and the bottom bar's tabs that it builds).
		/// </summary>
		static SceneRoot[] Menus()
		{
			return new[]
			{
				SceneRoot.FromPrefab("Prefabs/Menu/MenuTop", "MenuTop"),
				SceneRoot.FromPrefab("Prefabs/Menu/MenuBottom", "MenuBottom"),
			};
		}

		/// <summary>
		/// Home: the background, Cody's holder and the two play variants (one button, or the story and
		/// puzzle-pack buttons with their hints, found by name).
		/// </summary>
		static void Home()
		{
			SceneRoot home = Controller(typeof(HomeSceneController))
				.Child("SceneCanvas/Background", typeof(Image), typeof(AspectRatioFitter))
				.Child("SceneCanvas/CodyContainer")
				.Child("SceneCanvas/ButtonPlay", typeof(Button), typeof(BtnPlayController), typeof(BtnPlaySoundController))
				.Child("SceneCanvas/ButtonPlay/Text", typeof(Text));
			foreach (string button in new[] { "btnStoryMode", "btnPackMode" })
			{
				home.Child("SceneCanvas/ButtonPlayWithPuzzlePacksHolder/" + button, typeof(Button), typeof(BtnPlayController))
					.Child("SceneCanvas/ButtonPlayWithPuzzlePacksHolder/" + button + "/Text", typeof(Text))
					.Child("SceneCanvas/ButtonPlayWithPuzzlePacksHolder/" + button + "/Hint", typeof(CanvasGroup));
			}
			Add("Home", home);
		}

		/// <summary>
		/// Map: the scene's canvas with the scrolled map, the locked hint, the packs nag and the modals
		/// (a file of the prefab syntax: it binds many fields), under the menus.
		/// </summary>
		static void Map()
		{
			Add("Map", SceneRoot.FromPrefab("Prefabs/Map/MapScene", "SceneController"));
			Add("Map", Menus());
		}

		/// <summary>
		/// Puzzle: the scene's canvas with the board, keyboard and power-up (a file of the prefab
		/// syntax: it binds many fields), under the top menu.
		/// </summary>
		static void Puzzle()
		{
			Add("Puzzle", SceneRoot.FromPrefab("Prefabs/Puzzle/PuzzleScene", "SceneController"));
			Add("Puzzle", Menus());
		}

		/// <summary>
		/// PuzzlePackCollection: the page of pack collections and the subscribe offer (a file of the
		/// prefab syntax: it binds the row prefabs), under the menus.
		/// </summary>
		static void PuzzlePackCollection()
		{
			Add("PuzzlePackCollection", SceneRoot.FromPrefab("Prefabs/PuzzlePack/PuzzlePackCollectionScene", "SceneController"));
			Add("PuzzlePackCollection", Menus());
		}

		/// <summary>
		/// PuzzlePack: one pack's grid of puzzles, its bottom buttons and the pack-complete modal (a file
		/// of the prefab syntax), under the menus.
		/// </summary>
		static void PuzzlePack()
		{
			Add("PuzzlePack", SceneRoot.FromPrefab("Prefabs/PuzzlePack/PuzzlePackScene", "SceneController"));
			Add("PuzzlePack", Menus());
		}

		/// <summary>
		/// The debug scenes that Home's debug buttons open and the other test scenes named by their
		/// SceneData: each a controller over its canvas; their buttons call its public methods.
		/// </summary>
		static void AlertModalTemplate()
		{
			Add("AlertModalTemplate", Controller(typeof(AlertModalTemplateTestController))
				.Child("SceneCanvas/ModalInvitePuzzlePacks", typeof(ModalDifficulty), typeof(CanvasGroup))
				.Child("SceneCanvas/ModalNewPacks", typeof(ModalNewPacks), typeof(CanvasGroup))
				.Set("ModalNewPacks.ModalNewPacksPackPrefab", "@Prefabs/Map/ModalNewPacksPack")
				.Child("!SceneCanvas/ModalPuzzleFeedback", typeof(ModalPuzzleFeedbackController))
				.Child("SceneCanvas/ModalPuzzleFeedback/SendButtonImg", typeof(Image), typeof(Button))
				.Child("SceneCanvas/ModalPuzzleFeedback/SendText", typeof(Text), typeof(Outline))
				.Child("SceneCanvas/ModalPuzzleFeedback/SendShadowText", typeof(Text), typeof(Outline)));
		}

		static void CascataTest()
		{
			Add("CascataTest", Controller(typeof(CascataTestController)));
		}

		static void AdServiceTest()
		{
			Add("AdServiceTest", Controller(typeof(AdServiceTestSceneController)));
		}

		/// <summary>
		/// DebugMapSelection: one button a world, made from the button prefab under the container.
		/// </summary>
		static void DebugMapSelection()
		{
			Add("DebugMapSelection", Controller(typeof(DebugMapSelectionSceneController))
				.Child("SceneCanvas/Scroll/Container")
				.Set("DebugMapSelectionSceneController.Container", "SceneCanvas/Scroll/Container")
				.Set("DebugMapSelectionSceneController.Btn", "@Prefabs/Test/DebugMapSelectionButton"));
		}

		static void PlayerInfoDebug()
		{
			Add("PlayerInfoDebug", Controller(typeof(PlayerInfoDebugSceneController)));
		}

		static void Billing()
		{
			Add("Billing", Controller(typeof(FakeBillingController)));
		}

		/// <summary>
		/// The Facebook test buttons (opened as "FacebookInit"): the init button enables the others,
		/// which log in, load the profile, invite and check an app link, greeting on one text.
		/// </summary>
		static void FacebookTest()
		{
			Add("FacebookInit", new SceneRoot("FacebookCanvas", null, typeof(Canvas))
				.Child("InitButton", typeof(Button), typeof(FacebookInit))
				.Child("LoginButton", typeof(Button), typeof(FacebookLogin))
				.Child("LoginButton/Text", typeof(Text))
				.Child("LoadButton", typeof(Button), typeof(FacebookLoad))
				.Child("InviteButton", typeof(Button), typeof(FacebookInvite))
				.Child("AppLinkButton", typeof(Button), typeof(FacebookAppLink))
				.Child("Greeting", typeof(Text))
				.Child("ProfilePicture", typeof(Image))
				.Set("FacebookInit.LoginButton", "LoginButton")
				.Set("FacebookInit.InviteButton", "InviteButton")
				.Set("FacebookInit.LoadButton", "LoadButton")
				.Set("FacebookLogin.Greeting", "Greeting")
				.Set("FacebookLogin.ProfilePicture", "ProfilePicture")
				.Set("FacebookLoad.Greeting", "Greeting")
				.Set("FacebookLoad.ProfilePicture", "ProfilePicture"), Controller(typeof(TestSceneController)));
		}

		/// <summary>
		/// The particle test (opened as "ParticleCreator"): the grid builder with its prefabs, and the
		/// orthographic particle camera that renders through the ParticleRunner.
		/// </summary>
		static void ParticleTest()
		{
			SceneRoot creator = new SceneRoot("ParticleCreator", null, typeof(ParticleCreator), typeof(ParticleRunner))
				.Set("ParticleCreator.particleCamera", "@Prefabs/Test/ParticleCamera");
			foreach (string particle in new[] { "particleBasic", "particleStars", "particleBasicRect", "particleStarsRect" })
			{
				creator.Set("ParticleCreator." + particle, "@Prefabs/Test/Particle");
			}
			Add("ParticleCreator", creator, new SceneRoot("ParticleCamera", null, typeof(ParticleCamera)).Set("Camera.orthographic", "true"), Controller(typeof(TestSceneController)));
		}

		/// <summary>
		/// A programmable parallax image whose helper sizes and names it after its sprite (opened as
		/// "ParallaxImageHelper").
		/// </summary>
		static void ParallaxImageTest()
		{
			Add("ParallaxImageHelper", new SceneRoot("ParallaxImage", null, typeof(Image), typeof(ProgrammableParallaxImage), typeof(ParallaxImageHelper))
				.Set("Image.sprite", "parallax_layer"), Controller(typeof(TestSceneController)));
		}

		/// <summary>
		/// The draw-order test (opened as "GraphicTestController"): the background canvas it copies.
		/// </summary>
		static void GraphicTest()
		{
			Add("GraphicTestController", new SceneRoot("GraphicTestController", null, typeof(GraphicTestController)).Child("bg", typeof(Canvas), typeof(Image)), Controller(typeof(TestSceneController)));
		}

		static void Add(string name, params SceneRoot[] roots)
		{
			if (!table.ContainsKey(name))
			{
				table[name] = new List<SceneRoot>();
			}
			table[name].AddRange(roots);
		}

		/// <summary>
		/// The scene controller sits on the object tagged SceneController, over the scene's canvas.
		/// </summary>
		static SceneRoot Controller(Type type)
		{
			return new SceneRoot(type.Name, "SceneController", type).Child("SceneCanvas", typeof(Canvas), typeof(CanvasScaler));
		}
	}
}
