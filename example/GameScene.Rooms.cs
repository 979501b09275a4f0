/*
 * Lays out the rooms around the hub and wires each room's doors, trigger areas, spawns and keys.
 * BuildRooms places the rooms, and the helpers below give every room a floor, every door a body,
 * trigger, lock indicator and panels, and every area a trigger box. Door keys are plain strings
 * that match the key items granting them. The encounter and boss areas are kept in static fields.
 * DebugKey reads the player's KeyInventory, so the player must exist first.
 */
using System.Collections.Generic;
using Doors;
using Enemy;
using Interaction;
using UnityEngine;
using UnityEngine.Events;

namespace ProtocolX14.Example
{
    public static partial class GameScene
    {
        private static EncounterArea _encounterArea;
        private static BossWaveArea _bossArea;
        /// <summary>
        /// These three materials are made once and shared by every door built by Door.
        /// </summary>
        private static readonly Material UnlockedGlow = new((Shader)null) { name = "Unlocked" }, LockedGlow = new((Shader)null) { name = "Locked" },
            KeyGlow = new((Shader)null) { name = "KeyLocked" };

        /// <summary>
        /// The hub at the start, the encounter room north (keys w+a), the wave room east (w+d), the
        /// vault behind a key door west (a+s), a secret room behind the debug lock south (s+d) and
        /// the boss arena north-east (w).
        /// </summary>
        private static void BuildRooms()
        {
            var rooms = Obj("Rooms", Vector3.zero).transform;
            Room(rooms, "Hub", Vector3.zero, 16, 16);
            // A mask with only the player's bit set, used by every area's lockingLayers.
            int player = 1 << PlayerLayer;

            var encounterRoom = Room(rooms, "EncounterRoom", new Vector3(0, 0, 22), 12, 12);
            // A trigger of 4 by 6 (x by z) makes Door build a body 4 wide and 0.5 deep, a wall
            // across the northward passage.
            var encounterDoor = Door<TopSlidingDoorController>("EncounterDoor", new Vector3(0, 0, 15), encounterRoom, new Vector3(4, 3, 6));
            _encounterArea = Add<EncounterArea>(Area("EncounterArea", new Vector3(0, 0, 23), encounterRoom, 10),
                ("affectedDoors", new List<DoorController> { encounterDoor }), ("lockingLayers", (LayerMask)player));

            var waveRoom = Room(rooms, "WaveRoom", new Vector3(30, 0, 0), 16, 16);
            var waveDoor = Door<TwoPieceDoors>("WaveDoor", new Vector3(22, 0, 0), waveRoom, new Vector3(6, 3, 4),
                ("slideAxis", Vector3.forward), ("doorOpenPlayer", Source(Obj("OpenSound", new Vector3(22, 0, 0), waveRoom), Clip("DoorOpen", 0.8f))),
                ("doorClosePlayer", Source(Obj("CloseSound", new Vector3(22, 0, 0), waveRoom), Clip("DoorClose", 0.8f))));
            var block = Box(Obj("BlockArea", new Vector3(24, 0, 0), waveRoom, 2), new Vector3(6, 4, 8), true);
            // One encounter with two waves, two DashingEnemy and then one RobotEnemy, spawned from
            // two areas at z = 4 and z = -4; the area can run again.
            Add<WaveArea>(Area("WaveArea", new Vector3(31, 0, 0), waveRoom, 14), ("affectedDoors", new List<DoorController> { waveDoor }),
                ("lockingLayers", (LayerMask)player), ("isRepeatable", true), ("blockArea", block),
                ("encountersEnemyPrefabs", new List<EnemyEncounter> { new() { waves = { Wave(("DashingEnemy", 2)), Wave(("RobotEnemy", 1)) } } }),
                ("spawnAreas", new List<Collider> { SpawnArea(new Vector3(30, 0, 4), waveRoom), SpawnArea(new Vector3(30, 0, -4), waveRoom) }),
                ("enemySpawnParticleSystem", SpawnVfx()), ("spawningSeconds", 1f), ("minSpawnDistance", 2f));

            var vault = Room(rooms, "Vault", new Vector3(-30, 0, 0), 12, 12);
            // The door's key list holds VAULT, the same string the VaultKey item carries.
            Door<TopSlidingDoorController>("VaultDoor", new Vector3(-22, 0, 0), vault, new Vector3(6, 3, 4), ("doorKeys", new List<string> { "VAULT" }));
            var key = Obj("VaultKey", new Vector3(-12, 0.5f, 0));
            Box(key, new Vector3(0.6f, 0.6f, 0.6f), true);
            Add<MeshRenderer>(key);
            Add<KeyItem>(key, ("key", "VAULT"));
            Add<PickupSpin>(key, ("target", key.transform));

            var secret = Room(rooms, "SecretRoom", new Vector3(0, 0, -30), 10, 10);
            var secretDoor = Door<TopSlidingDoorController>("SecretDoor", new Vector3(0, 0, -24), secret, new Vector3(4, 3, 6));
            // Both are shootable targets on the enemy layer: the lock has 100 health and is given
            // the secret door, and the key has 10 health and carries LOCK for the player's
            // inventory.
            Add<DebugDoorLock>(Target("DebugDoorLock", new Vector3(4, 0.5f, -18), 100f), ("doors", secretDoor));
            Add<DebugKey>(Target("DebugKey", new Vector3(-4, 0.5f, -18), 10f), ("key", "LOCK"), ("keyInventory", Player.GetComponent<KeyInventory>()));

            var arena = Room(rooms, "BossArena", new Vector3(40, 0, 40), 24, 24);
            var hubDoor = Door<TopSlidingDoorController>("HubDoor", new Vector3(27, 0, 27), arena, new Vector3(4, 3, 6), ("doorKeys", new List<string> { "HUB_SHORTCUT" }));
            var terminal = Obj("HubDoorTerminal", new Vector3(24, 0.5f, 20), arena, InteractableLayer);
            Box(terminal, Vector3.one);
            // Add returns the MeshRenderer, so the same renderer is both added to the terminal and
            // passed as its emissive one.
            Add<HubDoorUnlockTerminal>(terminal, ("targetDoor", hubDoor), ("emissiveRenderers", new Renderer[] { Add<MeshRenderer>(terminal) }));
            // There are two phases: healthThreshold 1 spawns one MeleeEnemy and 0.5 spawns two
            // ShootingEnemy. The waveDelay is 5, and all spawns use one area 16 wide.
            _bossArea = Add<BossWaveArea>(Area("BossWaveArea", new Vector3(40, 0, 40), arena, 22), ("affectedDoors", new List<DoorController> { hubDoor }),
                ("lockingLayers", (LayerMask)player), ("waveDelay", 5f), ("spawningSeconds", 1f), ("enemySpawnParticleSystem", SpawnVfx()),
                ("spawnAreas", new List<Collider> { SpawnArea(new Vector3(40, 0, 36), arena, 16) }),
                ("phases", new List<BossPhase> { Phase(1f, ("MeleeEnemy", 1)), Phase(0.5f, ("ShootingEnemy", 2)) }));
        }

        private static Transform Room(Transform rooms, string name, Vector3 center, float width, float depth)
        {
            var room = Obj(name, center, rooms).transform;
            // The floor is 0.1 thick and spans width along x and depth along z.
            Floor(name + "Floor", center, new Vector3(width, 0.1f, depth), room);
            return room;
        }

        private static GameObject Area(string name, Vector3 center, Transform room, float size)
        {
            var area = Obj(name, center, room);
            // The trigger box is size wide and deep and 4 high, e.g. a size of 10 gives 10 by 4 by
            // 10.
            Box(area, new Vector3(size, 4, size), true);
            return area;
        }

        /// <summary>
        /// Spawn boxes are 1 high and 4 deep, made as triggers on layer 2.
        /// </summary>
        private static Collider SpawnArea(Vector3 center, Transform room, float width = 6) =>
            Box(Obj("SpawnArea", center, room, 2), new Vector3(width, 1, 4), true);

        private static EnemyWave Wave(params (string kind, int count)[] entries)
        {
            var wave = new EnemyWave();
            // Each (kind, count) pair becomes one entry, e.g. (DashingEnemy, 2) and (RobotEnemy,
            // 1) give a wave with two entries.
            foreach (var (kind, count) in entries) wave.enemies.Add(new EnemySpawnEntry { prefab = EnemyPrefab(kind), count = count });
            return wave;
        }

        /// <summary>
        /// Phase reuses Wave to build the enemy list and keeps only that list.
        /// </summary>
        private static BossPhase Phase(float threshold, params (string kind, int count)[] entries) =>
            new() { healthThreshold = threshold, enemies = Wave(entries).enemies };

        /// <summary>A shootable object with Health on the enemy layer.</summary>
        private static GameObject Target(string name, Vector3 position, float health)
        {
            var go = Obj(name, position, null, EnemyLayer);
            Add<Health>(go, ("maxBaseHealth", health), ("maxBaseArmor", 0f));
            Box(go, Vector3.one);
            Add<MeshRenderer>(go);
            return go;
        }

        /// <summary>
        /// A door with its body on the interactable layer, a trigger (TriggerRelay) for the player,
        /// a lock indicator (renderer with an emission slot and a light) and the spill light.
        /// </summary>
        private static T Door<T>(string name, Vector3 position, Transform room, Vector3 triggerSize, params (string, object)[] fields) where T : DoorController
        {
            var door = Obj(name, position, room, InteractableLayer);
            // The body is thin along the longer trigger axis: a 6×3×4 trigger has the longer x,
            // giving a 0.5×3×4 body, while a 4×3×6 trigger gives 4×3×0.5.
            Box(door, new Vector3(triggerSize.x > triggerSize.z ? 0.5f : 4, 3, triggerSize.x > triggerSize.z ? 4 : 0.5f));
            var trigger = Obj("Trigger", position, door.transform);
            Box(trigger, triggerSize, true);
            var relay = Add<TriggerRelay>(trigger, ("onTriggerEnter", new UnityEvent<Collider>()),
                ("onTriggerStay", new UnityEvent<Collider>()), ("onTriggerExit", new UnityEvent<Collider>()));
            var indicator = Obj("LockIndicator", position + Vector3.up * 3, door.transform);
            // Slot one is a blank material and slot two starts as the shared UnlockedGlow.
            Add<MeshRenderer>(indicator).sharedMaterials = new[] { new Material((Shader)null), UnlockedGlow };
            Add<Light>(indicator);
            var panel = Obj("Panel", position, door.transform);
            var right = Obj("RightPanel", position, door.transform);
            var c = Add<T>(door, ("allowedLayers", (LayerMask)(1 << PlayerLayer)), ("doorTrigger", relay), ("unlockedEmissionMaterial", UnlockedGlow),
                ("lockedEmissionMaterial", LockedGlow), ("keyLockedEmissionMaterial", KeyGlow));
            // Caller fields are applied after the shared defaults, so they can override them, and
            // before the panel transforms are wired.
            foreach (var (field, value) in fields) Set(c, field, value);
            // A top-sliding door uses only Panel; every other door type gets Panel as its left and
            // RightPanel as its right, though both objects are always made.
            if (c is TopSlidingDoorController) Set(c, "doorTransform", panel.transform);
            else { Set(c, "leftDoorTransform", panel.transform); Set(c, "rightDoorTransform", right.transform); }
            Add<DoorSpillVFX>(door);
            return c;
        }
    }
}
