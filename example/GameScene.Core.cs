/*
 * Builds the game's core in code: the managers, the music, the main camera with its
 * post-processing profile, the player with weapons, scanner, abilities and power-ups, the HUD and
 * a firing range. BuildCore sets the order. The camera is made before BuildPlayer, which needs it.
 * Everything that reads the player (the camera target, PlayerManager and the HUD) is wired only
 * after BuildPlayer sets the shared Player field. Player and ScreenProfile are static state that
 * other GameScene parts and the Host read later.
 */
using System.Collections.Generic;
using Doors;
using Interaction;
using Player;
using Player.Abilities;
using Player.PowerUps;
using Player.Weapons;
using UI;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UIElements;
using VFX;
using Weapons;

namespace ProtocolX14.Example
{
    public static partial class GameScene
    {
        /// <summary>The managers, the camera, the player and the HUD.</summary>
        private static void BuildCore()
        {
            var managers = Obj("Managers", Vector3.zero);
            var input = Add<InputManager>(managers, ("interactAction", ActionRef("Interact")), ("useAbilityActionReference", ActionRef("UseAbility")));
            Add<TimeManager>(managers);
            // Shifting 1 by the layer index makes a mask with only that layer's bit set, e.g.
            // layer 8 gives 256; stations, terminals and doors are all placed on this same
            // InteractableLayer.
            Add<InteractionSubscriptionManager>(managers, ("interactableLayers", (LayerMask)(1 << InteractableLayer)));

            var music = Obj("Music", Vector3.zero);
            // Each music layer gets its own child object with an audio source, which gives the
            // manager a primary and a secondary source.
            var audio = Add<GlobalAudioManager>(music,
                ("primarySource", Source(Obj("Music Layer A", Vector3.zero, music.transform))),
                ("secondarySource", Source(Obj("Music Layer B", Vector3.zero, music.transform))));
            Add<CombatMusicUseCase>(music, ("encounterClip", Clip("Encounter Music", 120f)), ("waveClip", Clip("Wave Music", 120f)), ("priority", 1));

            var camera = Obj("Main Camera", new Vector3(0f, 10f, -10f));
            camera.tag = "MainCamera";
            Add<Camera>(camera);
            Add<AudioListener>(camera);
            var cameraController = Add<CameraController>(camera);
            Add<CameraManager>(managers, ("_cameraController", cameraController));

            // The profile is also stored in ScreenProfile, which Host.Show reads for the vignette;
            // the four overrides are in the profile before ScreenEffectsController receives it.
            var profile = ScreenProfile = ScriptableObject.CreateInstance<VolumeProfile>();
            profile.Add<Vignette>();
            profile.Add<Bloom>();
            profile.Add<ChromaticAberration>();
            profile.Add<ColorAdjustments>();
            var effects = Add<ScreenEffectsController>(Obj("Screen Effects", Vector3.zero), ("volumeProfile", profile), ("mainCamera", camera.GetComponent<Camera>()));

            // BuildPlayer assigns Player, so the camera target, PlayerManager and HUD wiring below
            // depend on it running first.
            BuildPlayer(camera.GetComponent<Camera>());
            // The target is set after Add because the player object does not exist when the
            // controller is created.
            Set(cameraController, "_target", Player.transform);

            Add<PlayerManager>(managers, ("scanner", Player.GetComponentInChildren<Scanner>(true)),
                ("playerPowerUpsController", Player.GetComponent<PlayerPowerUpsController>()),
                ("keyInventory", Player.GetComponent<KeyInventory>()), ("playerTransform", Player.transform),
                ("playerHealth", Player.GetComponent<Health>()));

            var hud = Obj("HUD", Vector3.zero);
            // The textures are named because Host.Show prints a cursor's name and falls back to
            // "made at runtime" for unnamed ones.
            Texture2D crosshair = Blank(32, 32), hitMarker = Blank(48, 48);
            crosshair.name = "Crosshair";
            hitMarker.name = "Hit Marker";
            Add<UIDocument>(hud);
            // The HUD gets the same component instances the player carries, plus the camera
            // controller, screen effects and audio manager built above.
            Add<HUDController>(hud, ("playerHealth", Player.GetComponent<Health>()), ("keyInventory", Player.GetComponent<KeyInventory>()),
                ("playerEquipment", Player.GetComponent<PlayerEquipment>()), ("scanner", Player.GetComponentInChildren<Scanner>(true)),
                ("scanProgressTracker", Player.GetComponentInChildren<ScanProgressTracker>(true)),
                ("powerUpsController", Player.GetComponent<PlayerPowerUpsController>()), ("cameraController", cameraController),
                ("cursorTexture", crosshair), ("cursorHitTexture", hitMarker), ("screenEffectsController", effects),
                ("globalAudioManager", audio), ("styleSheet", Resources.Load<StyleSheet>("UI/HUD")));

            BuildFiringRange();

            // Blank placeholder art that the game loads by name.
            Resources.Add("Materials/Laser Sight", new Material((Shader)null) { name = "Laser Sight" });
            // The decal prefab is registered under Prefabs/VFX/ImpactDecal with DecalProjector and
            // DecalFader already attached, so a load by that path gets both.
            var decal = Prefab("ImpactDecal");
            Add<DecalProjector>(decal);
            Add<DecalFader>(decal);
            Resources.Add("Prefabs/VFX/ImpactDecal", decal);
        }

        private static void BuildPlayer(Camera camera)
        {
            // Player is a shared static field, and the "Player" tag is what Host.Show uses to find
            // it with FindWithTag.
            Player = Obj("Player", Vector3.zero, layer: PlayerLayer);
            Player.tag = "Player";
            var health = Add<Health>(Player, ("_audioSource", Source(Player, Clip("Player Hurt", 0.3f))));
            // A center at height 1 with height 2 makes the capsule span y 0 to 2 above the
            // player's origin.
            Add<CharacterController>(Player, ("center", new Vector3(0f, 1f, 0f)), ("height", 2f), ("radius", 0.5f));
            var controller = Add<PlayerController>(Player, ("_camera", camera));
            Add<Animator>(Obj("Model", Vector3.zero, Player.transform));
            Add<ArmorRecharge>(Player);
            Add<PlayerSprint>(Player, ("sprintAction", ActionRef("Sprint")));
            Add<KeyInventory>(Player);
            // The hands sit 1 up and 0.6 forward of the player; every weapon, the scanner's origin
            // and the sweep VFX hang off this point.
            var hands = Obj("Hands", new Vector3(0f, 1f, 0.6f), Player.transform);

            var projectile = Prefab("Player Projectile");
            // Two bits are set, so player rounds hit both enemies and obstacles, including the
            // training dummy.
            Add<BaseProjectile>(projectile, ("hitLayers", (LayerMask)((1 << EnemyLayer) | (1 << ObstacleLayer))), ("isPlayerProjectile", true));
            Add<MeshRenderer>(projectile);
            var impact = Prefab("Impact");
            Add<ParticleSystem>(impact);
            var flash = Prefab("Muzzle Flash");
            Add<Light>(flash, ("intensity", 3f), ("range", 2f));

            // Builds a weapon object at the hands with its own shot sound and the shared prefab
            // defaults. It then applies the caller's fields with Set after Add, so they overwrite
            // a default: the Heavy Cannon starts at projectileDamage 10 and ends at 20.
            PlayerWeapon Weapon<T>(string name, float delay, params (string, object)[] fields) where T : PlayerWeapon
            {
                var go = Obj(name, hands.transform.position, hands.transform);
                var shot = Add<AudioPitchManager>(go, ("audioSource", Source(go, Clip(name + " Shot", 0.2f))));
                var weapon = Add<T>(go, ("attackDelay", delay), ("weaponOrigin", hands.transform), ("muzzleFlashPrefab", flash),
                    ("audioManager", shot), ("projectilePrefab", projectile), ("impactPrefab", impact),
                    ("projectileSpeed", 25f), ("projectileDistanceToLive", 15f), ("projectileDamage", 10f), ("projectileScale", 0.2f));
                foreach (var (field, value) in fields) Set(weapon, field, value);
                return weapon;
            }
            var defaultWeapon = Weapon<DefaultWeapon>("Default Weapon", 0.2f);
            var doubleWeapon = Weapon<DoubleWeapon>("Double Weapon", 0.25f, ("spread", 0.4f));
            var shotgun = Weapon<ShotgunWeapon>("Shotgun", 0.6f, ("pelletCount", 6), ("spreadAngle", 30f));
            // Fortify boosts a single-shot DefaultWeapon, so its power-up holds one.
            var cannon = Weapon<DefaultWeapon>("Heavy Cannon", 0.5f, ("projectileDamage", 20f));

            // The scanner lives on its own child object but scans from the hands, with
            // obstacleLayers and targetLayers given as separate single-bit masks.
            var scannerGo = Obj("Scanner", Vector3.zero, Player.transform);
            var scanner = Add<Scanner>(scannerGo, ("scanOrigin", hands.transform), ("obstacleLayers", (LayerMask)(1 << ObstacleLayer)),
                ("targetLayers", (LayerMask)(1 << EnemyLayer)));
            Set(scannerGo.GetComponent<ScannerVisuals>(), "material", new Material((Shader)null) { name = "Scanner Cone" });
            Add<ScannerAudioPlayer>(scannerGo, ("scanner", scanner),
                ("progressAudioSource", Source(Obj("Scan Progress Sound", Vector3.zero, scannerGo.transform), Clip("Scan Progress", 2f))),
                ("successAudioSource", Source(Obj("Scan Success Sound", Vector3.zero, scannerGo.transform), Clip("Scan Success", 0.5f))));
            var ring = Prefab("Scan Pulse Ring");
            Add<MeshRenderer>(ring);
            Add<ScannerSweepVFX>(Obj("Scanner Sweep", Vector3.zero, Player.transform), ("scanner", scanner), ("sweepOrigin", hands.transform), ("pulseRingPrefab", ring));

            T Ability<T>(string name, params (string, object)[] fields) where T : AbilityController =>
                Add<T>(Obj(name, Vector3.zero, Player.transform), fields);
            var zone = Obj("Electric Zone", Vector3.zero);
            Add<MeshRenderer>(zone);
            var shock = Ability<ElectricShockAbility>("Electric Sphere", ("zoneVisual", zone), ("radius", 3f), ("damage", 10f),
                ("affectedLayers", (LayerMask)(1 << EnemyLayer)));
            // The zone was made unparented at the origin; with worldPositionStays false it keeps
            // its zero local offset, so it ends up centred on the ability's object.
            zone.transform.SetParent(shock.transform, false);
            // Each entry links an enemy name to a weapon, a 20-second duration and an ability; the
            // Scattergun and Arc Gun entries share the same shotgun instance.
            var powerUps = new List<PowerUp>
            {
                new PowerUp { sourceEnemyName = "DashingEnemy", displayName = "Twin Blaster", weapon = doubleWeapon, durationInSeconds = 20f,
                    abilityController = Ability<DashWithInvincibilityAbility>("Dash", ("playerController", controller), ("playerHealth", health), ("boostAmount", 4f), ("dashDuration", 0.2f)) },
                new PowerUp { sourceEnemyName = "MeleeEnemy", displayName = "Scattergun", weapon = shotgun, durationInSeconds = 20f,
                    abilityController = Ability<BulletTimeAbility>("Bullet Time") },
                new PowerUp { sourceEnemyName = "ShootingEnemy", displayName = "Bulwark", weapon = cannon, durationInSeconds = 20f,
                    abilityController = Ability<FortressAbility>("Fortify", ("playerController", controller), ("playerHealth", health), ("weapon", cannon)) },
                new PowerUp { sourceEnemyName = "RobotEnemy", displayName = "Arc Gun", weapon = shotgun, durationInSeconds = 20f, abilityController = shock },
            };
            Add<PlayerPowerUpsController>(Player, ("powerUps", powerUps));
            Add<PlayerEquipment>(Player, ("handsLevelPoint", hands.transform), ("attackAction", ActionRef("Attack")), ("scanAction", ActionRef("Scan")),
                ("scanner", scanner), ("defaultWeapon", defaultWeapon));
            Add<LaserSight>(Player);
            // The flashlight sits 1.5 up and 0.3 forward; the next line finds it again by name, so
            // the Find string must match the object's name.
            Add<PlayerFlashlight>(Obj("Flashlight", new Vector3(0f, 1.5f, 0.3f), Player.transform), ("playerHealth", health), ("scanner", scanner));
            Add<Light>(Player.transform.Find("Flashlight").gameObject, ("type", LightType.Spot), ("intensity", 5f));

            var pickup = Obj("Pickup Trigger", Vector3.zero, Player.transform, PlayerLayer);
            Add<SphereCollider>(pickup, ("radius", 1.5f), ("isTrigger", true));
            // Each trigger event gets its own instance, so the relay holds three distinct,
            // non-null events when ItemPickupController receives it.
            var relay = Add<TriggerRelay>(pickup, ("onTriggerEnter", new UnityEngine.Events.UnityEvent<Collider>()),
                ("onTriggerStay", new UnityEngine.Events.UnityEvent<Collider>()), ("onTriggerExit", new UnityEngine.Events.UnityEvent<Collider>()));
            Add<ItemPickupController>(Player, ("detectionTrigger", relay));

            // OnMove is bound to both performed and canceled, so the controller also gets the
            // callback when the move input returns to rest.
            var move = Actions.FindAction("Move");
            move.performed += controller.OnMove;
            move.canceled += controller.OnMove;
        }

        /// <summary>A debug turret firing at a training dummy whose health changes are logged; its rounds also hit a player in the line.</summary>
        private static void BuildFiringRange()
        {
            var dummy = Obj("Training Dummy", new Vector3(-40f, 0f, -20f), layer: ObstacleLayer);
            Add<Health>(dummy, ("maxBaseHealth", 1000f), ("maxBaseArmor", 50f));
            Box(dummy, new Vector3(1f, 2f, 1f));
            Add<HealthChangeLogger>(dummy);
            var bullet = Prefab("Turret Round");
            // Unlike the player's round, this one leaves isPlayerProjectile unset and targets
            // ObstacleLayer and PlayerLayer.
            Add<BaseProjectile>(bullet, ("hitLayers", (LayerMask)((1 << ObstacleLayer) | (1 << PlayerLayer))));
            var turret = Obj("Debug Turret", new Vector3(-40f, 1f, -30f));
            Add<DebugAutoGunController>(turret, ("projectile", bullet), ("shotDelay", 5f), ("damage", 15f));
        }
    }
}
