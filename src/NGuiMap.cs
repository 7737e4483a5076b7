/*
 * Draws a scrollable, zoomable minimap from the game manager's map texture and lays NGUI sprites
 * over it for entities, explored respawn points and players' spawn points. Setup waits until a
 * world, a local player and a map texture all exist; Start, OnEnable, Update and GetSpawnPoint
 * each retry initializeMap until IsInitialized is set. mapMiddlePos holds the view centre as world
 * (x, z), and dragging, the zoom buttons and enabling the map change it. Each frame the centre is
 * clamped and the texture's uvRect is set before the sprites are placed, so both use the same
 * centre and zoom. A click picks a marker and writes its key to the local player's
 * selectedSpawnPointKey, which GetSpawnPoint reads later.
 */
using System.Collections.Generic;
using UnityEngine;

public class NGuiMap : MonoBehaviour, INGuiButtonOnClick {
    /// <summary>
    /// MapOnScreenSize is the map's width in UI units and stays fixed; initializeMap replaces the
    /// texture and world sizes, and MapDTMSize becomes twice the texture width, so one texel covers
    /// two world units.
    /// </summary>
    protected float MapOnScreenSize = 1124f;
    protected float MapTextureSize = 1280f;
    protected float MapDTMSize = 2580f;
    /// <summary>
    /// Bounds for zoomScale, which with factorScale 1 is the fraction of the texture's width that
    /// is shown; 1 shows the whole map.
    /// </summary>
    protected float MinZoomScale = 0.3f;
    protected float MaxZoomScale = 1f;
    public Texture2D MaskTexture;
    public Transform transformSpritesParent;
    public Transform spriteSelected;
    public Transform btnZoomIn;
    public Transform btnZoomOut;
    public Transform prefabMapSprite;
    public Transform prefabMapSpriteSleepingBagPlayer;
    public Transform prefabMapSpriteSleepingBagOther;
    public Transform prefabMapSpriteStartingPoint;
    public Transform NGUICamera;
    protected GameManager gameManager;
    protected EntityPlayer localPlayer;
    protected World world;
    private float MapSpritSizeFactor;
    private float MapTextSizeDTMFactor;
    private float MapTextSizeScreenFactor;
    protected float factorScale;
    /// <summary>
    /// The default of 0.8 shows 80% of the map's width.
    /// </summary>
    protected float zoomScale = 0.8f;
    protected float dragFactorSizeOfMap = 1f;
    protected Vector2 mapMiddlePos = Vector2.zero;
    private UITexture mapUITexture;
    protected bool bDrawLocalPlayer = true;
    protected bool bAllowSelecting = true;
    private bool IsInitialized;
    /// <summary>
    /// Keyed by entityId for entity icons, by a spawn point hash in the high 32 bits with all low
    /// bits set for explored respawn points, and by a hash in the high bits with the owner's
    /// entityId in the low bits for player spawn points.
    /// </summary>
    private DictionarySave<long, MapSpriteEntry> sprites = new DictionarySave<long, MapSpriteEntry>();
    /// <summary>
    /// Filled anew on each updateSprites pass with the keys seen in that pass; entries not in it
    /// are destroyed at the end of the pass.
    /// </summary>
    private HashSet<long> spriteActiveKeys = new HashSet<long>();

    protected virtual void Awake() {
        // Only the mask is set here; the main texture is assigned in initializeMap once the map
        // texture exists.
        this.mapUITexture = this.transform.Find("Map").GetComponent<UITexture>();
        this.mapUITexture.material.SetTexture("_MaskTex", (Texture) this.MaskTexture);
    }

    protected void Start() {
        // Initialization can fail here if the world or map texture is not ready yet; Update keeps
        // retrying it every frame.
        if (!this.IsInitialized)
            this.initializeMap();
        if (!this.IsInitialized)
            return;
        this.updateUIMap();
    }

    protected void OnEnable() {
        if (!this.IsInitialized)
            this.initializeMap();
        if (!this.IsInitialized)
            return;
        // Centres the view on the local player, with world z stored in the vector's y; updateUIMap
        // pulls the centre back inside the map edges later.
        this.mapMiddlePos = (Vector2) new Vector3(((Component) this.gameManager.World.GetLocalPlayer()).transform.position.x, ((Component) this.gameManager.World.GetLocalPlayer()).transform.position.z, 0.0f);
    }

    protected virtual void Update() {
        // Nothing runs until the world, the local player and the map texture all exist, the same
        // three conditions initializeMap checks.
        if (this.gameManager.World == null || (UnityEngine.Object) this.gameManager.World.GetLocalPlayer() == (UnityEngine.Object) null || (UnityEngine.Object) this.gameManager.MapTexture == (UnityEngine.Object) null)
            return;
        if (!this.IsInitialized)
            this.initializeMap();
        // The view is clamped before the sprites are positioned, so markers and texture agree
        // within a frame.
        this.updateUIMap();
        this.updateSprites();
        if (this.bAllowSelecting && Input.GetKeyDown(KeyCode.Mouse0)) {
            // The click is turned into the units that sprite localPosition uses, so the test below
            // compares the two directly.
            Vector3 screenSpacePosition = this.convertMouseToScreenSpace(Input.mousePosition);
            foreach (long key in this.sprites.Keys) {
                Vector3 localPosition = this.sprites[key].sprite.transform.localPosition;
                // A click selects the first spawn marker within 20 units on both axes. Clicking the one
                // already selected clears the selection instead.
                if (this.sprites[key].type != MapSpriteType.Player && (double) Mathf.Abs(localPosition.x - screenSpacePosition.x) < 20.0 && (double) Mathf.Abs(localPosition.y - screenSpacePosition.y) < 20.0) {
                    if (this.localPlayer.selectedSpawnPointKey == key) {
                        this.localPlayer.selectedSpawnPointKey = -1L;
                    } else {
                        this.localPlayer.selectedSpawnPointKey = key;
                    }
                    AudioManager.PlayButtonClick();
                    break;
                }
            }
        }
        // Debug teleport: it needs selecting to be allowed, the debug menu pref, cheat mode and a
        // right mouse button release.
        if (!this.bAllowSelecting || !GamePrefs.GetBool(EnumGamePrefs.DebugMenuEnabled) || !Input.GetKeyUp(KeyCode.Mouse1) || !GameStats.GetBool(EnumGameStats.IsCheatMode))
            return;
        // The clicked point becomes world x and z, clamped to plus or minus MapDTMSize / 2, the
        // extent the texture covers; with a 1280 texture, x = 1500 becomes 1280.
        Vector3 screenPos = this.convertMouseToWorldSpace(Input.mousePosition);
        if ((double) screenPos.x < (double) -this.MapDTMSize / 2.0)
            screenPos.x = -this.MapDTMSize / 2f;
        if ((double) screenPos.x > (double) this.MapDTMSize / 2.0)
            screenPos.x = this.MapDTMSize / 2f;
        if ((double) screenPos.z < (double) -this.MapDTMSize / 2.0)
            screenPos.z = -this.MapDTMSize / 2f;
        if ((double) screenPos.z > (double) this.MapDTMSize / 2.0)
            screenPos.z = this.MapDTMSize / 2f;
        // Height is fixed at 180, and the move goes through Respawn with RespawnType.Teleport
        // instead of setting the transform.
        this.localPlayer.SetTeleportPosition(new Vector3(screenPos.x, 180f, screenPos.z));
        this.localPlayer.Respawn(RespawnType.Teleport);
    }

    protected virtual void initializeMap() {
        // If the world, local player or map texture is missing, this returns with IsInitialized
        // still false, so its callers try again later.
        this.gameManager = (GameManager) Object.FindObjectOfType(typeof (GameManager));
        if (this.gameManager.World == null || (UnityEngine.Object) this.gameManager.World.GetLocalPlayer() == (UnityEngine.Object) null || (UnityEngine.Object) this.gameManager.MapTexture == (UnityEngine.Object) null)
            return;
        this.MapTextureSize = (float) this.gameManager.MapTexture.width;
        this.MapDTMSize = (float) this.gameManager.MapTexture.width * 2f;
        this.factorScale = 1f;
        // Drag speed grows with texture size; a 1280 texture gives about 2.21, which OnDrag then
        // multiplies by the pixel ratio and the zoom.
        this.dragFactorSizeOfMap = this.MapTextureSize / 580f;
        this.world = this.gameManager.World;
        this.localPlayer = this.world.GetLocalPlayer();
        this.mapUITexture = this.transform.Find("Map").GetComponent<UITexture>();
        this.mapUITexture.material.SetTexture("_MainTex", (Texture) this.gameManager.MapTexture);
        // The zoom buttons send their clicks to NGuiButtonOnClick; a missing button or handler is
        // skipped.
        if ((UnityEngine.Object) this.btnZoomIn != (UnityEngine.Object) null && (UnityEngine.Object) ((Component) this.btnZoomIn).GetComponent<NGuiButtonOnClickHandler>() != (UnityEngine.Object) null)
            ((Component) this.btnZoomIn).GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = (INGuiButtonOnClick) this;
        if ((UnityEngine.Object) this.btnZoomOut != (UnityEngine.Object) null && (UnityEngine.Object) ((Component) this.btnZoomOut).GetComponent<NGuiButtonOnClickHandler>() != (UnityEngine.Object) null)
            ((Component) this.btnZoomOut).GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = (INGuiButtonOnClick) this;
        // Ratios used by updateUIMap and the coordinate converters; an on-screen size of 1124 and
        // a DTM of 2560 give 0.4390625 UI units per world unit.
        this.MapSpritSizeFactor = this.MapOnScreenSize / this.MapDTMSize;
        this.MapTextSizeDTMFactor = this.MapTextureSize / this.MapDTMSize;
        this.MapTextSizeScreenFactor = this.MapTextureSize / this.MapOnScreenSize;
        this.IsInitialized = true;
    }

    private void updateUIMap() {
        // With scale = factorScale * zoomScale, the factors cancel to num1 = 0.5 * MapDTMSize *
        // scale, half the visible width in world units, and num2 = scale, the visible fraction of
        // the texture.
        float num1 = this.MapOnScreenSize * 0.5f * (1f / this.MapSpritSizeFactor) * (this.factorScale * this.zoomScale);
        float num2 = this.MapOnScreenSize * this.MapTextSizeScreenFactor * (this.factorScale * this.zoomScale) / this.MapTextureSize;
        // The centre is clamped so the uv window stays in [0,1], where u = (centre - num1) /
        // MapDTMSize + 0.5. With a DTM of 2560, scale 0.8 and centre x 500, u is 0.295 and the
        // right edge 1.095, so the centre moves to 256, giving u 0.2 and a right edge of 1.0.
        if ((double) (this.mapMiddlePos.x - num1) * (double) this.MapTextSizeDTMFactor / (double) this.MapTextureSize + 0.5 < 0.0)
            this.mapMiddlePos = (Vector2) new Vector3((float) (-0.5 * (double) this.MapTextureSize / (double) this.MapTextSizeDTMFactor) + num1, this.mapMiddlePos.y, 0.0f);
        else if ((double) (this.mapMiddlePos.x - num1) * (double) this.MapTextSizeDTMFactor / (double) this.MapTextureSize + 0.5 + (double) num2 > 1.0)
            this.mapMiddlePos = (Vector2) new Vector3((float) ((0.5 - (double) num2) * (double) this.MapTextureSize / (double) this.MapTextSizeDTMFactor) + num1, this.mapMiddlePos.y, 0.0f);
        // The same clamp on the vertical axis, using the world z kept in mapMiddlePos.y.
        if ((double) (this.mapMiddlePos.y - num1) * (double) this.MapTextSizeDTMFactor / (double) this.MapTextureSize + 0.5 < 0.0)
            this.mapMiddlePos = (Vector2) new Vector3(this.mapMiddlePos.x, (float) (-0.5 * (double) this.MapTextureSize / (double) this.MapTextSizeDTMFactor) + num1, 0.0f);
        else if ((double) (this.mapMiddlePos.y - num1) * (double) this.MapTextSizeDTMFactor / (double) this.MapTextureSize + 0.5 + (double) num2 > 1.0)
            this.mapMiddlePos = (Vector2) new Vector3(this.mapMiddlePos.x, (float) ((0.5 - (double) num2) * (double) this.MapTextureSize / (double) this.MapTextSizeDTMFactor) + num1, 0.0f);
        float num3 = (float) (((double) this.mapMiddlePos.x - (double) num1) * (double) this.MapTextSizeDTMFactor / (double) this.MapTextureSize) + 0.5f;
        float num4 = (float) (((double) this.mapMiddlePos.y - (double) num1) * (double) this.MapTextSizeDTMFactor / (double) this.MapTextureSize) + 0.5f;
        // The uv rectangle is square with side num2; at scale 1 both clamps force the centre to 0
        // and the whole texture shows.
        this.mapUITexture.uvRect = new Rect(num3, num4, num2, num2);
    }

    /// <summary>
    /// Size for every marker and for the selection highlight; an override changes all of them
    /// together.
    /// </summary>
    protected virtual Vector3 getSpriteScale() {
        return new Vector3(30f, 30f, 1f);
    }

    private void updateSprites() {
        // Three passes create any missing sprites, move them for the current centre and zoom, and
        // record their keys; anything left unrecorded is destroyed afterwards.
        this.spriteActiveKeys.Clear();
        foreach (SpawnPoint spawnPoint in this.world.ExploredRespawnPoints) {
            // The hash fills the high 32 bits and all low 32 bits are set, so hash 5 gives
            // 0x5FFFFFFFF; spawn point keys further down put an entityId in the low bits instead.
            long key1 = (long) spawnPoint.GetHashCode() << 32 | (long) uint.MaxValue;
            GameObject gameObject = (GameObject) null;
            if (!this.sprites.ContainsKey(key1)) {
                gameObject = NGUITools.AddChild(this.transformSpritesParent.gameObject, this.prefabMapSpriteStartingPoint.gameObject);
                gameObject.GetComponent<UISprite>().depth = 20;
                if ((bool) (UnityEngine.Object) gameObject) {
                    gameObject.transform.localScale = this.getSpriteScale();
                    // A start point keeps its spawn position in the entry, which GetSpawnPoint
                    // returns when that marker is selected.
                    this.sprites[key1] = new MapSpriteEntry(gameObject, MapSpriteType.StartPoint, spawnPoint.spawnPosition.position, -1);
                    gameObject.GetComponent<UISprite>().depth = 1;
                }
            } else
                gameObject = this.sprites[key1].sprite;
            if ((UnityEngine.Object) gameObject != (UnityEngine.Object) null) {
                gameObject.transform.localPosition = this.convertWorldToScreenPosition(spawnPoint.spawnPosition.position);
                gameObject.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
                this.spriteActiveKeys.Add(key1);
            }
        }
        foreach (KeyValuePair<int, Entity> keyValuePair in this.world.Entities) {
            int entityId = keyValuePair.Value.entityId;
            GameObject gameObject = (GameObject) null;
            if (!this.sprites.ContainsKey((long) entityId)) {
                // An icon is made only if the entity asks for one, the local player counts only
                // when bDrawLocalPlayer is set, and with IsShowAllPlayersOnMap off other players
                // are left out while the local player and non-player entities still show.
                if (keyValuePair.Value.IsDrawMapIcon() && (keyValuePair.Value.entityId != this.gameManager.myPlayer.entityId || this.bDrawLocalPlayer) && (GameStats.GetBool(EnumGameStats.IsShowAllPlayersOnMap) || !(keyValuePair.Value is EntityPlayer) || !GameStats.GetBool(EnumGameStats.IsShowAllPlayersOnMap) && keyValuePair.Value.entityId == this.gameManager.myPlayer.entityId)) {
                    gameObject = NGUITools.AddChild(this.transformSpritesParent.gameObject, this.prefabMapSprite.gameObject);
                    gameObject.GetComponent<UISprite>().spriteName = keyValuePair.Value.GetMapIcon();
                    gameObject.GetComponent<UISprite>().depth = keyValuePair.Value.GetLayerForMapIcon();
                    gameObject.GetComponent<TweenAlpha>().enabled = keyValuePair.Value.IsMapIconBlinking();
                }
                // An entity that fails the test gets no entry, so it is tested again on every
                // later pass and never enters spriteActiveKeys.
                if ((bool) (UnityEngine.Object) gameObject) {
                    gameObject.transform.localScale = this.getSpriteScale();
                    this.sprites[(long) entityId] = new MapSpriteEntry(gameObject, MapSpriteType.Player, Vector3.zero, keyValuePair.Value.entityId);
                }
            } else
                gameObject = this.sprites[(long) entityId].sprite;
            if ((UnityEngine.Object) gameObject != (UnityEngine.Object) null) {
                gameObject.transform.localPosition = this.convertWorldToScreenPosition(keyValuePair.Value.transform.position);
                // Entity icons turn by the negated rotationYaw, while respawn point markers above
                // are kept unrotated.
                gameObject.transform.localEulerAngles = new Vector3(0.0f, 0.0f, -keyValuePair.Value.rotationYaw);
                this.spriteActiveKeys.Add((long) entityId);
            }
        }
        foreach (KeyValuePair<int, EntityPlayer> keyValuePair in this.world.Players) {
            for (int index = 0; index < keyValuePair.Value.SpawnPoints.Count; ++index) {
                // The hash is paired with the owner's entityId, so two players with equal spawn
                // point hashes get separate markers; the local player's own points use their own
                // prefab and draw above other players' points (depth 1 against 0).
                long key2 = (long) keyValuePair.Value.SpawnPoints[index].GetHashCode() << 32 | (uint) keyValuePair.Value.entityId;
                if (!this.sprites.ContainsKey(key2)) {
                    GameObject gameObject = (GameObject) null;
                    if (keyValuePair.Value.entityId == this.gameManager.myPlayer.entityId) {
                        gameObject = NGUITools.AddChild(this.transformSpritesParent.gameObject, this.prefabMapSpriteSleepingBagPlayer.gameObject);
                        gameObject.GetComponent<UISprite>().depth = 1;
                    } else {
                        gameObject = NGUITools.AddChild(this.transformSpritesParent.gameObject, this.prefabMapSpriteSleepingBagOther.gameObject);
                        gameObject.GetComponent<UISprite>().depth = 0;
                    }
                    gameObject.transform.localScale = this.getSpriteScale();
                    this.sprites[key2] = new MapSpriteEntry(gameObject, MapSpriteType.SleepingBag, keyValuePair.Value.SpawnPoints[index].ToVector3(), -1);
                }
                this.sprites[key2].sprite.transform.localPosition = this.convertWorldToScreenPosition(keyValuePair.Value.SpawnPoints[index].ToVector3());
                this.spriteActiveKeys.Add(key2);
            }
        }
        // Keys are only marked inside this loop; the callback given to RemoveAllMarked destroys
        // each marked sprite's GameObject and removes its entry.
        foreach (long key in this.sprites.Keys) {
            if (!this.spriteActiveKeys.Contains(key))
                this.sprites.MarkToRemove(key);
        }
        this.sprites.RemoveAllMarked((DictionarySave<long, MapSpriteEntry>.DictionaryRemoveCallback) (_key => {
            UnityEngine.Object.Destroy((UnityEngine.Object) this.sprites[_key].sprite);
            this.sprites.Remove(_key);
        }));
        // A selection whose marker vanished in this pass is reset to -1 and the highlight is
        // hidden; otherwise the highlight is moved onto the selected marker at depth 10.
        bool active = this.localPlayer.selectedSpawnPointKey != -1L && this.sprites.ContainsKey(this.localPlayer.selectedSpawnPointKey);
        if (active) {
            this.spriteSelected.transform.localScale = this.getSpriteScale();
            this.spriteSelected.position = this.sprites[this.localPlayer.selectedSpawnPointKey].sprite.transform.position;
            this.spriteSelected.GetComponent<UISprite>().depth = 10;
        } else
            this.localPlayer.selectedSpawnPointKey = -1L;
        this.spriteSelected.gameObject.SetActive(active);
    }

    private Vector3 convertWorldToScreenPosition(Vector3 _worldPosition) {
        // Offset from the centre times MapSpritSizeFactor, divided by the zoom: with a DTM of 2560
        // and scale 0.8, a point 256 units east of the centre lands at 256 * 0.4390625 / 0.8 =
        // 140.5, and the view edge num1 = 1024 lands at 562, half of MapOnScreenSize.
        return new Vector3((float) (((double) _worldPosition.x - (double) this.mapMiddlePos.x) * (double) this.MapSpritSizeFactor) / (this.factorScale * this.zoomScale), (float) (((double) _worldPosition.z - (double) this.mapMiddlePos.y) * (double) this.MapSpritSizeFactor) / (this.factorScale * this.zoomScale), -0.5f);
    }

    private Vector3 convertMouseToScreenSpace(Vector3 _mousePos) {
        // The mouse is measured from the map window's parent on screen, scaled by the UI root's
        // pixel ratio, and shifted by the window's local offset. The y term counts from the top of
        // the screen, because Unity's mouse y grows from the bottom.
        Vector3 vector3 = this.NGUICamera.camera.WorldToScreenPoint(NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.Map).parent.position);
        Vector3 localPosition = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.Map).localPosition;
        float pixelRatioFactor = NGuiDragAndDropItemRoot.GetPixelRatioFactor(NGuiDragAndDropItemRoot.uiRoot);
        return new Vector3((float) (((double) _mousePos.x - (double) vector3.x) * (double) pixelRatioFactor) - localPosition.x, (float) (-1.0 * ((double) Screen.height - (double) _mousePos.y - (double) vector3.y) * (double) pixelRatioFactor) - localPosition.y, 0.0f);
    }

    private Vector3 convertMouseToWorldSpace(Vector3 _mousePos) {
        Vector3 screenSpacePosition = this.convertMouseToScreenSpace(_mousePos);
        // Inverse of convertWorldToScreenPosition: 140.5 / 0.4390625 * 0.8 = 256 world units from
        // the centre. Screen y becomes world z, and the returned y is 0.
        return new Vector3((float) ((double) screenSpacePosition.x / (double) this.MapSpritSizeFactor * ((double) this.factorScale * (double) this.zoomScale)) + this.mapMiddlePos.x, 0.0f, (float) ((double) screenSpacePosition.y / (double) this.MapSpritSizeFactor * ((double) this.factorScale * (double) this.zoomScale)) + this.mapMiddlePos.y);
    }

    public SpawnPosition GetSpawnPoint() {
        // This can run before the map has ever shown, so it initializes and builds the sprites
        // once to make the selected key resolvable.
        if (!this.IsInitialized) {
            this.initializeMap();
            if (this.IsInitialized)
                this.updateSprites();
        }
        // The result is Undef with no local player, or when there is no selection (-1 or a key
        // without a marker) and the player owns no spawn points. Otherwise it is the selected
        // marker's stored position, or else the player's first spawn point, with rotation 0 in
        // both cases.
        if ((UnityEngine.Object) this.localPlayer == (UnityEngine.Object) null)
            return SpawnPosition.Undef;
        if (this.localPlayer.selectedSpawnPointKey == -1L && this.localPlayer.SpawnPoints.Count == 0)
            return SpawnPosition.Undef;
        if (!this.sprites.ContainsKey(this.localPlayer.selectedSpawnPointKey) && this.localPlayer.SpawnPoints.Count == 0)
            return SpawnPosition.Undef;
        if (this.sprites.ContainsKey(this.localPlayer.selectedSpawnPointKey))
            return new SpawnPosition(this.sprites[this.localPlayer.selectedSpawnPointKey].position, 0.0f);
        return new SpawnPosition(this.localPlayer.SpawnPoints[0].ToVector3(), 0.0f);
    }

    protected void OnDrag(Vector2 delta) {
        float pixelRatioFactor = NGuiDragAndDropItemRoot.GetPixelRatioFactor(NGuiDragAndDropItemRoot.uiRoot);
        // The centre moves opposite to the drag delta, scaled by the pixel ratio, the texture-size
        // factor and the zoom; updateUIMap clamps the result on the next frame.
        this.mapMiddlePos -= (Vector2) ((Vector2) (delta * pixelRatioFactor) * this.dragFactorSizeOfMap * this.zoomScale);
    }

    public void NGuiButtonOnClick(Transform _t) {
        // Zoom out raises zoomScale, showing more of the map, and zoom in lowers it, in steps of
        // 0.1 clamped to 0.3–1; 0.8 goes to 0.9, then 1.0, and then stays at 1.
        if ((UnityEngine.Object) _t == (UnityEngine.Object) this.btnZoomOut)
            this.zoomScale = Mathf.Clamp(this.zoomScale + 0.1f, this.MinZoomScale, this.MaxZoomScale);
        if (!((UnityEngine.Object) _t == (UnityEngine.Object) this.btnZoomIn))
            return;
        this.zoomScale = Mathf.Clamp(this.zoomScale - 0.1f, this.MinZoomScale, this.MaxZoomScale);
    }

    /// <summary>
    /// position is set when the entry is created and read by GetSpawnPoint; key holds the entityId
    /// for entity icons and -1 for the other kinds.
    /// </summary>
    private class MapSpriteEntry
    {
        public GameObject sprite;
        public MapSpriteType type;
        public Vector3 position;
        public int key;

        public MapSpriteEntry(GameObject _sprite, MapSpriteType _type, Vector3 _position, int _key) {
            this.sprite = _sprite;
            this.type = _type;
            this.position = _position;
            this.key = _key;
        }
    }

    /// <summary>
    /// Only Player entries are left out of click selection.
    /// </summary>
    private enum MapSpriteType
    {
        Player,
        SleepingBag,
        StartPoint,
    }
}
