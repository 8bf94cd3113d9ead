/*
 * Base for per-scene controllers. It owns the scene canvas, reports readiness by hiding the
 * preloader, and routes back presses to leaving the scene. It also offers empty virtual hooks for
 * modal, pause and login events. The generic subclass ties a controller to its scene data type and
 * turns MasterInitResult into a typed Init followed by an optional InitResult.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Controller.Loading;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Controller.Modal.Collect;

namespace Velrolia.CodyCross.Controller
{
	public abstract class SceneController : BackableMonoBehaviour
	{
		[SerializeField]
		internal GameObject SceneCanvas;

		bool ready;
		public System.Type DataType { get; internal set; }

		public abstract void MasterInitResult(GameManager.SceneData data, GameManager.SceneData result);

		float _CanvasScaleFactor = 1f;

		public override ContextPriority Priority { get { return ContextPriority.SCENE; } }

		/// <summary>
		/// Looks up the first object tagged SceneController. With no tagged object, the [0] index
		/// throws; if that object has no SceneController component, the result is null.
		/// </summary>
		public static SceneController Current
		{
			get
			{
				return GameObject.FindGameObjectsWithTag("SceneController") [0].GetComponent<SceneController>();
			}
		}

		public bool GetReady()
		{
			return ready;
		}

		/// <summary>
		/// Stops the scene load timer and sets ready before hiding the preloader; onReady runs only
		/// after the hide has finished.
		/// </summary>
		protected virtual void SetReady(Action onReady = null)
		{
			AnalyticsService.CrashlyticsLog("[SCENE] SetReady for Scene with controller named: ", Current);
			GameManager.LoadSceneWatch.Stop();
			ready = true;
			PreloaderController.Instance.Hide(() =>
			{
				if (onReady != null)
					onReady();
			});
		}

		public override void OnBack()
		{
			AnalyticsService.CrashlyticsLog("[SCENE] Calling OnBack() from Scene with controller named: ", Current);
			GameManager.Instance.ExitScene(null, PreloaderController.LoadMode.EXIT);
		}

		public virtual void OnReturningUserLogin()
		{
		}

		public virtual void ActivateScene()
		{
			AnalyticsService.CrashlyticsLog("[SCENE] Activating Scene for controller named: ", Current);
			SceneCanvas.GetComponent<Canvas>().enabled = true;
		}

		public virtual void DeactivateScene()
		{
			AnalyticsService.CrashlyticsLog("[SCENE] Deactivating Scene for controller named: ", Current);
			// Caches the scale factor before disabling the canvas, so GetCanvasScaleFactor can
			// still return it.
			_CanvasScaleFactor = SceneCanvas.GetComponent<Canvas>().scaleFactor;
			SceneCanvas.GetComponent<Canvas>().enabled = false;
		}

		public virtual void OnAlertModalOpened()
		{
		}

		public virtual void OnAlertModalClosed()
		{
		}

		public virtual void OnModalMenuOpened()
		{
		}

		public virtual void OnModalMenuClosed()
		{
		}

		public virtual void OnCollectModalOpened()
		{
		}

		public virtual void OnCollectModalClosed()
		{
		}

		public virtual Achievement.AchievementNotificationListController InstantiateAchievementNotification()
		{
			return Instantiate(GameManager.Instance.RegularAchievementNotificationList);
		}

		public UnityEngine.UI.CanvasScaler GetCanvasScaler()
		{
			return SceneCanvas.GetComponent<UnityEngine.UI.CanvasScaler>();
		}

		public float GetCanvasScaleFactor()
		{
			// activeSelf is the GameObject's own flag, not Canvas.enabled. When it is false, the
			// cached value is returned: the last one read here or in DeactivateScene, starting at
			// 1.
			if (SceneCanvas.activeSelf)
			{
				_CanvasScaleFactor = SceneCanvas.GetComponent<Canvas>().scaleFactor;
			}
			return _CanvasScaleFactor;
		}

		public virtual void OnPause()
		{
		}

		public virtual void OnResume()
		{
		}

		/// <summary>
		/// Tries each source in turn and stops at the first that shows something: joined app
		/// invites, then app invites, then the daily reward. The daily reward needs a player, a
		/// NextRewardDate not later than local now, and available internet. onNothingToShow runs
		/// only when all of these fail.
		/// </summary>
		public virtual void ShowCollectModal(Action onNothingToShow = null)
		{
			CollectModalManager.Instance.ClaimAndShow(ClaimType.APP_INVITE_JOINED, (inviteSuccessJoined) =>
			{
				if (!inviteSuccessJoined)
				{
					CollectModalManager.Instance.ClaimAndShow(ClaimType.APP_INVITE, (inviteSuccess) =>
					{
						if (!inviteSuccess)
						{
							var player = PlayerService.GetPlayer();
							if (player != null && player.NextRewardDate <= DateTime.Now)
							{
								InternetService.Instance.CheckInternetNow((available) =>
								{
									if (available)
									{
										CollectModalManager.Instance.ShowDailyReward();
									}
									else if (onNothingToShow != null)
									{
										onNothingToShow();
									}
								});
							}
							else if (onNothingToShow != null)
							{
								onNothingToShow();
							}
						}
					});
				}
			});
		}

	}

	public abstract class SceneController<SceneData> : SceneController where SceneData : GameManager.SceneData
	{
		public SceneController()
		{
			// Stores the generic type argument, so code holding a plain SceneController can see
			// which data type it expects.
			DataType = SceneController<SceneData>.GetDataType();
		}

		public static SceneController<SceneData> Current
		{
			get
			{
				return GameObject.FindGameObjectsWithTag("SceneController") [0].GetComponent<SceneController<SceneData>>();
			}
		}

		public static System.Type GetDataType()
		{
			return typeof(SceneData);
		}

		public override void MasterInitResult(GameManager.SceneData data, GameManager.SceneData result)
		{
			// The cast throws InvalidCastException if data is not a SceneData. Init always runs
			// before InitResult, which is skipped when result is null.
			Init((SceneData)data);
			if (result != null)
			{
				InitResult(result);
			}
		}

		public abstract void Init(SceneData data);

		public virtual void InitResult(GameManager.SceneData result)
		{
		}
	}
}
