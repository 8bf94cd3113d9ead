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
using Velrolia.CodyCross.Service;

namespace Play
{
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
			Type component = table.ContainsKey(firstScene) ? null : findType(firstScene);
			if (component != null)
			{
				Add(firstScene, new SceneRoot(component.Name, typeof(SceneController).IsAssignableFrom(component) ? "SceneController" : null, component));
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
					.Set("AlertModalManager.ModalNoInternetContentPrefab", "@Prefabs/Modal/Alert/ModalNoInternetContent"),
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

		static void Home()
		{
			Add("Home", Controller(typeof(HomeSceneController)));
		}

		static void Map()
		{
			Add("Map", Controller(typeof(MapSceneController)));
		}

		static void Puzzle()
		{
			Add("Puzzle", Controller(typeof(PuzzleSceneController)));
		}

		static void PuzzlePackCollection()
		{
			Add("PuzzlePackCollection", Controller(typeof(PuzzlePackCollectionSceneController)));
		}

		static void PuzzlePack()
		{
			Add("PuzzlePack", Controller(typeof(PuzzlePackSceneController)));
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
