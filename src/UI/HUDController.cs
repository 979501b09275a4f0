/*
 * Builds every menu and in-game screen into one UI Toolkit document, switches between them and
 * keeps game time, player input and the mouse cursor in step with whichever screen is active.
 * OnEnable clears the root, creates the screens, wires their buttons to the transition methods and
 * subscribes to gameplay events, then starts on the splash screen with time stopped. Gameplay
 * events (health, keys, scanning, power-ups, stamina, waves, projectile hits) arrive through
 * handlers that push values into HUD widgets, toasts and screen effects. A static Instance lets
 * other code raise toasts and dialogs, and _activeScreen is the shared state that Update, the
 * cursor helpers and the interaction prompt all read to decide what to do.
 */
using System.Collections.Generic;
using UI.Components;
using UI.Screens;
using UI.Terminal;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

namespace UI
{
  [RequireComponent(typeof(UIDocument))]
  public class HUDController : MonoBehaviour
  {
    /// <summary>
    /// Optional scene references; every subscription in BindEvents and UnbindEvents checks for
    /// null, so a missing reference only leaves that part of the HUD idle.
    /// </summary>
    [SerializeField] private Health playerHealth;
    [SerializeField] private Doors.KeyInventory keyInventory;
    [SerializeField] private Player.PlayerEquipment playerEquipment;
    [SerializeField] private Player.Scanner scanner;
    [SerializeField] private Player.ScanProgressTracker scanProgressTracker;
    [SerializeField] private Player.PlayerPowerUpsController powerUpsController;
    [SerializeField] private CameraController cameraController;
    /// <summary>
    /// Gameplay cursor; its centre is used as the hotspot, so a 32x32 texture clicks at (16,16).
    /// </summary>
    [SerializeField] private Texture2D cursorTexture;
    /// <summary>
    /// Overlay drawn on top of cursorTexture to build the hit-marker cursor; both textures are
    /// needed or no hit cursor is built.
    /// </summary>
    [SerializeField] private Texture2D cursorHitTexture;
    [SerializeField] private ScreenEffectsController screenEffectsController;
    [SerializeField] private GlobalAudioManager globalAudioManager;
    /// <summary>
    /// Found at bind time on the same GameObject as playerHealth rather than assigned in the
    /// inspector.
    /// </summary>
    private Player.ArmorRecharge _armorRecharge;
    private Player.PlayerSprint _playerSprint;
    [SerializeField] private StyleSheet styleSheet;
    /// <summary>
    /// Passed to the HUDScreen constructor, so changing it takes effect only when OnEnable rebuilds
    /// the UI.
    /// </summary>
    [Tooltip("Vertical HUD experiment: stack status/power-up/equipment in one bottom-left column.")]
    [SerializeField] private bool verticalHud;

    /// <summary>
    /// The UIDocument root; cleared and refilled on each OnEnable, and dialogs are added here so
    /// they sit above the screens and the toast layer.
    /// </summary>
    private VisualElement _root;
    private VisualElement _toastContainer;

    // Screens
    private SplashScreen _splash;
    private MainMenuScreen _mainMenu;
    private HUDScreen _hud;
    private MapScreen _map;
    private PauseScreen _pause;
    private GameOverScreen _gameOver;
    private VictoryScreen _victory;
    private LoadingScreen _loading;
    private SettingsScreen _settings;
    private ControlsScreen _controls;
    private AbilitiesScreen _abilities;
    private CreditsScreen _credits;
    /// <summary>
    /// Screen that owns input decisions; while paused it is _pause even though the HUD stays
    /// visible beneath, and Update, RestoreCursorForGameplay and the interaction prompt all compare
    /// against it.
    /// </summary>
    private UIScreen _activeScreen;
    /// <summary>
    /// Each of these remembers the screen that opened the matching sub-screen, so Back returns to
    /// the main menu or the pause screen as appropriate.
    /// </summary>
    private UIScreen _preSettingsScreen;
    private UIScreen _preControlsScreen;
    private UIScreen _preAbilitiesScreen;
    private UIScreen _preCreditsScreen;

    private bool _isPaused;
    /// <summary>
    /// -1 marks "no reading yet", so the first health event only records a baseline and triggers no
    /// damage or heal flash.
    /// </summary>
    private float _lastPlayerHealth = -1f;
    private float _lastPlayerArmor = -1f;
    /// <summary>
    /// Built in Awake from the two cursor textures and destroyed in OnDestroy because it is created
    /// at runtime.
    /// </summary>
    private Texture2D _combinedHitCursor;

    public const string AutoPlayPrefKey = "ProtocolX14.AutoPlaySkipMenus";

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; the static dialog and toast helpers do nothing while
    /// it is null.
    /// </summary>
    public static HUDController Instance { get; private set; }

    internal HUDScreen HudScreen => _hud;


    void Awake()
    {
      // A second controller destroys its own GameObject so the first keeps the UI and the static
      // events.
      if (Instance != null && Instance != this)
      {
        Destroy(gameObject);
        return;
      }
      Instance = this;

      // Built once here rather than per hit, since ShowHitMarker can fire many times a second.
      BuildCombinedHitCursor();

      // Enemy health bars ride along with the controller — attach them if the
      // scene doesn't already have the component pre-wired.
      if (GetComponent<EnemyHealthBarsController>() == null)
        gameObject.AddComponent<EnemyHealthBarsController>();
      if (GetComponent<BossHealthBarController>() == null)
        gameObject.AddComponent<BossHealthBarController>();
    }

    /// <summary>
    /// Unbinding again here is harmless after OnDisable because removing an absent delegate is a
    /// no-op in C#.
    /// </summary>
    void OnDestroy()
    {
      UnbindEvents();
      if (_combinedHitCursor != null)
        Destroy(_combinedHitCursor);
      // Only the registered instance clears the slot, so destroying a rejected duplicate leaves
      // the live controller reachable.
      if (Instance == this)
        Instance = null;
    }

    /// <summary>
    /// Centres both cursor textures on a transparent canvas sized to the larger of each dimension
    /// and draws the hit texture over the base. With a 32x32 base and a 48x48 hit texture the
    /// canvas is 48x48, the base is offset by 8 pixels on each axis and the hit texture by 0.
    /// GetPixel needs both sources to be CPU-readable textures.
    /// </summary>
    private void BuildCombinedHitCursor()
    {
      if (cursorTexture == null || cursorHitTexture == null)
        return;

      int width = Mathf.Max(cursorTexture.width, cursorHitTexture.width);
      int height = Mathf.Max(cursorTexture.height, cursorHitTexture.height);

      _combinedHitCursor = new Texture2D(width, height, TextureFormat.RGBA32, false);
      _combinedHitCursor.filterMode = FilterMode.Point;

      // SetPixel on a new texture does not guarantee transparent contents, so every pixel is
      // cleared before drawing.
      Color clear = new Color(0, 0, 0, 0);
      for (int x = 0; x < width; x++)
        for (int y = 0; y < height; y++)
          _combinedHitCursor.SetPixel(x, y, clear);

      int baseOffsetX = (width - cursorTexture.width) / 2;
      int baseOffsetY = (height - cursorTexture.height) / 2;

      for (int x = 0; x < cursorTexture.width; x++)
        for (int y = 0; y < cursorTexture.height; y++)
        {
          Color pixel = cursorTexture.GetPixel(x, y);
          // Fully transparent source pixels are skipped so they never erase what is already on the
          // canvas.
          if (pixel.a > 0)
            _combinedHitCursor.SetPixel(x + baseOffsetX, y + baseOffsetY, pixel);
        }

      int hitOffsetX = (width - cursorHitTexture.width) / 2;
      int hitOffsetY = (height - cursorHitTexture.height) / 2;

      for (int x = 0; x < cursorHitTexture.width; x++)
        for (int y = 0; y < cursorHitTexture.height; y++)
        {
          Color pixel = cursorHitTexture.GetPixel(x, y);
          // Drawn second, so opaque hit pixels replace base pixels where the two overlap.
          if (pixel.a > 0)
            _combinedHitCursor.SetPixel(x + hitOffsetX, y + hitOffsetY, pixel);
        }

      // Apply uploads the SetPixel changes to the GPU; without it the cursor would show the
      // unmodified texture.
      _combinedHitCursor.Apply();
    }

    void OnEnable()
    {
      _root = GetComponent<UIDocument>().rootVisualElement;
      // Clearing first means a disable/enable cycle rebuilds fresh screens instead of stacking
      // duplicates; the button wiring in BuildUI attaches to the new instances.
      _root.Clear();

      if (styleSheet != null)
        _root.styleSheets.Add(styleSheet);

      BuildUI();
      BindEvents();

      // Game starts paused on splash
      Time.timeScale = 0f;
      SetMenuCursor();
      ShowScreen(_splash);
    }

    void Start()
    {
      // Runs after OnEnable, keeping player controls off while the splash and main menu are up
      // until StartGame enables them.
      InputManager.DisablePlayerInput();
    }

    void OnDisable()
    {
      UnbindEvents();
    }

    void Update()
    {
      // ESC toggles pause while in gameplay or on the pause screen
      if (Keyboard.current != null && Keyboard.current.escapeKey.wasPressedThisFrame)
      {
        // Escape only toggles pause from the HUD or the pause screen; on settings, controls or
        // other menus it is ignored here.
        if (_activeScreen == _hud || _activeScreen == _pause)
        {
          if (_isPaused)
            ResumeGame();
          else
            PauseGame();
        }
      }

      // Checked after the pause toggle using the updated _activeScreen, so one Escape press cannot
      // both pause and close the map, and M after a pause this frame does nothing because the HUD
      // is no longer active.
      if (Keyboard.current != null && Keyboard.current.escapeKey.wasPressedThisFrame && _activeScreen == _map)
        CloseMap();
      else if (Keyboard.current != null && Keyboard.current.mKey.wasPressedThisFrame && _activeScreen == _hud)
        ShowMap();

      // Polled every frame because nearness to an interactable has no event here; the method
      // itself avoids redundant Show/Hide calls.
      UpdateInteractionPrompt();
    }

    // --- Screen management ---

    private void BuildUI()
    {
      _root.AddToClassList("ui-root");

      // Create all screens
      _splash = new SplashScreen();
      // Each screen is a VisualElement; all are added to the root up front and shown or hidden
      // rather than created per transition.
      _mainMenu = new MainMenuScreen();
      _hud = new HUDScreen(verticalHud);
      _map = new MapScreen();
      _pause = new PauseScreen();
      _gameOver = new GameOverScreen();
      _victory = new VictoryScreen();
      _loading = new LoadingScreen();
      // The settings screen reports music volume through this callback; with no audio manager
      // assigned the value is dropped.
      _settings = new SettingsScreen((volume) =>
      {
        if (globalAudioManager != null)
          globalAudioManager.SetMusicVolume(volume);
      });
      _controls = new ControlsScreen();
      _abilities = new AbilitiesScreen();
      _credits = new CreditsScreen();

      // Add to root
      _root.Add(_splash);
      _root.Add(_mainMenu);
      _root.Add(_hud);
      _root.Add(_map);
      _root.Add(_pause);
      _root.Add(_gameOver);
      _root.Add(_victory);
      _root.Add(_loading);
      _root.Add(_settings);
      _root.Add(_controls);
      _root.Add(_abilities);
      _root.Add(_credits);

      // Toast container (always on top)
      _toastContainer = new VisualElement();
      _toastContainer.AddToClassList("toast-container");
      _root.Add(_toastContainer);

      // Wire up navigation
      _splash.OnComplete += () => ShowScreen(_mainMenu);
      _mainMenu.OnPlay += StartGame;
      _mainMenu.OnQuit += QuitGame;
      _mainMenu.OnSettings += () => ShowSettings(_mainMenu);
      _map.OnClose += CloseMap;
      _pause.OnResume += ResumeGame;
      _pause.OnRestart += RestartScene;
      _pause.OnMainMenu += GoToMainMenu;
      _pause.OnQuit += QuitGame;
      _pause.OnSettings += () => ShowSettings(_pause);
      _gameOver.OnRetry += RestartScene;
      // Main menu from game over reloads the scene, which comes back through OnEnable to the
      // splash screen with time stopped.
      _gameOver.OnMainMenu += RestartScene;
      _victory.OnRestart += RestartScene;
      _victory.OnMainMenu += GoToMainMenu;
      _victory.OnQuit += QuitGame;
      _settings.OnBack += HideSettings;
      _mainMenu.OnControls += () => ShowControls(_mainMenu);
      _pause.OnControls += () => ShowControls(_pause);
      _controls.OnBack += HideControls;
      _mainMenu.OnAbilities += () => ShowAbilities(_mainMenu);
      _pause.OnAbilities += () => ShowAbilities(_pause);
      _abilities.OnBack += HideAbilities;
      _mainMenu.OnCredits += () => ShowCredits(_mainMenu);
      _credits.OnBack += HideCredits;
    }

    /// <summary>
    /// Must run after BuildUI, since the handlers write into _hud widgets. Besides per-object
    /// events it subscribes to static events on BaseProjectile and WaveArea, which keep a reference
    /// to this controller until UnbindEvents runs.
    /// </summary>
    private void BindEvents()
    {
      if (playerHealth != null)
      {
        // Looked up before the stamina subscription below, which depends on finding PlayerSprint
        // here.
        _armorRecharge = playerHealth.GetComponent<Player.ArmorRecharge>();
        _playerSprint = playerHealth.GetComponent<Player.PlayerSprint>();
      }

      if (_playerSprint != null)
        _playerSprint.OnStaminaChanged += UpdateStamina;
      if (playerHealth != null)
      {
        playerHealth.OnHealthChanged += UpdateHealthBars;
        playerHealth.OnHealthChanged += OnPlayerHealthFeedback;
        playerHealth.OnDeath += OnPlayerDeath;
        playerHealth.OnDamageTaken += OnPlayerDamageTaken;
      }

      if (keyInventory != null)
      {
        keyInventory.OnKeyCollected += OnKeyCollected;
        keyInventory.OnKeyConsumed += OnKeyConsumed;
      }

      if (playerEquipment != null)
        playerEquipment.OnEquipmentModeChanged += UpdateEquipment;

      if (scanner != null)
      {
        scanner.OnScanStarted += ShowScanBar;
        scanner.OnScanStopped += HideScanBar;
      }

      if (scanProgressTracker != null)
        scanProgressTracker.OnProgressChanged += UpdateScanProgress;

      if (powerUpsController != null)
      {
        powerUpsController.OnPowerUpChanged += UpdatePowerUp;
        powerUpsController.OnPowerUpTimeChanged += UpdatePowerUpTimer;
        powerUpsController.OnAbilityCooldownChanged += UpdateAbilityCooldown;
      }

      Weapons.BaseProjectile.OnPlayerProjectileHit += ShowHitMarker;
      Enemy.WaveArea.OnWaveStartedStatic += UpdateWaveCounter;
      Enemy.WaveArea.OnRoomClearedStatic += OnRoomCleared;
    }

    /// <summary>
    /// Mirrors BindEvents handler for handler; any subscription added there needs a matching
    /// removal here or the static events keep calling a disabled controller.
    /// </summary>
    private void UnbindEvents()
    {
      if (playerHealth != null)
      {
        playerHealth.OnHealthChanged -= UpdateHealthBars;
        playerHealth.OnHealthChanged -= OnPlayerHealthFeedback;
        playerHealth.OnDeath -= OnPlayerDeath;
        playerHealth.OnDamageTaken -= OnPlayerDamageTaken;
      }

      if (keyInventory != null)
      {
        keyInventory.OnKeyCollected -= OnKeyCollected;
        keyInventory.OnKeyConsumed -= OnKeyConsumed;
      }

      if (playerEquipment != null)
        playerEquipment.OnEquipmentModeChanged -= UpdateEquipment;

      if (scanner != null)
      {
        scanner.OnScanStarted -= ShowScanBar;
        scanner.OnScanStopped -= HideScanBar;
      }

      if (scanProgressTracker != null)
        scanProgressTracker.OnProgressChanged -= UpdateScanProgress;

      if (powerUpsController != null)
      {
        powerUpsController.OnPowerUpChanged -= UpdatePowerUp;
        powerUpsController.OnPowerUpTimeChanged -= UpdatePowerUpTimer;
        powerUpsController.OnAbilityCooldownChanged -= UpdateAbilityCooldown;
      }

      Weapons.BaseProjectile.OnPlayerProjectileHit -= ShowHitMarker;
      Enemy.WaveArea.OnWaveStartedStatic -= UpdateWaveCounter;
      Enemy.WaveArea.OnRoomClearedStatic -= OnRoomCleared;

      if (_playerSprint != null)
        _playerSprint.OnStaminaChanged -= UpdateStamina;
    }

    // --- Screen transitions ---

    private void ShowScreen(UIScreen screen)
    {
      // Hides only the previous active screen; overlays such as pause and map bypass this so the
      // HUD can stay or be hidden explicitly.
      _activeScreen?.Hide();
      _activeScreen = screen;
      screen.Show();
    }

    private void StartGame()
    {
      // The HUD is shown before time and input resume, and the gameplay cursor replaces the OS
      // cursor used in menus.
      ShowScreen(_hud);
      Time.timeScale = 1f;
      _isPaused = false;
      InputManager.EnablePlayerInput();
      SetGameplayCursor();
      ShowToast("Mission started", ToastType.Info);
    }

    private void RestartScene()
    {
      // Time.timeScale is global and survives a scene load, so it is reset before loading.
      Time.timeScale = 1f;
      var scene = SceneManager.GetActiveScene();
      SceneManager.LoadScene(scene.buildIndex);
    }

    private void PauseGame()
    {
      // Only pauses from the HUD, so a pause cannot stack on the map or another menu.
      if (_activeScreen != _hud)
        return;

      _isPaused = true;
      TimeManager.Pause();
      InputManager.DisablePlayerInput();
      SetMenuCursor();
      // The pause screen is shown as an overlay without ShowScreen, so the HUD stays visible
      // beneath it while _activeScreen points at the pause screen.
      _pause.Show();
      _activeScreen = _pause;
    }

    private void ResumeGame()
    {
      // Undoes PauseGame without ShowScreen: the HUD was never hidden, so only the overlay is
      // hidden and the HUD becomes active again.
      _isPaused = false;
      Time.timeScale = 1f;
      InputManager.EnablePlayerInput();
      SetGameplayCursor();
      _pause.Hide();
      _activeScreen = _hud;
    }

    private void GoToMainMenu()
    {
      Time.timeScale = 0f;
      InputManager.DisablePlayerInput();
      _isPaused = false;
      SetMenuCursor();
      // The pause overlay leaves the HUD shown beneath it, so it is hidden here too.
      _hud.Hide();
      // ShowScreen hides the pause screen as the previous active screen, and the HUD was hidden
      // just above.
      ShowScreen(_mainMenu);
    }

    private void OnPlayerDeath()
    {
      InputManager.DisablePlayerInput();
      SetMenuCursor();
      TimeManager.Pause();
      // ShowScreen hides the HUD here, so the game-over screen replaces it fully.
      ShowScreen(_gameOver);
    }

    // --- Map (room names + player position) ---

    private void ShowMap()
    {
      // The floorplan is rebuilt on each opening so it reflects the current rooms and the player's
      // current position, or the world origin if no player health is assigned.
      _map.Rebuild(GatherRoomInfos(),
        playerHealth != null ? playerHealth.transform.position : Vector3.zero);

      Time.timeScale = 0f;
      InputManager.DisablePlayerInput();
      SetMenuCursor();
      _hud.Hide();
      _map.Show();
      _activeScreen = _map;
    }

    private void CloseMap()
    {
      Time.timeScale = 1f;
      InputManager.EnablePlayerInput();
      SetGameplayCursor();
      _map.Hide();
      _hud.Show();
      _activeScreen = _hud;
    }

    /// <summary>
    /// Treats each direct child of a GameObject named "Rooms" as one room and returns its floor
    /// outline on the XZ plane. Children whose names begin with "Secret" (any case) and rooms with
    /// no usable renderers are left off the map. Returns an empty list if no active "Rooms" object
    /// exists, since GameObject.Find only finds active objects.
    /// </summary>
    private static List<UI.Screens.MapScreen.RoomInfo> GatherRoomInfos()
    {
      var infos = new List<UI.Screens.MapScreen.RoomInfo>();
      var container = GameObject.Find("Rooms");
      if (container == null)
        return infos;

      foreach (Transform child in container.transform)
      {
        if (child.name.StartsWith("Secret", System.StringComparison.OrdinalIgnoreCase))
          continue;
        var renderers = child.GetComponentsInChildren<Renderer>();
        if (renderers.Length == 0)
          continue;

        bool hasBounds = false;
        // hasBounds is needed because a default Bounds sits at the origin, and encapsulating into
        // it would drag every room out to (0,0,0).
        Bounds bounds = new Bounds();
        foreach (var r in renderers)
        {
          // Exclude renderers far above the room's pivot (e.g. a point light
          // whose range spans the whole area) — they'd stretch the floorplan.
          if (Mathf.Abs(r.bounds.center.y - child.position.y) > 15f)
            continue;
          if (!hasBounds) { bounds = r.bounds; hasBounds = true; }
          else bounds.Encapsulate(r.bounds);
        }
        if (!hasBounds)
          continue;
        // The world box is flattened to x/z; bounds min (-5, 0, 10) with size (10, 3, 8) gives
        // Rect(-5, 10, 10, 8).
        var rect = new Rect(bounds.min.x, bounds.min.z, bounds.size.x, bounds.size.z);
        infos.Add(new UI.Screens.MapScreen.RoomInfo(child.name, rect));
      }
      return infos;
    }

    /// <summary>
    /// Public entry point for other code; it stops time and input like the other end states, and
    /// Escape does nothing afterwards since the victory screen is neither the HUD nor the pause
    /// screen.
    /// </summary>
    public void TriggerVictory()
    {
      Time.timeScale = 0f;
      _isPaused = false;
      InputManager.DisablePlayerInput();
      SetMenuCursor();
      ShowScreen(_victory);
    }

    private void SetGameplayCursor()
    {
      Vector2 hotspot = cursorTexture != null
        ? new Vector2(cursorTexture.width / 2f, cursorTexture.height / 2f)
        : Vector2.zero;
      Cursor.SetCursor(cursorTexture, hotspot, CursorMode.Auto);
      Cursor.visible = true;
      // Confined keeps the visible cursor inside the game window during play, while the menu
      // cursor below is free to leave it.
      Cursor.lockState = CursorLockMode.Confined;
    }

    private void SetMenuCursor()
    {
      // A null texture restores the operating system's default cursor.
      Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
      Cursor.visible = true;
      Cursor.lockState = CursorLockMode.None;
    }

    /// <summary>
    /// Swaps in the combined cursor for a moment on each player projectile hit; overlapping hits
    /// each start their own reset, and the earliest one restores the normal cursor.
    /// </summary>
    public void ShowHitMarker()
    {
      if (_combinedHitCursor == null)
        return;
      Vector2 hotspot = new Vector2(_combinedHitCursor.width / 2f, _combinedHitCursor.height / 2f);
      Cursor.SetCursor(_combinedHitCursor, hotspot, CursorMode.Auto);
      StartCoroutine(ResetCursorAfterDelay());
    }

    private System.Collections.IEnumerator ResetCursorAfterDelay()
    {
      // Realtime wait so the reset still happens when timeScale is 0, for example if a menu opens
      // during the flash.
      yield return new WaitForSecondsRealtime(0.12f);
      // A menu opened meanwhile keeps its cursor.
      RestoreCursorForGameplay();
    }

    // --- Application lifecycle ---

    private static void QuitGame()
    {
      Application.Quit();
    }

    // --- Toast notifications ---

    public static void ShowToast(string message, ToastType type = ToastType.Info)
    {
      // Silently ignored before the controller has built its UI, so gameplay code can call it at
      // any time.
      if (Instance == null || Instance._toastContainer == null)
        return;

      var toast = new ToastNotification(message, type);
      Instance._toastContainer.Add(toast);
    }

    /// <summary>
    /// Shows a notice dialog. The game cursor is restored when it is dismissed
    /// during gameplay.
    /// </summary>
    public static ModalDialog ShowModal(string title, string message)
    {
      if (Instance == null)
        return null;
      // Dialogs switch to the OS cursor first so their buttons can be clicked, and closing them
      // restores the game cursor only if the HUD is still the active screen.
      ShowCursor();
      var dialog = ModalDialog.Create(title, message);
      dialog.OnClosed += RestoreCursorForGameplay;
      Instance._root.Add(dialog);
      return dialog;
    }

    /// <summary>
    /// Shows a confirm dialog with the given confirm and cancel callbacks.
    /// </summary>
    public static void ShowConfirm(string title, string message, System.Action onConfirm, System.Action onCancel = null)
    {
      if (Instance == null)
        return;
      ShowCursor();
      var dialog = ModalDialog.Confirm(title, message, onConfirm, onCancel);
      dialog.OnClosed += RestoreCursorForGameplay;
      Instance._root.Add(dialog);
    }

    /// <summary>
    /// Shows an alert dialog with the given <paramref name="onDismiss"/> callback.
    /// </summary>
    public static void ShowAlert(string title, string message, System.Action onDismiss = null)
    {
      if (Instance == null)
        return;
      ShowCursor();
      var dialog = ModalDialog.Alert(title, message, onDismiss);
      dialog.OnClosed += RestoreCursorForGameplay;
      Instance._root.Add(dialog);
    }

    /// <summary>Ensures the OS cursor is visible so UI clicks register.</summary>
    internal static void ShowCursor()
    {
      Instance?.SetMenuCursor();
    }

    /// <summary>
    /// Restores the project cursor only while gameplay is actually active.
    /// </summary>
    internal static void RestoreCursorForGameplay()
    {
      // Leaves the menu cursor in place on pause, map, menus and end screens, so closing a dialog
      // or a hit-marker reset there does not bring back the confined game cursor.
      if (Instance == null || Instance._activeScreen != Instance._hud)
        return;

      Instance.SetGameplayCursor();
    }

    // --- HUD updates from gameplay events ---
    private void UpdateHealthBars(HealthChangedArgs args)
    {
      // Maxima of zero give an empty bar rather than a division by zero; 30 health of 120 shows
      // 0.25.
      float healthPercent = args.MaxHealth > 0 ? args.CurrentHealth / args.MaxHealth : 0f;
      float armorPercent = args.MaxArmor > 0 ? args.CurrentArmor / args.MaxArmor : 0f;
      _hud.HealthBar.Value = healthPercent;
      _hud.ArmorBar.Value = armorPercent;
    }

    /// <summary>
    /// The newly collected key name is passed on so its icon gets the highlight.
    /// </summary>
    private void OnKeyCollected(string keyName)
    {
      RebuildKeyCards(keyName);
      ShowToast("Key: " + keyName, ToastType.Success);
    }

    private void OnKeyConsumed(string keyName)
    {
      // Null means no icon is highlighted after a key is spent.
      RebuildKeyCards(null);
      ShowToast("Keycard used: " + keyName, ToastType.Info);
    }

    /// <summary>
    /// Rebuilds the key icons: one per carried key of each colour, with the
    /// newly collected key briefly highlighted.
    /// </summary>
    private void RebuildKeyCards(string highlightKey)
    {
      _hud.KeysContainer.Clear();

      VisualElement newest = null;
      int total = 0;
      // Icons are recreated from scratch each time, so the display always matches the inventory's
      // current counts.
      foreach (string key in keyInventory.Keys)
      {
        var colour = Doors.KeyColors.Get(key);
        string shortCode = Doors.KeyColors.ShortCode(key);
        int count = keyInventory.CountOf(key);
        total += count;

        // One icon per key of this colour.
        for (int i = 0; i < count; i++)
        {
          var icon = new VisualElement();
          icon.AddToClassList("key-icon");
          icon.style.borderTopColor = colour;

          var code = new Label(shortCode);
          code.AddToClassList("key-icon-label");
          code.style.color = colour;
          icon.Add(code);

          _hud.KeysContainer.Add(icon);
          // If several keys share the highlighted name, the last icon of that colour is the one
          // highlighted.
          if (key == highlightKey)
            newest = icon;
        }
      }

      // Zero-padded to two digits: 3 keys shows "03", 12 shows "12".
      _hud.KeysCount.text = total.ToString("D2");
      _hud.KeysContainer.EnableInClassList("keys-container--empty", total == 0);

      if (newest != null)
      {
        newest.AddToClassList("key-icon--new");
        // The highlight class is removed by the icon's own scheduler 600 ms later, so it goes away
        // with the element if the icons are rebuilt first.
        newest.schedule.Execute(() => newest.RemoveFromClassList("key-icon--new")).ExecuteLater(600);
      }
    }

    private void UpdateEquipment(Player.EquipmentMode mode)
    {
      _hud.EquipSwitch.SetMode(mode);
    }

    private void ShowScanBar()
    {
      // The bar is reset to empty when a scan begins so the previous scan's progress is not
      // briefly shown.
      _hud.ScanContainer.RemoveFromClassList("hidden");
      _hud.ScanBar.Value = 0f;
    }

    private void HideScanBar()
    {
      _hud.ScanContainer.AddToClassList("hidden");
    }

    private void UpdateScanProgress(float progress)
    {
      _hud.ScanBar.Value = progress;
    }

    private void UpdatePowerUp(Player.PowerUpChangeType type, Player.PowerUps.PowerUp powerUp)
    {
      // Anything other than an activation with a non-null power-up clears the power-up panel,
      // cooldown bar and equipment ability slot.
      if (type == Player.PowerUpChangeType.Activated && powerUp != null)
      {
        string abilityName = powerUp.DisplayName.ToUpper();
        _hud.PowerupContainer.RemoveFromClassList("hidden");
        _hud.PowerupLabel.text = "POWER-UP: " + abilityName;
        _hud.EquipSwitch.SetAbility(abilityName);
        _hud.AbilityCooldownBar.RemoveFromClassList("hidden");
        ShowToast("Ability acquired: " + GetAcquiredAbilityName(powerUp), ToastType.Success);
      }
      else
      {
        _hud.PowerupContainer.AddToClassList("hidden");
        _hud.AbilityCooldownBar.AddToClassList("hidden");
        _hud.EquipSwitch.ClearAbility();
      }
    }

    /// <summary>
    /// Maps the enemy a power-up came from to the ability name shown in the toast, for example
    /// "RobotEnemy" gives "Electric sphere"; unknown sources fall back to the power-up's display
    /// name.
    /// </summary>
    private static string GetAcquiredAbilityName(Player.PowerUps.PowerUp powerUp)
    {
      switch (powerUp.sourceEnemyName)
      {
        case "DashingEnemy": return "Dash";
        case "MeleeEnemy": return "Bullet time";
        case "ShootingEnemy": return "Fortify";
        case "RobotEnemy": return "Electric sphere";
        default: return powerUp.DisplayName;
      }
    }

    private void UpdatePowerUpTimer(float remainingSeconds)
    {
      // Rounded up so the timer does not read 0s while time remains: 2.1 seconds shows "3s".
      _hud.PowerupTimer.text = Mathf.CeilToInt(remainingSeconds).ToString() + "s";
    }

    private void UpdateAbilityCooldown(float fraction)
    {
      // The bar shows readiness, so invert the cooldown fraction
      _hud.AbilityCooldownBar.Value = 1f - fraction;
    }

    private void UpdateStamina(float current, float max)
    {
      _hud.StaminaBar.Value = max > 0f ? current / max : 0f;
      // Hidden when stamina is within 0.01 of full, so a value like 99.995 of 100 already counts
      // as full and the bar disappears.
      _hud.StaminaBar.EnableInClassList("stamina--hidden", current >= max - 0.01f);
    }

    /// <summary>
    /// Shows the interaction hint while the HUD is active, no terminal is open
    /// and an interactable is nearby.
    /// </summary>
    private void UpdateInteractionPrompt()
    {
      if (_hud == null)
        return;

      bool shouldShow = _activeScreen == _hud
        && !TerminalInputBlocker.AnyTerminalOpen
        && Interaction.InteractionSubscriptionManager.Nearest != null;

      // State is cached so Show and Hide are called only when visibility changes, not every frame.
      if (shouldShow == _interactionPromptVisible)
        return;

      _interactionPromptVisible = shouldShow;
      if (shouldShow)
        _hud.InteractionPrompt.Show(InputManager.InteractBindingDisplay);
      else
        _hud.InteractionPrompt.Hide();
    }

    private bool _interactionPromptVisible;

    private void UpdateWaveCounter(int current, int total)
    {
      // Each wave start shows the counter again, since OnRoomCleared hides it.
      _hud.WaveCounter.Show();
      _hud.WaveCounter.SetWave(current, total);
    }

    private void OnRoomCleared()
    {
      _hud.WaveCounter.Hide();
      _hud.RoomClearedBanner.Show();
    }

    private void OnPlayerHealthFeedback(HealthChangedArgs args)
    {
      // Either health or armor dropping counts as damage; if one drops while the other rises,
      // damage wins because it is checked first.
      bool tookDamage = (_lastPlayerHealth >= 0f && args.CurrentHealth < _lastPlayerHealth)
        || (_lastPlayerArmor >= 0f && args.CurrentArmor < _lastPlayerArmor);

      bool gainedHealth = (_lastPlayerHealth >= 0f && args.CurrentHealth > _lastPlayerHealth)
        || (_lastPlayerArmor >= 0f && args.CurrentArmor > _lastPlayerArmor);

      if (tookDamage)
      {
        screenEffectsController?.TriggerDamageFlash();
        _hud.HealthBar.Flash("damage");
        _hud.ArmorBar.Flash("damage");
        cameraController?.Shake();
      }
      else if (gainedHealth)
      {
        // No heal flash while armor is recharging.
        bool fromArmorRegen = _armorRecharge != null && _armorRecharge.IsRecharging;
        if (!fromArmorRegen)
        {
          screenEffectsController?.TriggerHealFlash();
          _hud.HealthBar.Flash("heal");
          _hud.ArmorBar.Flash("heal");
        }
      }

      // Only health, not armor, drives the screen effect; it is updated on every event, including
      // the first baseline one.
      float pct = args.MaxHealth > 0f ? args.CurrentHealth / args.MaxHealth : 0f;
      screenEffectsController?.SetHealthPercent(pct);

      // Stored last so the next event compares against this reading.
      _lastPlayerHealth = args.CurrentHealth;
      _lastPlayerArmor = args.CurrentArmor;
    }

    private void OnPlayerDamageTaken(Vector3 sourcePosition)
    {
      if (playerHealth != null)
        _hud.DamageDirectionIndicator.ShowDamageFrom(sourcePosition, playerHealth.transform);
    }

    // --- Settings ---

    private void ShowSettings(UIScreen fromScreen)
    {
      // Remembering the caller lets Back return to the main menu or the pause screen; from pause
      // the HUD stays shown below and _isPaused stays true.
      _preSettingsScreen = fromScreen;
      fromScreen.Hide();
      _settings.Show();
      _activeScreen = _settings;
    }

    private void HideSettings()
    {
      _settings.Hide();
      // With no remembered caller, Back only hides the screen and _activeScreen still points at
      // the hidden settings screen.
      if (_preSettingsScreen != null)
      {
        _preSettingsScreen.Show();
        _activeScreen = _preSettingsScreen;
      }
    }

    // --- Controls ---

    private void ShowControls(UIScreen fromScreen)
    {
      // Same pattern as settings: the caller is hidden and restored on Back.
      _preControlsScreen = fromScreen;
      fromScreen.Hide();
      _controls.Show();
      _activeScreen = _controls;
    }

    private void HideControls()
    {
      _controls.Hide();
      if (_preControlsScreen != null)
      {
        _preControlsScreen.Show();
        _activeScreen = _preControlsScreen;
      }
    }

    // --- Abilities ---

    private void ShowAbilities(UIScreen fromScreen)
    {
      // Same caller-restoring pattern, reachable from both the main menu and pause.
      _preAbilitiesScreen = fromScreen;
      fromScreen.Hide();
      _abilities.Show();
      _activeScreen = _abilities;
    }

    private void HideAbilities()
    {
      _abilities.Hide();
      if (_preAbilitiesScreen != null)
      {
        _preAbilitiesScreen.Show();
        _activeScreen = _preAbilitiesScreen;
      }
    }

    // --- Credits ---

    private void ShowCredits(UIScreen fromScreen)
    {
      // Wired only from the main menu, so Back returns there.
      _preCreditsScreen = fromScreen;
      fromScreen.Hide();
      _credits.Show();
      _activeScreen = _credits;
    }

    private void HideCredits()
    {
      _credits.Hide();
      if (_preCreditsScreen != null)
      {
        _preCreditsScreen.Show();
        _activeScreen = _preCreditsScreen;
      }
    }
  }
}
