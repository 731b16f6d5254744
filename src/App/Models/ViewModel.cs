/*
 * Shared view-side state and signals. Its many weak events let controllers and views request
 * redraws, switch windows and menus, report input and announce effects without holding strong
 * references to each other. Plain flags gate transitions, resource display, shop closing and
 * movement in racing; the input events carry clicks and menu or interruption requests. Three
 * properties raise events from their setters. Progress and ShopItem raise on every set, while
 * CurrentDialog raises only when the reference changes. Nodes maps each model node to its view.
 */
using App.Controllers;
using App.Data;
using App.Views;
using App.Views.Meta;
using Unity.Components.Events;
using UnityEngine;

namespace App.Models
{
	public class ViewModel : Changable
	{
		public WeakEvent                          ProgressChanged = new WeakEvent();
		public WeakEvent<Item>                    ShopItemSelected = new WeakEvent<Item>(); 
		public WeakEvent                          DialogChanged = new WeakEvent();
		
		//
		
		public WeakEvent                          MetaObjectSelectionShowed = new WeakEvent();
		public WeakEvent                          RedrawMetaObjectRequest = new WeakEvent();
		public WeakEvent                          RedrawFinalRoadsRequest = new WeakEvent();
		public WeakEvent                          NewRootDrawed = new WeakEvent();

		public WeakEvent<SingleView>              SingleWindowStatusRequest = new WeakEvent<SingleView>();
		public WeakEvent                          PictureReady = new WeakEvent();

		public WeakEvent<AssistantEvent>          AssistantEvent = new WeakEvent<AssistantEvent>();
		public WeakEvent<ScreenFeedback>          FeedbackRequest = new WeakEvent<ScreenFeedback>();
		public WeakEvent                          ResourcesRedrawRequest = new WeakEvent();
		public WeakEvent<bool>                    ShopViewSwitched = new WeakEvent<bool>();
		public WeakEvent<string>                  CarouselItemDrawed = new WeakEvent<string>();
		public WeakEvent<MetaObjectType, bool>    OvertipSwitched = new WeakEvent<MetaObjectType, bool>();
		public WeakEvent                          SceneFadeStarted = new WeakEvent();
		public WeakEvent                          SceneFadeded = new WeakEvent();

		public WeakEvent<bool>                    AimViewSwitched = new WeakEvent<bool>();
		public WeakEvent                          RacingCountdownDone = new WeakEvent();   
		public WeakEvent                          RacingCountdownStart = new WeakEvent();   
		public WeakEvent<bool, bool>              CarouselSwitched = new WeakEvent<bool, bool>();
		public WeakEvent<bool>                    RacingPauseRequest = new WeakEvent<bool>();
		public WeakEvent<bool>                    EndScreenWindowSwitched = new WeakEvent<bool>();
		public WeakEvent<bool>                    RacingEndScreenSwitched = new WeakEvent<bool>();
		public WeakEvent                          StartFlight = new WeakEvent();   
		public WeakEvent                          FlightToNewNodeStarted = new WeakEvent();   
		public WeakEvent<bool>                    StartMenuWindowSwitched = new WeakEvent<bool>();
		public WeakEvent<bool>                    PauseMenuSwitched = new WeakEvent<bool>();
		public WeakEvent                          RootNodeEffectsPlayStart = new WeakEvent();

		public WeakEvent                          FogCleared = new WeakEvent();

		public WeakEvent                          VRModeChanged = new WeakEvent();

		/// <summary>
		/// These flags start true; IsCarouselWorking starts false.
		/// </summary>
		public bool                               IsTransitionAllowed = true;
		public bool                               ShowProteinResource = true;
		public bool                               ShowTimeResource = true;
		public bool                               IsShopCloseable = true;
		public bool                               IsMovingOnRacing = true;

		public WeakEvent                          InterruptionInput = new WeakEvent();
		public WeakEvent                          PauseMenuInput = new WeakEvent();
		/// <summary>
		/// Click input is passed on as a Vector2.
		/// </summary>
		public WeakEvent<Vector2>                 ClickInput = new WeakEvent<Vector2>();

		public bool                               IsCarouselWorking;
		
		//
		
		private float                             _progress;
		/// <summary>
		/// Stored before ProgressChanged fires, so handlers read the new value from Progress. The
		/// value is not clamped, and an equal value still fires the event.
		/// </summary>
		public  float                             Progress 
		{ 
			get
			{
				return _progress;
			}
			set
			{
				_progress = value;
				ProgressChanged.Invoke();
			}
		}
		
		//
		
		private Item                              _shopItem;
		/// <summary>
		/// The event carries the new item, which can be null when the selection is cleared.
		/// </summary>
		public  Item                              ShopItem 
		{ 
			get
			{
				return _shopItem;
			}
			set
			{
				_shopItem = value;
				ShopItemSelected.Invoke(_shopItem);
			}
		}
		
		//
		
		private Dialog                            _currentDialog;
		/// <summary>
		/// Assigning the same dialog again raises nothing. DialogChanged carries no value, so
		/// handlers read CurrentDialog.
		/// </summary>
		public  Dialog                            CurrentDialog 
		{ 
			get
			{
				return _currentDialog;
			}
			set
			{
				if (_currentDialog != value)
				{
					_currentDialog = value;
					DialogChanged.Invoke();
				}
			}
		}

		/// <summary>
		/// Null until assigned.
		/// </summary>
		public  float[]                           RacingFailAlertsOutruns;

		public  bool                              IsSkippableCutScenePlaying;
		public  bool                              IsAimPresented;

		//
		//
		// *** Helpers
		//
		//
		
		public  System.Collections.Generic.Dictionary<Node, NodeView>     Nodes = new System.Collections.Generic.Dictionary<Node, NodeView>();
	}
}
