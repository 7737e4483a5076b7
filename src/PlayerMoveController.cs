using System;
using UnityEngine;

/// <summary>
/// Component on the local player's object, with three jobs. Update turns input into movement,
/// camera rotation, look-ray targeting and item, loot and window actions. UpdateRespawnStatus
/// (called from Update) runs the respawn countdown and places the player. OnGUI draws damage
/// overlays, crosshair, respawn countdown and the held item's condition. respawnTime links them:
/// Respawn sets it, UpdateRespawnStatus counts it down to 0, and OnGUI and Update read it.
/// </summary>
public class PlayerMoveController : MonoBehaviour
{
	public PlayerMoveController()
	{
	}

	/// <summary>
	/// Caches scene references and reads mouse preferences once. Preference changes made after
	/// Awake are not seen by this component.
	/// </summary>
	protected void Awake()
	{
		this.gameManager = (GameManager)UnityEngine.Object.FindObjectOfType(typeof(GameManager));
		this.guiInGame = (GUIInGame)UnityEngine.Object.FindObjectOfType(typeof(GUIInGame));
		this.entityPlayer = base.GetComponent<EntityPlayerLocal>();
		// Example: with invert mouse on this is -1. Update multiplies Mouse Y by it, so the same
		// mouse motion turns the camera the opposite way.
		this.mouseInversion = ((!GamePrefs.GetBool(EnumGamePrefs.OptionsInvertMouse)) ? 1 : -1);
		this.mouseSensitivity = (float)GamePrefs.GetInt(EnumGamePrefs.OptionsMouseSensitivity);
		// Aiming uses a quarter of the normal sensitivity; a preference of 8 gives 2 while
		// AimingGun is set.
		this.mouseSensitivityAiming = this.mouseSensitivity / 4f;
		// Sorts the damage textures into dmg (8 slots) and dmgSmall (3 slots) by name prefix, in
		// the order LoadAll returns them. More matches than slots throws IndexOutOfRangeException.
		// "damage_screen_small_0…" does not start with "damage_screen_0", so no texture lands in
		// both arrays.
		UnityEngine.Object[] array = UnityEngine.Resources.LoadAll("Textures/Damage", typeof(Texture2D));
		int num = 0;
		int num2 = 0;
		foreach (Texture2D texture2D in array)
		{
			if (texture2D.name.StartsWith("damage_screen_0"))
			{
				this.dmg[num++] = texture2D;
			}
			if (texture2D.name.StartsWith("damage_screen_small_0"))
			{
				this.dmgSmall[num2++] = texture2D;
			}
		}
		// One material serves every overlay draw in RenderHitView, which sets its _MainColor
		// before each slot is drawn.
		this.DamageMaterial1 = new Material(Shader.Find("Shader Screen Overlay"));
		this.respawnTimeLabel = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.RespawnTime).GetComponent<UILabel>();
		// Updated each controllable Update with the targeted block, to show the block highlight.
		this.displaycube = new RenderDisplacedCube();
	}

	/// <summary>
	/// OnGUI can run several times per frame, once per GUI event. Texture draws are guarded by the
	/// Repaint check so they happen once per repaint.
	/// </summary>
	protected void OnGUI()
	{
		// Nothing is drawn until the game has started and the GameState stat equals 1. Update uses
		// the same gate.
		if (!this.gameManager.gameStatsManager.IsGameStarted())
		{
			return;
		}
		if (GameStats.GetInt(EnumGameStats.GameState) != 1)
		{
			return;
		}
		// Runs before the HUD check, so damage timers keep counting down even with the HUD hidden.
		// RenderHitView checks the HUD itself before drawing.
		this.RenderHitView();
		if (!this.guiInGame.IsHUDEnabled())
		{
			return;
		}
		// While the session player is not spawned, the countdown label is shown instead of the
		// crosshair and item HUD.
		if (!this.gameManager.sessionState.playerState.Spawned)
		{
			if (this.respawnTime > 0f)
			{
				// Rounds up, so 2.3 s left reads "Respawn in 3s".
				string arg = string.Format("- Respawn in {0}s -", Mathf.Ceil(this.respawnTime));
				if (!NGUIWindowManager.Instance.IsShowing(this.respawnTimeLabel.transform))
				{
					NGUIWindowManager.Instance.Show(this.respawnTimeLabel.transform, true);
				}
				NGUIWindowManager.Instance.SetLabelText(EnumNGUIWindow.RespawnTime, arg);
				// Alpha is the fractional part of the remaining time. At 2.99 s it is 0.99 and
				// fades to 0 at 2.0, then jumps back near 1, so the label fades out once per
				// counted second.
				this.respawnTimeLabel.color = new Color(1f, 1f, 1f, (float)(this.respawnTime - Math.Truncate((double)this.respawnTime)));
			}
			else if (NGUIWindowManager.Instance.IsShowing(EnumNGUIWindow.RespawnTime))
			{
				NGUIWindowManager.Instance.Show(EnumNGUIWindow.RespawnTime, false);
			}
		}
		else
		{
			// A modal window hides both the held item's HUD and the crosshair.
			bool flag = this.gameManager.windowManager.IsModalWindowOpen();
			if (!flag && this.entityPlayer.inventory.holdingItem.CanHold())
			{
				// The held item draws its HUD with coordinates 10 px inside the bottom-right
				// screen corner.
				this.entityPlayer.inventory.holdingItem.OnHUD(this.entityPlayer.inventory.holdingItemData, Screen.width - 10, Screen.height - 10);
			}
			// No crosshair while the alt (orbit) camera mode set in Update is active.
			if (!flag && !this.entityPlayer.movementInput.bAltCameraMove)
			{
				ItemClass.EnumCrosshairType crosshairType = this.entityPlayer.inventory.holdingItem.GetCrosshairType();
				// None draws nothing. Plus draws the crosshair texture. Gun draws the aiming
				// texture or a line crosshair. Any other type draws nothing.
				if (crosshairType != ItemClass.EnumCrosshairType.None)
				{
					if (crosshairType != ItemClass.EnumCrosshairType.Plus)
					{
						if (crosshairType == ItemClass.EnumCrosshairType.Gun)
						{
							if (this.entityPlayer.AimingGun)
							{
								if (Event.current.type.Equals(EventType.Repaint))
								{
									// Centres the texture with integer division; a 64 px texture
									// on a 1920 px screen starts at x = 928.
									GUI.DrawTexture(new Rect((float)((Screen.width - this.gameManager.CrosshairAiming.width) / 2), (float)((Screen.height - this.gameManager.CrosshairAiming.height) / 2), (float)this.gameManager.CrosshairAiming.width, (float)this.gameManager.CrosshairAiming.height), this.gameManager.CrosshairAiming);
								}
							}
							else
							{
								// The gap between the centre and each arm comes from the player,
								// so the line crosshair opens and closes with that value.
								int crosshairOpenArea = this.entityPlayer.GetCrosshairOpenArea();
								// Example: 1920×1080 with an open area of 10 gives centre (960,
								// 540). The left white arm runs from x = 950 to 932 at y = 540.
								int num = Screen.width / 2;
								int num2 = Screen.height / 2;
								int num3 = 18;
								// The four black arms are drawn first, shifted one pixel down or
								// right, as an outline under the white arms drawn after them.
								GUIHelper.DrawLine(new Vector2((float)(num - crosshairOpenArea), (float)(num2 + 1)), new Vector2((float)(num - (crosshairOpenArea + num3)), (float)(num2 + 1)), Color.black);
								GUIHelper.DrawLine(new Vector2((float)(num + crosshairOpenArea), (float)(num2 + 1)), new Vector2((float)(num + crosshairOpenArea + num3), (float)(num2 + 1)), Color.black);
								GUIHelper.DrawLine(new Vector2((float)(num + 1), (float)(num2 - crosshairOpenArea)), new Vector2((float)(num + 1), (float)(num2 - (crosshairOpenArea + num3))), Color.black);
								GUIHelper.DrawLine(new Vector2((float)(num + 1), (float)(num2 + crosshairOpenArea)), new Vector2((float)(num + 1), (float)(num2 + crosshairOpenArea + num3)), Color.black);
								GUIHelper.DrawLine(new Vector2((float)(num + crosshairOpenArea), (float)num2), new Vector2((float)(num + crosshairOpenArea + num3), (float)num2), Color.white);
								GUIHelper.DrawLine(new Vector2((float)num, (float)(num2 - crosshairOpenArea)), new Vector2((float)num, (float)(num2 - (crosshairOpenArea + num3))), Color.white);
								GUIHelper.DrawLine(new Vector2((float)(num - crosshairOpenArea), (float)num2), new Vector2((float)(num - (crosshairOpenArea + num3)), (float)num2), Color.white);
								GUIHelper.DrawLine(new Vector2((float)num, (float)(num2 + crosshairOpenArea)), new Vector2((float)num, (float)(num2 + crosshairOpenArea + num3)), Color.white);
							}
						}
					}
					else if (Event.current.type.Equals(EventType.Repaint))
					{
						GUI.DrawTexture(new Rect((float)((Screen.width - this.gameManager.CrosshairTexture.width) / 2), (float)((Screen.height - this.gameManager.CrosshairTexture.height) / 2), (float)this.gameManager.CrosshairTexture.width, (float)this.gameManager.CrosshairTexture.height), this.gameManager.CrosshairTexture);
					}
				}
			}
			// Reopens the quick-access bar whenever it is found inactive while the player is
			// spawned.
			if (!NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.QuickAccess).gameObject.activeSelf)
			{
				NGUIWindowManager.Instance.Open(EnumNGUIWindow.QuickAccess);
			}
			// The condition label refreshes only on world ticks divisible by 5. Tick 100 updates
			// it and ticks 101–104 skip it, and OnGUI may run it more than once in one such tick.
			if (this.gameManager.World.worldTime % 5UL == 0UL)
			{
				ItemValue holdingItemItemValue = this.entityPlayer.inventory.holdingItemItemValue;
				ItemClass itemClass = ItemClass.list[(int)holdingItemItemValue.type];
				if (itemClass.MaxUseTimes > 0)
				{
					// The subtraction runs before the string joins. MaxUseTimes 100 and usetimes
					// 30 give "Cnd: 70/100 ".
					string text = string.Format("Cnd: {0} ", itemClass.MaxUseTimes - holdingItemItemValue.usetimes + "/" + itemClass.MaxUseTimes);
					if (itemClass.IsGun())
					{
						// Guns also show a damage percentage from DegradationModifier with base
						// 100 and the fraction of uses left (0.7 in the example above), truncated
						// to int.
						text += string.Format(" Dmg: {0}%", (int)ItemActionAttack.DegradationModifier(100f, (float)(itemClass.MaxUseTimes - holdingItemItemValue.usetimes) / (float)itemClass.MaxUseTimes));
					}
					NGUIWindowManager.Instance.SetLabelText(EnumNGUIWindow.ActiveItemUseTimes, text);
				}
				else
				{
					// Items with no use limit clear the label.
					NGUIWindowManager.Instance.SetLabelText(EnumNGUIWindow.ActiveItemUseTimes, null);
				}
				// An item with a use limit that breaks after use is removed once usetimes exceeds
				// the limit. Max 100 breaks at 101. This check sits inside the every-5-ticks
				// block, so it only runs on those ticks.
				if (itemClass.MaxUseTimes > 0 && itemClass.BreaksAfterUse && holdingItemItemValue.usetimes > itemClass.MaxUseTimes)
				{
					// Removes one item from the held stack. The destroy sound plays only when the
					// item defines that property.
					this.entityPlayer.inventory.DecHoldingItem(1);
					if (itemClass.Properties.Values.ContainsKey(ItemClass.PropSoundDestroy))
					{
						this.gameManager.PlaySoundAtEntity(this.entityPlayer.entityId, itemClass.Properties.Values[ItemClass.PropSoundDestroy], false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Turns a pending hit direction into one of 8 fading overlay slots, then draws and ages every
	/// active slot. The Repaint guard keeps timer decrements and hit consumption to repaint events
	/// only.
	/// </summary>
	private void RenderHitView()
	{
		if (!Event.current.type.Equals(EventType.Repaint))
		{
			return;
		}
		// The held item's own overlay is drawn on every repaint, even with the HUD hidden.
		this.entityPlayer.inventory.holdingItem.OnScreenOverlay(this.entityPlayer.inventory.holdingItemData);
		if (this.entityPlayer.lastHitDirection != GameUtils.EnumHitDirection.None)
		{
			// Each direction owns two slots, 2b and 2b+1, and its counter's parity picks between
			// them. Direction 2 hitting twice uses slot 5, then 4. A byte counter wraps at 256,
			// which is even, so the alternation survives the wrap. Direction values must be 0–3 to
			// fit directionCnt and the 8 slots.
			byte b = (byte)this.entityPlayer.lastHitDirection;
			this.directionCnt[(int)b] += 1;
			int num = (int)(b * 2) + (int)this.directionCnt[(int)b] % 2;
			// A slot stays active for 10 seconds of game time; lastHit holds the seconds left.
			this.lastHit[num] = 10f;
			// Three random screen positions per slot, stored at slot*3 to slot*3+2, place the
			// small splatters; 8 slots × 3 = 24 entries.
			this.lastHitPos[num * 3] = new Vector2((float)UnityEngine.Random.Range(0, Screen.width), (float)UnityEngine.Random.Range(0, Screen.height));
			this.lastHitPos[num * 3 + 1] = new Vector2((float)UnityEngine.Random.Range(0, Screen.width), (float)UnityEngine.Random.Range(0, Screen.height));
			this.lastHitPos[num * 3 + 2] = new Vector2((float)UnityEngine.Random.Range(0, Screen.width), (float)UnityEngine.Random.Range(0, Screen.height));
			// Clears the direction so each hit reported by the player is consumed only once.
			this.entityPlayer.lastHitDirection = GameUtils.EnumHitDirection.None;
		}
		for (int i = 0; i < 8; i++)
		{
			if (this.lastHit[i] > 0f)
			{
				// Colour goes from black at the moment of the hit to white as the slot expires;
				// 7.5 s left gives 0.25.
				float num2 = 1f - this.lastHit[i] / 10f;
				this.DamageMaterial1.SetColor("_MainColor", new Color(num2, num2, num2));
				if (this.guiInGame.IsHUDEnabled())
				{
					// Each slot draws its own full-screen texture, dmg[i], plus the same three
					// small textures at that slot's random positions.
					Graphics.DrawTexture(new Rect(0f, 0f, (float)Screen.width, (float)Screen.height), this.dmg[i], this.DamageMaterial1);
					Graphics.DrawTexture(new Rect(this.lastHitPos[i * 3].x, this.lastHitPos[i * 3].y, (float)this.dmgSmall[0].width, (float)this.dmgSmall[0].height), this.dmgSmall[0], this.DamageMaterial1);
					Graphics.DrawTexture(new Rect(this.lastHitPos[i * 3 + 1].x, this.lastHitPos[i * 3 + 1].y, (float)this.dmgSmall[1].width, (float)this.dmgSmall[1].height), this.dmgSmall[1], this.DamageMaterial1);
					Graphics.DrawTexture(new Rect(this.lastHitPos[i * 3 + 2].x, this.lastHitPos[i * 3 + 2].y, (float)this.dmgSmall[2].width, (float)this.dmgSmall[2].height), this.dmgSmall[2], this.DamageMaterial1);
				}
				// Slots age only while the player is alive. At 0 health every active slot is
				// cleared at once. A slot can end slightly below 0, which stops it.
				if (this.entityPlayer.Health > 0)
				{
					this.lastHit[i] -= Time.deltaTime;
				}
				else
				{
					this.lastHit[i] = 0f;
				}
			}
		}
	}

	/// <summary>
	/// Runs every frame while the game is running and does nothing once the session player is
	/// spawned. It has several phases. On the first unspawned frame it calls BeforePlayerRespawn.
	/// It then counts down and picks or waits for a spawn point, possibly opening the spawn window
	/// and returning. Once the window closes it places the player at the current position and marks
	/// them spawned.
	/// </summary>
	private void UpdateRespawnStatus()
	{
		if (this.gameManager.sessionState.playerState.Spawned)
		{
			return;
		}
		// bLastRespawnActive is false only on the first unspawned frame after a spawn, so
		// BeforePlayerRespawn runs once per respawn.
		if (!this.bLastRespawnActive && !this.gameManager.sessionState.playerState.Spawned)
		{
			// Forgets any earlier spawn window so the reason's branch below opens it again for
			// this respawn.
			this.spawnWindow = null;
			this.entityPlayer.BeforePlayerRespawn(this.respawnReason);
		}
		this.bLastRespawnActive = true;
		// Keeps the player's last-tick position pinned to their current position for every waiting
		// frame.
		this.entityPlayer.ResetLastTickPos(this.entityPlayer.GetPosition());
		// LoadedGame sets the time to 0, so its first frame already passes this point.
		this.respawnTime -= Time.deltaTime;
		if (this.respawnTime > 0f)
		{
			return;
		}
		// Clamping to 0 lets OnGUI hide the label and re-enables Update's fall-below-zero check.
		this.respawnTime = 0f;
		// While the spawn window is open nothing else happens. The only work is lifting the
		// pending respawn point onto terrain when the player still sits at the cSpawnErrorPos
		// height, which the NewGame and EnterMultiplayer branches assign, and the chunk under them
		// has loaded.
		if (this.spawnWindow != null && this.spawnWindow.IsOpen)
		{
			if (Mathf.Abs(this.entityPlayer.GetPosition().y - GameConstants.cSpawnErrorPos.y) < 0.01f)
			{
				Vector3 position = this.entityPlayer.GetPosition();
				Vector3i blockPosition = this.entityPlayer.GetBlockPosition();
				Chunk chunkFromWorldPos = this.gameManager.World.GetChunkFromWorldPos(blockPosition);
				if (chunkFromWorldPos != null)
				{
					float num = (float)(this.gameManager.World.GetHeight(blockPosition.x, blockPosition.z) + 1);
					// Target height is the column height + 1. It is used when y is below 0, above
					// it, or less than 2.5 under it. With height 40 the target is 41: y = 39 snaps
					// to 41 (above 38.5), y = 30 is left alone.
					if (position.y < 0f || num < position.y || (num > position.y && num - 2.5f < position.y))
					{
						this.entityPlayer.SetRespawnPosition(new Vector3(this.entityPlayer.GetPosition().x, num, this.entityPlayer.GetPosition().z));
					}
				}
			}
			return;
		}
		if (this.gameManager.windowManager.IsWindowOpen(ProgressDialog.DefaultWindowId))
		{
			this.gameManager.windowManager.Close(ProgressDialog.DefaultWindowId);
		}
		// Undef stays only if no branch below assigns a position, and then the player is handed to
		// entityPlayer.Respawn.
		SpawnPosition spawnPosition = SpawnPosition.Undef;
		switch (this.respawnReason)
		{
		case RespawnType.NewGame:
			// First pass: pick a random spawn (or (0, error y, 0) with heading 0 if none), put the
			// player there at the cSpawnErrorPos height, open the spawn window and return. In edit
			// mode, or after the window has been shown and closed, the current position is used.
			if (!this.gameManager.IsEditMode() && this.spawnWindow == null)
			{
				spawnPosition = this.gameManager.World.MainChunkCluster.GetRandomSpawnPosition();
				if (spawnPosition.Equals(SpawnPosition.Undef))
				{
					spawnPosition = new SpawnPosition(new Vector3i(0f, GameConstants.cSpawnErrorPos.y, 0f), 0f);
				}
				// The spawn position is already centred in its block column.
				this.entityPlayer.SetRespawnPosition(new Vector3(spawnPosition.position.x, GameConstants.cSpawnErrorPos.y, spawnPosition.position.z));
				this.entityPlayer.SetRespawnRotation(spawnPosition.heading, 0f);
				this.ShowSpawnWindow();
				return;
			}
			spawnPosition = new SpawnPosition(this.entityPlayer.GetPosition(), this.entityPlayer.rotation);
			break;
		case RespawnType.LoadedGame:
			if (!this.gameManager.IsEditMode() && this.spawnWindow == null)
			{
				spawnPosition = new SpawnPosition(this.entityPlayer.GetPosition(), this.entityPlayer.rotation);
				// A loaded game keeps the saved player position and only shows the spawn window.
				this.entityPlayer.SetRespawnPosition(spawnPosition.position);
				this.ShowSpawnWindow();
				return;
			}
			spawnPosition = new SpawnPosition(this.entityPlayer.GetPosition(), this.entityPlayer.rotation);
			break;
		case RespawnType.Teleport:
			spawnPosition = new SpawnPosition(this.entityPlayer.GetPosition(), this.entityPlayer.rotation);
			// y = -1 forces the height rule below to set y to terrain height + 1. With height 40
			// the player ends at 41.25 after the 0.25 lift.
			spawnPosition.position.y = -1f;
			break;
		// Falls back in order: current position, then the player's last spawn position, then a
		// random spawn. It moves on when the position is undefined or equals cSpawnErrorPos.
		case RespawnType.EnterMultiplayer:
			if (!this.gameManager.IsEditMode() && this.spawnWindow == null)
			{
				spawnPosition = new SpawnPosition(this.entityPlayer.GetPosition(), this.entityPlayer.rotation);
				if ((spawnPosition.Equals(SpawnPosition.Undef) || spawnPosition.position.Equals(GameConstants.cSpawnErrorPos)) && !this.entityPlayer.lastSpawnPosition.Equals(SpawnPosition.Undef))
				{
					spawnPosition = this.entityPlayer.lastSpawnPosition;
				}
				if (spawnPosition.Equals(SpawnPosition.Undef) || spawnPosition.position.Equals(GameConstants.cSpawnErrorPos))
				{
					spawnPosition = this.gameManager.World.MainChunkCluster.GetRandomSpawnPosition();
				}
				// A y of exactly 0 is replaced by the cSpawnErrorPos height so that the
				// open-window step above will lift it onto terrain.
				this.entityPlayer.SetRespawnPosition(new Vector3((float)spawnPosition.position.x, (spawnPosition.position.y != 0f) ? spawnPosition.position.y : GameConstants.cSpawnErrorPos.y, (float)spawnPosition.position.z));
				this.ShowSpawnWindow();
				return;
			}
			spawnPosition = new SpawnPosition(this.entityPlayer.GetPosition(), this.entityPlayer.rotation);
			break;
		default:
			if (!this.gameManager.IsEditMode() && this.spawnWindow == null)
			{
				// Every other reason (deaths, repositioning) uses getSpawnPosition's chain of map
				// spawn point, last spawn and current position.
				spawnPosition = this.getSpawnPosition();
				this.entityPlayer.SetRespawnPosition(spawnPosition.position);
				this.ShowSpawnWindow();
				return;
			}
			spawnPosition = new SpawnPosition(this.entityPlayer.GetPosition(), this.entityPlayer.rotation);
			break;
		}
		if (!spawnPosition.Equals(SpawnPosition.Undef))
		{
			// An unloaded chunk at the target hands off to entityPlayer.Respawn and returns.
			// bLastRespawnActive stays true, so BeforePlayerRespawn is not repeated.
			Vector3i blockPos = World.worldToBlockPos(spawnPosition.position);
			Chunk chunkFromWorldPos2 = this.gameManager.World.GetChunkFromWorldPos(blockPos);
			if (chunkFromWorldPos2 == null)
			{
				this.entityPlayer.Respawn(this.respawnReason);
				return;
			}
			float num2 = (float)(this.gameManager.World.GetHeight(blockPos.x, blockPos.z) + 1);
			if (spawnPosition.position.y < 0f || num2 < spawnPosition.position.y || (num2 > spawnPosition.position.y && num2 - 2.5f < spawnPosition.position.y))
			{
				spawnPosition.position.y = num2;
			}
		}
		if (spawnPosition.Equals(SpawnPosition.Undef))
		{
			this.entityPlayer.Respawn(this.respawnReason);
			return;
		}
		// Clears the toggled down mode so it does not carry over into the new life.
		this.modeDown = false;
		// Lifts the spawn 0.25 above the chosen height.
		spawnPosition.position.y = spawnPosition.position.y + 0.25f;
		// The spawn point is written to the player's fields, its last-tick position, respawn
		// position and transform, in one go, so they agree on the first frame after spawning.
		this.entityPlayer.isEntityRemote = true;
		this.entityPlayer.lastSpawnPosition = spawnPosition;
		this.entityPlayer.Spawned = true;
		this.entityPlayer.ResetLastTickPos(spawnPosition.position);
		this.entityPlayer.SetRespawnPosition(spawnPosition.position);
		this.entityPlayer.SetRespawnRotation(spawnPosition.heading, 0f);
		this.entityPlayer.transform.position = spawnPosition.position;
		this.entityPlayer.JetpackWearing = false;
		this.entityPlayer.ParachuteWearing = false;
		// Control is returned only if no modal window is open.
		if (!this.gameManager.windowManager.IsModalWindowOpen())
		{
			this.entityPlayer.SetControllable(true);
		}
		this.entityPlayer.AfterPlayerRespawn(this.respawnReason, 0);
		this.entityPlayer.EnableCamera(true);
		NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.Overlay).GetComponent<NGuiPanelFade>().StartFadeOut();
		// Re-arms the one-time BeforePlayerRespawn call for the next death.
		this.bLastRespawnActive = false;
	}

	/// <summary>
	/// Starts a respawn. It marks the session player unspawned, remembers the reason, and sets the
	/// countdown that UpdateRespawnStatus consumes. Reasons not listed, such as Teleport or
	/// EnterMultiplayer, keep whatever respawnTime already holds, which is 0 after any finished
	/// countdown. Update's fall check calls the session player state's Respawn, not this method.
	/// </summary>
	public void Respawn(RespawnType _type)
	{
		this.gameManager.sessionState.respawnType = _type;
		this.gameManager.sessionState.playerState.Spawned = false;
		this.respawnReason = _type;
		switch (_type)
		{
		case RespawnType.NewGame:
			this.respawnTime = GameConstants.cWelcomeScreenDuration;
			break;
		case RespawnType.LoadedGame:
			this.respawnTime = 0f;
			break;
		case RespawnType.KilledByShot:
		case RespawnType.KilledByMonster:
		case RespawnType.FallenDown:
			this.respawnTime = GameConstants.cDeathTimeDelay;
			break;
		case RespawnType.RepositionPlayer:
		case RespawnType.ChangedTeam:
			this.respawnTime = GameConstants.cRepositionTimeDelay;
			break;
		}
	}

	/// <summary>
	/// Storing the window lets UpdateRespawnStatus wait while it is open. Once it closes, the
	/// non-null reference makes the switch use the current position instead of reopening it.
	/// </summary>
	private void ShowSpawnWindow()
	{
		this.spawnWindow = (SpawnWindow)this.gameManager.windowManager.GetWindow(SpawnWindow.ID);
		this.gameManager.windowManager.Open(this.spawnWindow, true);
	}

	/// <summary>
	/// Tries the map's spawn point, then the session's last spawn position, then the player's
	/// current position if its chunk is loaded. Otherwise it returns Undef, which makes
	/// UpdateRespawnStatus hand off to entityPlayer.Respawn.
	/// </summary>
	private SpawnPosition getSpawnPosition()
	{
		SpawnPosition spawnPosition = SpawnPosition.Undef;
		if (spawnPosition.Equals(SpawnPosition.Undef))
		{
			spawnPosition = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.Map).GetComponent<NGuiMap>().GetSpawnPoint();
			if (!spawnPosition.Equals(SpawnPosition.Undef))
			{
				Debug.Log("1. Spawn pos: Sleeping Bag From Map: " + spawnPosition);
			}
		}
		if (spawnPosition.Equals(SpawnPosition.Undef) && !this.gameManager.sessionState.playerState.lastSpawnPosition.Equals(SpawnPosition.Undef))
		{
			spawnPosition = this.gameManager.sessionState.playerState.lastSpawnPosition;
			Debug.Log("2. Spawn pos: last spawn pos: " + spawnPosition);
		}
		if (spawnPosition.Equals(SpawnPosition.Undef))
		{
			int posX = GameUtils.ToBlock(this.entityPlayer.position.x);
			int posY = GameUtils.ToBlock(this.entityPlayer.position.y);
			int posZ = GameUtils.ToBlock(this.entityPlayer.position.z);
			Chunk chunkFromWorldPos = this.gameManager.World.GetChunkFromWorldPos(posX, posY, posZ);
			if (chunkFromWorldPos != null)
			{
				// A player sitting exactly at the cSpawnErrorPos height is moved to the column
				// height + 1, read through the chunk with the block's wrapped in-chunk index. This
				// writes the player's position directly.
				if (this.entityPlayer.position.y == GameConstants.cSpawnErrorPos.y)
				{
					this.entityPlayer.position.y = (float)(chunkFromWorldPos.GetHeight(ChunkBlockStore.GetWrappedIndex(posX, posZ)) + 1);
				}
				spawnPosition = new SpawnPosition(this.entityPlayer.GetPosition(), this.entityPlayer.rotation);
				Debug.Log("4. Spawn pos: Current player pos: " + spawnPosition);
			}
		}
		return spawnPosition;
	}

	/// <summary>
	/// Runs the whole local control loop each frame. The order is: respawn handling, window
	/// hotkeys, movement and camera, look-ray targeting, interaction, attack and use, drop, slot
	/// change, reload.
	/// </summary>
	protected void Update()
	{
		if (!this.gameManager.gameStatsManager.IsGameStarted())
		{
			// Before the game starts, any leftover movement is zeroed once and applied with Move
			// so the player stops. The nonzero check avoids calling Move every frame.
			if (this.entityPlayer.movementInput.moveForward != 0f || this.entityPlayer.movementInput.moveStrafe != 0f)
			{
				this.entityPlayer.movementInput.moveForward = 0f;
				this.entityPlayer.movementInput.moveStrafe = 0f;
				this.entityPlayer.Move();
			}
			return;
		}
		if (GameStats.GetInt(EnumGameStats.GameState) != 1)
		{
			if (this.entityPlayer.movementInput.moveForward != 0f || this.entityPlayer.movementInput.moveStrafe != 0f)
			{
				this.entityPlayer.movementInput.moveForward = 0f;
				this.entityPlayer.movementInput.moveStrafe = 0f;
				this.entityPlayer.Move();
			}
			return;
		}
		// Respawn handling runs before any input so a just-spawned player is placed before
		// movement is applied.
		this.UpdateRespawnStatus();
		// Caps height at 250 by moving the transform down.
		if (base.transform.position.y > 250f)
		{
			base.transform.position = new Vector3(base.transform.position.x, 250f, base.transform.position.z);
		}
		// Falling below y = 0 starts a FallenDown respawn. Requiring the countdown to be finished
		// keeps it from firing again while a countdown is running.
		if (this.respawnTime <= 0f && base.transform.position.y < 0f)
		{
			this.gameManager.sessionState.playerState.Respawn(RespawnType.FallenDown);
		}
		// An open creative menu blocks most hotkeys below. Edit mode or the debug-menu preference
		// unlocks the console and camera keys.
		bool flag = this.gameManager.windowManager.GetWindow(CreativeMenuWindow.CreativeMenuWindowName).IsOpen;
		bool flag2 = this.gameManager.IsEditMode() || GamePrefs.GetBool(EnumGamePrefs.DebugMenuEnabled);
		// Each window toggle clears AimingGun and plays a click before switching visibility.
		if (!flag && CustomInputs.Instance.isInputDown[10])
		{
			this.entityPlayer.AimingGun = false;
			AudioManager.PlayButtonClick();
			this.gameManager.windowManager.SwitchVisible(CraftingWindow2.CraftingWindowName);
		}
		// Not blocked by the creative-menu flag, so the same input also closes that menu. It fires
		// on release and only in cheat mode.
		if (GameStats.GetBool(EnumGameStats.IsCheatMode) && CustomInputs.Instance.isInputUp[14])
		{
			this.entityPlayer.AimingGun = false;
			AudioManager.PlayButtonClick();
			this.gameManager.windowManager.SwitchVisible(CreativeMenuWindow.CreativeMenuWindowName);
		}
		if (!flag && Input.GetKeyDown(KeyCode.K) && this.gameManager.IsEditMode())
		{
			this.entityPlayer.AimingGun = false;
			AudioManager.PlayButtonClick();
			this.gameManager.windowManager.SwitchVisible(DebugWindow.ID);
		}
		if (!flag && CustomInputs.Instance.isInputDown[12] && this.gameManager.windowManager.GetWindow(EnumNGUIWindow.Map.ToString()) != null)
		{
			this.entityPlayer.AimingGun = false;
			AudioManager.PlayButtonClick();
			this.gameManager.windowManager.SwitchVisible(EnumNGUIWindow.Map.ToString());
		}
		// Only opens the inventory; it never closes it.
		if (!flag && CustomInputs.Instance.isInputUp[13] && !this.gameManager.windowManager.IsWindowOpen(InventoryWindow.ID))
		{
			this.gameManager.windowManager.Open(InventoryWindow.ID, true);
		}
		if (!flag && Input.GetKeyDown(KeyCode.L) && flag2 && !this.gameManager.windowManager.GetWindow(OptionsWindow.ID).IsOpen)
		{
			AudioManager.PlayButtonClick();
			this.gameManager.windowManager.SwitchVisible(ConsoleWindow.ID);
		}
		// Moves the active prefab's bounding box to the block the held item last targeted. hitInfo
		// is reassigned later in this method, so this reads the value from the previous frame.
		if (!flag && Input.GetKeyDown(KeyCode.O) && this.entityPlayer.inventory.holdingItem.CanHold() && this.entityPlayer.inventory.holdingItemData.hitInfo.hit && this.gameManager.GetDynamicPrefabDecorator() != null && this.gameManager.GetDynamicPrefabDecorator().ActivePrefab != null)
		{
			this.gameManager.GetDynamicPrefabDecorator().ActivePrefab.SetBoundingBoxPosition(this.gameManager.World, this.entityPlayer.inventory.holdingItemData.hitInfo.blockPosInside);
		}
		// Input 8 also triggers interaction further down, so in one frame it can both close the
		// crafting window and interact.
		if (!flag && CustomInputs.Instance.isInputDown[8] && this.gameManager.windowManager.GetWindow(CraftingWindow.ID).IsOpen)
		{
			this.gameManager.windowManager.Close(CraftingWindow.ID);
		}
		if (!flag && !this.entityPlayer.AimingGun && flag2 && Input.GetKeyDown(KeyCode.P))
		{
			AudioManager.PlayButtonClick();
			this.entityPlayer.SetCameraAttachedToPlayer(!this.entityPlayer.IsCameraAttachedToPlayerOrScope());
		}
		if (!flag && !this.entityPlayer.AimingGun && flag2 && Input.GetKeyDown(KeyCode.LeftBracket))
		{
			AudioManager.PlayButtonClick();
			// If detached movement is on, any press turns it off. If it is off, a press turns it
			// on only when the camera is not attached to the player or scope.
			this.entityPlayer.movementInput.bDetachedCameraMove = (!this.entityPlayer.movementInput.bDetachedCameraMove && !this.entityPlayer.IsCameraAttachedToPlayerOrScope());
		}
		// While isWalkToRunning is set, all further input handling is skipped.
		if (this.entityPlayer.isWalkToRunning)
		{
			return;
		}
		// Without control, only leftover movement is cleared, with one Move call.
		if (!this.bCanControl)
		{
			if (this.entityPlayer.movementInput.moveForward != 0f || this.entityPlayer.movementInput.moveStrafe != 0f)
			{
				this.entityPlayer.movementInput.moveForward = 0f;
				this.entityPlayer.movementInput.moveStrafe = 0f;
				this.entityPlayer.Move();
			}
		}
		else
		{
			// Running is disabled while aiming.
			this.entityPlayer.movementInput.running = (CustomInputs.Instance.isInput[4] && !this.entityPlayer.AimingGun);
			this.entityPlayer.movementInput.jump = CustomInputs.Instance.isInput[5];
			// Down is held either by input 6 or by the mode toggled with input 7, which works
			// outside edit mode and not while swimming.
			this.entityPlayer.movementInput.down = (CustomInputs.Instance.isInput[6] || this.modeDown);
			if (!this.gameManager.IsEditMode() && !this.entityPlayer.isSwimming && CustomInputs.Instance.isInputDown[7])
			{
				this.modeDown = !this.modeDown;
			}
			// The first flag records that the wheel moved (dead zone 0.001). The second records
			// that something consumed it: orbit zoom, the block tool or the held item. Unconsumed
			// scrolling changes the held slot at the end.
			bool flag3 = false;
			bool flag4 = false;
			float axis = Input.GetAxis("Mouse ScrollWheel");
			if (Mathf.Abs(axis) < 0.001f)
			{
				axis = 0f;
			}
			else
			{
				flag3 = true;
			}
			float num = this.entityPlayer.AimingGun ? this.mouseSensitivityAiming : this.mouseSensitivity;
			float num2 = Input.GetAxis("Mouse X") * num;
			float num3 = Input.GetAxis("Mouse Y") * num * (float)this.mouseInversion;
			if (!this.entityPlayer.movementInput.bDetachedCameraMove)
			{
				// Forward wins over backward, and left (-1) wins over right, when both are held.
				if (CustomInputs.Instance.isInput[0])
				{
					this.entityPlayer.movementInput.moveForward = 1f;
				}
				else if (CustomInputs.Instance.isInput[1])
				{
					this.entityPlayer.movementInput.moveForward = -1f;
				}
				else
				{
					this.entityPlayer.movementInput.moveForward = 0f;
				}
				if (Math.Abs(this.entityPlayer.movementInput.moveForward) < 0.0001f)
				{
					this.entityPlayer.movementInput.moveForward = 0f;
				}
				if (CustomInputs.Instance.isInput[2])
				{
					this.entityPlayer.movementInput.moveStrafe = -1f;
				}
				else if (CustomInputs.Instance.isInput[3])
				{
					this.entityPlayer.movementInput.moveStrafe = 1f;
				}
				else
				{
					this.entityPlayer.movementInput.moveStrafe = 0f;
				}
				if (Math.Abs(this.entityPlayer.movementInput.moveStrafe) < 0.0001f)
				{
					this.entityPlayer.movementInput.moveStrafe = 0f;
				}
				// First-person view, or input 16 not held, turns the player: the accumulated
				// rotation is clamped and the camera follows it. Otherwise only the camera orbits
				// and the wheel zooms.
				if (this.entityPlayer.bFirstPersonView || !CustomInputs.Instance.isInput[16])
				{
					this.entityPlayer.movementInput.bAltCameraMove = false;
					MovementInput movementInput = this.entityPlayer.movementInput;
					movementInput.rotationX += num2;
					MovementInput movementInput2 = this.entityPlayer.movementInput;
					movementInput2.rotationY += num3;
					// Pitch is clamped to ±80; rotationY at 78 plus 5 gives 80.
					this.entityPlayer.movementInput.rotationX = GameUtils.FastClamp(this.entityPlayer.movementInput.rotationX, this.minCameraXAngle, this.maxCameraXAngle);
					this.entityPlayer.movementInput.rotationY = GameUtils.FastClamp(this.entityPlayer.movementInput.rotationY, this.minCameraYAngle, this.maxCameraYAngle);
					this.entityPlayer.movementInput.cameraRotationX = this.entityPlayer.movementInput.rotationX;
					this.entityPlayer.movementInput.cameraRotationY = this.entityPlayer.movementInput.rotationY;
				}
				else
				{
					this.entityPlayer.movementInput.bAltCameraMove = true;
					MovementInput movementInput3 = this.entityPlayer.movementInput;
					movementInput3.cameraRotationX += num2;
					MovementInput movementInput4 = this.entityPlayer.movementInput;
					movementInput4.cameraRotationY += num3;
					this.entityPlayer.movementInput.cameraRotationX = GameUtils.FastClamp(this.entityPlayer.movementInput.cameraRotationX, this.minCameraXAngle, this.maxCameraXAngle);
					this.entityPlayer.movementInput.cameraRotationY = GameUtils.FastClamp(this.entityPlayer.movementInput.cameraRotationY, this.minCameraYAngle, this.maxCameraYAngle);
					// Zoom example: an offset of 0 with the wheel at 0.1 gives -0.5. A wheel of
					// 0.4 would give -2, clamped to -1.6. This consumes the scroll.
					this.entityPlayer.movementInput.cameraDefaultDistanceAdd = Mathf.Max(-1.6f, this.entityPlayer.movementInput.cameraDefaultDistanceAdd - 5f * axis);
					flag4 = true;
				}
				this.entityPlayer.Move();
			}
			else
			{
				// Detached camera free-fly moves the camera transform by a fixed 0.15 per frame,
				// or 0.5 while input 4 is held, without using deltaTime.
				float num4 = 0.15f;
				if (CustomInputs.Instance.isInput[4])
				{
					num4 = 0.5f;
				}
				if (CustomInputs.Instance.isInput[0])
				{
					this.entityPlayer.cameraTransform.position += this.entityPlayer.cameraTransform.forward * num4;
				}
				if (CustomInputs.Instance.isInput[1])
				{
					this.entityPlayer.cameraTransform.position -= this.entityPlayer.cameraTransform.forward * num4;
				}
				if (CustomInputs.Instance.isInput[2])
				{
					this.entityPlayer.cameraTransform.position -= this.entityPlayer.cameraTransform.right * num4;
				}
				if (CustomInputs.Instance.isInput[3])
				{
					this.entityPlayer.cameraTransform.position += this.entityPlayer.cameraTransform.right * num4;
				}
				if (CustomInputs.Instance.isInput[5])
				{
					this.entityPlayer.cameraTransform.position += Vector3.up * num4;
				}
				if (CustomInputs.Instance.isInput[6])
				{
					this.entityPlayer.cameraTransform.position -= Vector3.up * num4;
				}
				this.entityPlayer.cameraTransform.localEulerAngles = new Vector3(this.entityPlayer.cameraTransform.localEulerAngles.x - 1f * num3, this.entityPlayer.cameraTransform.localEulerAngles.y + num2, this.entityPlayer.cameraTransform.localEulerAngles.z);
			}
			// In edit mode, holding input 4 targets the block inside the hit surface instead of
			// the empty cell in front of it.
			bool flag5 = this.gameManager.IsEditMode() && CustomInputs.Instance.isInput[4];
			Ray lookRay = this.entityPlayer.GetLookRay();
			// Starting the ray 0.1 along its direction moves the origin slightly forward before
			// both raycasts.
			lookRay.origin += lookRay.direction.normalized * 0.1f;
			RaycastHit raycastHit;
			// The physics raycast finds items on the item layer. The voxel raycast finds blocks
			// and entities within the shorter of the block and entity reach.
			bool flag6 = Physics.Raycast(lookRay, out raycastHit, GameConstants.cBlockInteractDistance, GameConstants.cLayerItemMask);
			bool editMode = this.gameManager.IsEditMode();
			bool flag7 = Voxel.Raycast(this.gameManager.World, lookRay, GameUtils.FastMin(GameConstants.cBlockInteractDistance, GameConstants.cEntityInteractDistance), GameConstants.cVoxelHitMask, editMode, 37, 0f);
			if (flag7)
			{
				this.voxelRayHitInfo.CopyFrom(Voxel.voxelRayHitInfo);
				// Stepping 0.01 along or against the ray picks the cells on either side of the
				// surface. A hit at x = 5.0 moving +x gives inside block 5 and outside block 4.
				this.voxelRayHitInfo.blockPosInside = World.worldToBlockPos(this.voxelRayHitInfo.point + lookRay.direction.normalized * 0.01f);
				this.voxelRayHitInfo.blockPosOutside = World.worldToBlockPos(this.voxelRayHitInfo.point - lookRay.direction.normalized * 0.01f);
				this.voxelRayHitInfo.hit = true;
				this.voxelRayHitInfo.blockPos = (flag5 ? this.voxelRayHitInfo.blockPosInside : this.voxelRayHitInfo.blockPosOutside);
			}
			else
			{
				this.voxelRayHitInfo.hit = false;
			}
			float num5 = flag6 ? raycastHit.distance : 1000f;
			// Non-solid, non-air blocks are targeted themselves rather than the cell in front.
			if (!this.voxelRayHitInfo.blockValue.Equals(BlockValue.Air) && !Block.Blocks[(int)this.voxelRayHitInfo.blockValue.type].IsSolid)
			{
				this.voxelRayHitInfo.blockPos = this.voxelRayHitInfo.blockPosInside;
			}
			// For terrain hits the item distance is reduced by 1.2 (never below 0.1), so the item
			// wins the comparison below. An item at 3.0 behind terrain at 2.0 wins: 1.8² = 3.24 ≤
			// 4.
			if (flag7 && this.voxelRayHitInfo.tag.Equals("WorldMesh"))
			{
				num5 -= 1.2f;
				if (num5 < 0f)
				{
					num5 = 0.1f;
				}
			}
			// A winning item hit overwrites the hit info with tag "Item", its transform and its
			// point, so the code below treats it as an item.
			if (flag6 && (!flag7 || (flag7 && num5 * num5 <= this.voxelRayHitInfo.distanceSq)))
			{
				this.voxelRayHitInfo.hit = true;
				this.voxelRayHitInfo.tag = "Item";
				this.voxelRayHitInfo.transform = raycastHit.collider.transform;
				this.voxelRayHitInfo.point = raycastHit.point;
				this.voxelRayHitInfo.blockPos = World.worldToBlockPos(this.voxelRayHitInfo.point);
				this.voxelRayHitInfo.distanceSq = raycastHit.distance * raycastHit.distance;
			}
			if (this.entityPlayer.inventory.holdingItemData != null)
			{
				// The held item's data gets this frame's hit info, which its attack and use
				// actions read.
				this.entityPlayer.inventory.holdingItemData.hitInfo = this.voxelRayHitInfo;
			}
			TileEntity tileEntity = null;
			// The first flag allows the right-click use action. It is cleared when a right click
			// opened an editor or a block pickup was handled. The second allows the left-click
			// attack and is cleared when selection or the block tool takes the click.
			bool flag8 = true;
			bool flag9 = true;
			// In edit mode the attack fires once per press; otherwise it fires every frame the
			// button is held.
			bool flag10 = this.gameManager.IsEditMode() ? Input.GetKeyDown(KeyCode.Mouse0) : Input.GetKey(KeyCode.Mouse0);
			bool keyDown = Input.GetKeyDown(KeyCode.Mouse1);
			LootContainer2 lootContainer = null;
			string str = null;
			EntityItem entityItem = null;
			BlockValue blockValue = BlockValue.Air;
			string text = null;
			bool flag11 = false;
			if (this.voxelRayHitInfo.hit)
			{
				// The assignment records whether the target is terrain, which the highlight cube
				// update receives.
				if (flag11 = this.voxelRayHitInfo.tag.Equals("WorldMesh"))
				{
					this.voxelRayHitInfo.blockTag = Block.Blocks[(int)this.voxelRayHitInfo.blockValue.type].Tags;
					blockValue = this.gameManager.World.GetBlock(this.voxelRayHitInfo.blockPosInside);
					if (this.voxelRayHitInfo.distanceSq < GameConstants.cBlockInteractDistance * GameConstants.cBlockInteractDistance)
					{
						text = Block.Blocks[(int)blockValue.type].GetActivationText(blockValue);
						if (text != null)
						{
							// Activation text uses {0} as the key bound to interact input 8.
							text = string.Format(text, CustomInputs.Instance.inputKey[8]);
						}
						tileEntity = this.gameManager.World.GetTileEntity(this.voxelRayHitInfo.blockPosInside);
						// In edit mode, right-clicking a sound emitter opens its editor and
						// suppresses the held item's use action.
						if (keyDown && tileEntity != null && tileEntity is SoundEmitterBlock && this.gameManager.IsEditMode())
						{
							((TileEntityEditWindow)this.gameManager.windowManager.GetWindow(TileEntityEditWindow.TileEntityEditWindowName)).SetTarget(tileEntity);
							this.gameManager.windowManager.Open(TileEntityEditWindow.TileEntityEditWindowName, true);
							flag8 = false;
						}
						if (keyDown && Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.LeftAlt) && this.gameManager.IsEditMode())
						{
							((DecalWindow)this.gameManager.windowManager.GetWindow(DecalWindow.DecalWindowName)).SetTarget(this.voxelRayHitInfo.blockPos, this.voxelRayHitInfo.blockFace);
							this.gameManager.windowManager.Open(DecalWindow.DecalWindowName, true);
							flag8 = false;
						}
					}
				}
				else if (this.voxelRayHitInfo.tag.Equals("Item"))
				{
					entityItem = this.voxelRayHitInfo.transform.GetComponent<EntityItem>();
					if (entityItem != null)
					{
						string itemName = ItemClass.list[(int)entityItem.itemStack.itemValue.type].GetItemName(entityItem.itemStack.itemValue);
						// Localizes the item name unless it is null; stacks larger than 1 use the
						// tooltip that includes the count.
						string text2 = (itemName == null) ? itemName : Localization.Localize(itemName);
						if (entityItem.itemStack.count > 1)
						{
							text = string.Format(Localization.Localize("itemTooltipFocusedSeveral"), CustomInputs.Instance.inputKey[8], text2, entityItem.itemStack.count);
						}
						else
						{
							text = string.Format(Localization.Localize("itemTooltipFocusedOne"), CustomInputs.Instance.inputKey[8], text2);
						}
					}
				}
				else if (this.voxelRayHitInfo.tag.StartsWith("E_") && this.voxelRayHitInfo.distanceSq < GameConstants.cEntityInteractDistance * GameConstants.cEntityInteractDistance)
				{
					Entity entity = null;
					Transform transform = null;
					if ((transform = WorldUtils.ResolveHitTransform(this.voxelRayHitInfo.tag, this.voxelRayHitInfo.transform)) != null && (entity = transform.GetComponent<Entity>()) != null)
					{
						if (!this.gameManager.IsEditMode())
						{
							if (entity.GetLootList() > 0)
							{
								lootContainer = (LootContainer2)this.gameManager.World.GetTileEntity(entity.entityId);
								string str2 = Localization.Localize(EntityClass.list[entity.entityClassId].entityClassName);
								text = string.Format(Localization.Localize("lootEntity"), CustomInputs.Instance.inputKey[8], str2);
								str = str2;
							}
						}
						else if (keyDown)
						{
							this.gameManager.windowManager.GetWindow<EditEntityWindow>(EnumNGUIWindow.EditEntity.ToString()).SetEntity(entity);
							this.gameManager.windowManager.Open(EnumNGUIWindow.EditEntity.ToString(), true);
							flag8 = false;
						}
					}
				}
			}
			// A loot-container block replaces any activation text with a new, empty or touched
			// tooltip, named from its texture at the block's rotation.
			if (tileEntity != null && tileEntity is LootContainer2 && this.voxelRayHitInfo.distanceSq < GameConstants.cEntityInteractDistance * GameConstants.cEntityInteractDistance)
			{
				lootContainer = (LootContainer2)tileEntity;
				BlockValue block = this.gameManager.World.GetBlock(this.voxelRayHitInfo.blockPosInside);
				str = Localization.Localize(Block.Blocks[(int)block.type].GetTextureName(block.rotation));
				if (!lootContainer.bTouched)
				{
					text = string.Format(Localization.Localize("lootTooltipNew"), CustomInputs.Instance.inputKey[8], str);
				}
				else if (lootContainer.IsEmpty())
				{
					text = string.Format(Localization.Localize("lootTooltipEmpty"), CustomInputs.Instance.inputKey[8], str);
				}
				else
				{
					text = string.Format(Localization.Localize("lootTooltipTouched"), CustomInputs.Instance.inputKey[8], str);
				}
			}
			// The label is set only when the text changes, including changes to or from null.
			if (!GameUtils.StringEquals(text, this.lastGUIActivationText))
			{
				NGUIWindowManager.Instance.SetLabelText(EnumNGUIWindow.ActivateInGame, text);
				this.lastGUIActivationText = text;
			}
			Vector3i blockPos = this.voxelRayHitInfo.blockPos;
			// The highlight cube moves to the inside block when edit-mode input 4 is held or the
			// held item focuses inside.
			if (flag5 || this.entityPlayer.inventory.holdingItem.IsFocusBlockInside())
			{
				blockPos = this.voxelRayHitInfo.blockPosInside;
			}
			this.displaycube.Update(flag11, this.gameManager.World, blockPos, this.entityPlayer, flag5);
			// Interaction priority: loot container, then dropped item, then picking up the
			// targeted block.
			if (CustomInputs.Instance.isInputDown[8])
			{
				if (lootContainer != null)
				{
					this.entityPlayer.AimingGun = false;
					Vector3i worldPos = lootContainer.ToWorldPos();
					this.gameManager.LootContainerOpenedServer(worldPos.x, worldPos.y, worldPos.z, lootContainer.entityId, this.gameManager.sessionState.localClientId);
				}
				else if (entityItem != null)
				{
					// Pickup first tries stacking into the bag, then the inventory, then any free
					// bag space. The last argument is true unless the inventory takes it, so a
					// stackable item goes to the bag.
					bool flag12 = this.entityPlayer.bag.CanStackItem(entityItem.itemStack);
					bool flag13 = false;
					if (!flag12)
					{
						flag13 = this.entityPlayer.inventory.CanTakeItem(entityItem.itemStack);
					}
					if (!flag12 && !flag13)
					{
						flag12 = this.entityPlayer.bag.CanTakeItem(entityItem.itemStack);
					}
					if (flag12 || flag13)
					{
						this.gameManager.CollectEntityServer(entityItem.entityId, entityItem.transform.position, this.entityPlayer.entityId, !flag13);
					}
				}
				else if (!blockValue.Equals(BlockValue.Air))
				{
					// A block whose OnPickedUp returns true suppresses the right-click use action
					// this frame.
					flag8 = !Block.Blocks[(int)blockValue.type].OnPickedUp(this.gameManager.World, this.voxelRayHitInfo.blockPosInside, blockValue, this.entityPlayer);
				}
			}
			if (this.voxelRayHitInfo.hit && Input.GetKeyDown(KeyCode.Mouse0) && flag9)
			{
				// A left-click press on any hit is offered to the selection box first; if it
				// selects, the attack is skipped.
				flag9 = !SelectionBoxManager.Instance.Select(this.voxelRayHitInfo);
			}
			int num6 = -1;
			if (Input.anyKey)
			{
				// Keys 1–9 pick slots 0–8 and key 0 picks slot 9. The loop does not break, so with
				// 3 and 5 both pressed the later key wins and slot 4 is chosen.
				for (int i = 0; i < 10; i++)
				{
					if (Input.GetKeyDown(KeyCode.Alpha0 + i))
					{
						num6 = ((i != 0) ? (i - 1) : 9);
					}
				}
			}
			if (!flag4)
			{
				if (this.gameManager.IsEditMode())
				{
					flag4 = this.gameManager.GetActiveBlockTool().ConsumeScrollWheel(this.entityPlayer.inventory.holdingItemData, axis);
				}
				if (!flag4)
				{
					flag4 = this.entityPlayer.inventory.holdingItem.ConsumeScrollWheel(this.entityPlayer.inventory.holdingItemData, axis);
				}
			}
			if (this.gameManager.IsEditMode())
			{
				this.gameManager.GetActiveBlockTool().CheckKeys(this.voxelRayHitInfo);
				SelectionBoxManager.Instance.CheckKeys(this.gameManager);
			}
			// Edit mode lets the block tool handle the attack first, and the held item attacks
			// only if the tool did not. On release the tool is asked only for non-gun items.
			if (flag9 && flag10)
			{
				if (this.gameManager.IsEditMode())
				{
					flag9 = !this.gameManager.GetActiveBlockTool().ExecuteAttackAction(this.entityPlayer.inventory.holdingItemData, false);
				}
				if (flag9)
				{
					this.entityPlayer.inventory.holdingItem.ExecuteAttackAction(this.entityPlayer.inventory.holdingItemData, false);
				}
			}
			if (flag9 && Input.GetKeyUp(KeyCode.Mouse0))
			{
				if (this.gameManager.IsEditMode() && !this.entityPlayer.inventory.holdingItem.IsGun())
				{
					flag9 = !this.gameManager.GetActiveBlockTool().ExecuteAttackAction(this.entityPlayer.inventory.holdingItemData, true);
				}
				if (flag9)
				{
					this.entityPlayer.inventory.holdingItem.ExecuteAttackAction(this.entityPlayer.inventory.holdingItemData, true);
				}
			}
			// Unlike attack, the use action runs on the held item first and then also on the block
			// tool in edit mode, for non-gun items.
			if (flag8 && keyDown)
			{
				this.entityPlayer.inventory.holdingItem.ExecuteUseAction(this.entityPlayer.inventory.holdingItemData, false);
				if (this.gameManager.IsEditMode() && !this.entityPlayer.inventory.holdingItem.IsGun())
				{
					this.gameManager.GetActiveBlockTool().ExecuteUseAction(this.entityPlayer.inventory.holdingItemData, false);
				}
			}
			if (flag8 && Input.GetKeyUp(KeyCode.Mouse1))
			{
				this.entityPlayer.inventory.holdingItem.ExecuteUseAction(this.entityPlayer.inventory.holdingItemData, true);
				if (this.gameManager.IsEditMode() && !this.entityPlayer.inventory.holdingItem.IsGun())
				{
					this.gameManager.GetActiveBlockTool().ExecuteUseAction(this.entityPlayer.inventory.holdingItemData, true);
				}
			}
			if (this.dropTime > 0f)
			{
				this.dropTime -= Time.deltaTime;
			}
			// Drops one item from the held stack when the item can be dropped. A 0.5-second
			// cooldown limits drops to about two per second.
			if (!this.entityPlayer.AimingGun && CustomInputs.Instance.isInputDown[9])
			{
				Vector3 dropPosition = this.entityPlayer.GetDropPosition();
				ItemValue holdingItemItemValue = this.entityPlayer.inventory.holdingItemItemValue;
				if (ItemClass.list[(int)holdingItemItemValue.type].CanDrop() && (int)this.entityPlayer.inventory.holdingCount > 0 && this.dropTime <= 0f)
				{
					this.dropTime = 0.5f;
					this.gameManager.DropEntityItemServer((int)holdingItemItemValue.rawData, 1, dropPosition, Vector3.zero, Vector3.zero, ItemClass.list[(int)holdingItemItemValue.type].GetLifetimeOnDrop(), this.entityPlayer.entityId, this.entityPlayer.inventory.holdingItemIdx);
					this.gameManager.PlaySoundAtEntity(this.entityPlayer.entityId, "itemdropped", false);
				}
			}
			if (flag3 && !flag4)
			{
				this.entityPlayer.AimingGun = false;
				// Scrolling up (positive axis) selects the previous slot and scrolling down the
				// next one.
				this.entityPlayer.inventory.SetHoldingItemIdx(this.entityPlayer.inventory.holdingItemIdx - (int)Mathf.Sign(axis));
			}
			if (num6 != -1)
			{
				this.entityPlayer.AimingGun = false;
				this.entityPlayer.inventory.SetHoldingItemIdx(num6);
			}
			// Reload is sent as an RPC to all clients with the player's id, only when holding a
			// gun that can reload.
			if (CustomInputs.Instance.isInputDown[11] && this.entityPlayer.inventory.IsHoldingGun() && this.entityPlayer.inventory.GetHoldingGun().CanReload(this.entityPlayer.inventory.holdingItemData.attackActionData))
			{
				this.gameManager.GetRPCNetworkView().RPC("RPC_ReloadGun", RPCMode.All, new object[]
				{
					this.entityPlayer.entityId,
					0.01f
				});
			}
		}
	}

	/// <summary>
	/// Gates the movement and interaction part of Update.
	/// </summary>
	public void SetControllable(bool _b)
	{
		this.bCanControl = _b;
	}

	protected GameManager gameManager;

	protected GUIInGame guiInGame;

	/// <summary>
	/// False until SetControllable(true), so Update only zeroes movement before then.
	/// </summary>
	protected bool bCanControl;

	protected bool bLastRespawnActive;

	/// <summary>
	/// Seconds left before respawn placement proceeds; 0 when no countdown is running.
	/// </summary>
	protected float respawnTime;

	protected RespawnType respawnReason;

	/// <summary>
	/// Null until the spawn window is shown for the current respawn, after which it marks that the
	/// window was already offered.
	/// </summary>
	protected SpawnWindow spawnWindow;

	protected Quaternion aimingObjectLastCheckedRotation;

	protected Vector3 aimingObjectLastCheckedPosition;

	protected float aimingObjectLastTimeChecked;

	protected EntityPlayerLocal entityPlayer;

	/// <summary>
	/// Down mode toggled by input 7; cleared on respawn.
	/// </summary>
	private bool modeDown;

	/// <summary>
	/// 1 or -1; multiplies Mouse Y.
	/// </summary>
	private int mouseInversion;

	private Material DamageMaterial1;

	private RenderDisplacedCube displaycube;

	private string lastGUIActivationText;

	/// <summary>
	/// Seconds of drop cooldown left.
	/// </summary>
	private float dropTime;

	private UILabel respawnTimeLabel;

	private float mouseSensitivity;

	private float mouseSensitivityAiming;

	/// <summary>
	/// Yaw limit of ±360 and pitch limit of ±80, applied to both body and orbit camera rotation.
	/// </summary>
	private float minCameraXAngle = -360f;

	private float maxCameraXAngle = 360f;

	private float minCameraYAngle = -80f;

	private float maxCameraYAngle = 80f;

	protected GUIBlinker blinkerJetpack = new GUIBlinker(0.8f);

	/// <summary>
	/// Reused every frame for the combined voxel and item hit and handed to the held item's data.
	/// </summary>
	private WorldRayHitInfoExt voxelRayHitInfo = new WorldRayHitInfoExt();

	/// <summary>
	/// One byte counter per hit direction; its parity picks that direction's slot.
	/// </summary>
	private byte[] directionCnt = new byte[4];

	/// <summary>
	/// Seconds left on each of the 8 overlay slots.
	/// </summary>
	private float[] lastHit = new float[8];

	private Texture2D[] dmg = new Texture2D[8];

	private Texture2D[] dmgSmall = new Texture2D[3];

	/// <summary>
	/// Three positions per slot for the small splatters.
	/// </summary>
	private Vector2[] lastHitPos = new Vector2[24];
}
