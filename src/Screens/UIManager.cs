/*
 * Tracks which screen is open and moves between screens. Escape, Q, C and the on-screen buttons
 * all route through OpenGUI and CloseGUI, which switch the cursor lock, block clicking, camera and
 * crosshair together with state. CloseScreens hides every screen, first saving an open chest or
 * releasing an open furnace. Update also counts play time and shows an interstitial ad at fixed
 * marks.
 */
using Braroria.GameItems;
using Braroria.Screens;

using UnityEngine;

namespace Braroria.Screens
{
	public class UIManager : MonoBehaviour
	{
		// --- BEHAVIOUR --- //

	    public static UIManager Instance;

		/// <summary>
		/// None means no screen is open; CloseGUI does its cleanup only when state is not None.
		/// </summary>
		public State state;

		public TransitionalObject crossHair;
		public TransitionalObject waterOverlay;
		public TransitionalObject loadingWorldOverlay;
		public AppodealControlAdvertise appodeal;

		public enum State
		{
			None,
			Inventory,
			Crafting,
			ChestInventory,
			Smelting,
			Options
		}

	    private void Start()
	    {
	        Instance = this;

			waterOverlay.JumpToStart();
			waterOverlay.Stop();

			timeForAdvertise = 0;
	    }

	    private void Update()
	    {
			// Key input and the ad timer both pause while the player is disabled.
			if (!Player.Instance.enabled) return;

			// Key input
			if (Input.GetKeyDown(KeyCode.Escape)) CloseGUI();
			

			if(Input.GetKeyDown(KeyCode.Q))
			{
				switch (state)
				{
					case State.ChestInventory:
						ChestManager.Instance.SaveCurrentChest();
						CloseGUI();
					return;
					case State.Smelting:
						FurnaceManager.Instance.CloseGUI();
						CloseGUI();
					return;
					default:
						// Q toggles the inventory: it closes Inventory or Crafting, and from None
						// or Options it opens Inventory, closing Options first.
						if (state == State.Inventory || state == State.Crafting)
						{
							CloseGUI();
							return;
						}
						else 
						{
							if (state != State.None)
							{
								CloseGUI();
							}	
							OpenGUI(State.Inventory);
						}
					break;
				}
			}
			else if (Input.GetKeyDown(KeyCode.C))
			{
				if (state == State.Crafting) CloseGUI();
				else
				{
					CloseScreens();
					openingCrafting = true;
					// CloseScreens leaves state as it is; OpenGUI then overwrites it.
					OpenGUI(State.Crafting);
				}
			}

	//time for appodeal

			//getting true time counter from Time.deltaTime
			timeForAdvertise += Time.deltaTime;

			ChectTimeForAdvertise();

	    }

		//Reklama
		private float timeForAdvertise; // from start game in seconds
		private void ChectTimeForAdvertise()
		{
			//At 5 min (300 sec)
			if (timeForAdvertise >= 300 && timeForAdvertise <= 303) 
			{
				appodeal.AppodShowINTERSTITIAL();
				timeForAdvertise = 304;
			}
			//At 10 min
			if (timeForAdvertise >= 600 && timeForAdvertise <= 603) 
			{
				appodeal.AppodShowINTERSTITIAL();
				timeForAdvertise = 604;
			}
			//At 15 min
			if (timeForAdvertise >= 900 && timeForAdvertise <= 903) 
			{
				appodeal.AppodShowINTERSTITIAL();
				timeForAdvertise = 904;
			}
			//At 20 min 
			if (timeForAdvertise >= 1200 && timeForAdvertise <= 1203) 
			{
				appodeal.AppodShowINTERSTITIAL();
				timeForAdvertise = 1204;
			}
		}

		public void ButtonPause()
		{
			// With nothing open, CloseGUI opens the options screen instead of closing anything.
			CloseGUI();
			appodeal.AppodShowBanner();
			Debug.Log("advertise пауза");
		}

		public void ButtonInventory()
		{
			switch (state)
			{
				case State.ChestInventory:
					ChestManager.Instance.SaveCurrentChest();
					CloseGUI();
				break;
				case State.Smelting:
					FurnaceManager.Instance.CloseGUI();
					CloseGUI();
				break;
				default:
					if (state == State.Inventory || state == State.Crafting) CloseGUI();
					else 
					{
						if (state != State.None)
						{
							CloseGUI();
						}	
						OpenGUI(State.Inventory);
					}
				break;
			}
		}

		public void ButtonCrafting()
		{
			if (state == State.Crafting) CloseGUI();
			else
			{
				CloseScreens();
				openingCrafting = true;
				OpenGUI(State.Crafting);
			}
		}

		private bool openingCrafting;

		public void OpenGUI(State state)
		{
			this.state = state;

			Cursor.lockState = CursorLockMode.None;
			BlockEvents.clickingDisabled = true;
			ZalmeRa.RightClickMenu.Instance.supressMenu = true;

			switch (state)
			{
				case State.Crafting:
					// openingCrafting is true when crafting is opened by the key or button and
					// false otherwise, such as from a crafting bench, so Show receives the
					// opposite value.
					Crafting.Instance.Show(!openingCrafting);
				break;
				case State.Inventory:
					PlayerScreen.Instance.Show();
				break;
			}

			// Every screen except Options shows the inventory alongside it.
			if (state != State.Options) InventoryScreen.Instance.Show();

			Player.Instance.DisableEnableCamera(false);
			crossHair.TriggerFadeOut();
		}

		public void CloseGUI()
		{
			openingCrafting = false;

			if (state != State.None)
			{
				CloseScreens();

				Player.Instance.DisableEnableCamera(true);
				BlockEvents.clickingDisabled = false;
				state = State.None;
				Cursor.lockState = CursorLockMode.Locked;
				crossHair.TriggerTransition();
			}
			else
			{
				// Pressing Escape with no screen open therefore opens options.
				OptionsScreen.Instance.Open();
			}
		}
		
		private void CloseScreens() 
		{
			// Whatever closes a chest or furnace screen (Escape, Pause, C) saves the chest and
			// lets the furnace go, as Q does.
			if (state == State.ChestInventory) ChestManager.Instance.SaveCurrentChest();
			if (state == State.Smelting) FurnaceManager.Instance.CloseGUI();
			InventoryScreen.Instance.Hide();
			Crafting.Instance.Hide();
			PlayerScreen.Instance.Hide();
			FurnaceUI.Instance.Hide();
			ChestScreen.Instance.Hide();
			OptionsScreen.Instance.Hide();
		}
	}
}
