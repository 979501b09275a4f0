/*
 * Places the interactable props west of the hub: pickup items, upgrade stations, text terminals,
 * the pulsing shield core, a debug cheat and a drifting skybox. BuildInteraction picks positions
 * and fields, while Item, Station and Terminal give each kind the same object layout and
 * components. The cheat reads Player.transform, so the player must already be built when this
 * runs.
 */
using Interaction;
using Player;
using UI.Terminal;
using UnityEngine;
using UnityEngine.UIElements;
using VFX;

namespace ProtocolX14.Example
{
    public static partial class GameScene
    {
        /// <summary>Items, upgrade terminals, the terminals, the shield core, the cheat and the effects, west of the hub (x -10 .. -30).</summary>
        private static void BuildInteraction()
        {
            var root = Obj("Interaction", Vector3.zero).transform;
            // Items line up 6 apart along z = -20 at x -12, -18 and -24; stations and terminals
            // use the same x steps at z = 12 and z = -12.
            Item<FlatAmountUpgradeItem>("MaxHealthItem", new Vector3(-12, 0, -20), root, ("type", FlatUpgradeType.MaxHealth), ("bonusAmount", 50f));
            Item<PercentageUpgradeItem>("ScanSpeedItem", new Vector3(-18, 0, -20), root, ("type", PercentageUpgradeType.ScannerSpeed), ("bonusAmount", 0.05f));
            Item<ScannerUpgradeItem>("ScannerUpgradeItem", new Vector3(-24, 0, -20), root);

            Station<FlatUpgradeTerminal>("MaxArmorTerminal", new Vector3(-12, 0, 12), root, ("type", FlatUpgradeType.MaxArmor), ("flatAmount", 10f));
            Station<PercentageUpgradeTerminal>("PowerUpTerminal", new Vector3(-18, 0, 12), root, ("type", PercentageUpgradeType.PowerUp), ("percentageBonus", 0.05f));
            // The debug terminal is set up after Add, using the renderer Station already gave its
            // object and a freshly made Lit material.
            var debug = Station<DebugUpgradeTerminal>("DebugUpgradeTerminal", new Vector3(-24, 0, 12), root, ("type", PercentageUpgradeType.ScannerSpeed));
            Set(debug, "visualsRenderer", debug.GetComponent<Renderer>());
            Set(debug, "usedMaterial", new Material(Shader.Find("Universal Render Pipeline/Lit")) { name = "TerminalUsed" });

            // One view asset is loaded once and shared by all four terminals.
            var view = Resources.Load<VisualTreeAsset>("UI/Terminal");
            Terminal<TerminalInteractable>("Terminal", new Vector3(-12, 0, -12), root, view);
            Terminal<MapTerminalInteractable>("MapTerminal", new Vector3(-18, 0, -12), root, view, ("mapPicture", Blank(1024, 512)));
            Terminal<TutorialTerminalInteractable>("TutorialTerminal", new Vector3(-24, 0, -12), root, view);
            Terminal<LoreTerminalInteractable>("LoreTerminal", new Vector3(-30, 0, -12), root, view);

            // The shield core, breathing and sizzling as the boss's core does.
            var core = Station<ShieldCoreInteractable>("ShieldCore", new Vector3(-12, 0, 20), root);
            var bag = Obj("CoreBag", core.transform.position, core.transform);
            Add<MeshRenderer>(bag);
            // The pulse moves only the child bag, while the sizzle uses the core's own renderer
            // that Station added.
            Add<BossOrganicPulse>(core.gameObject, ("pulseParts", new[] { bag.transform }), ("sizzleRenderers", new[] { core.GetComponent<Renderer>() }));
            var blob = Obj("Blob", new Vector3(-20, 0, 20), root);
            Add<MeshRenderer>(blob);
            Add<EmissivePulse>(blob);

            Add<DebugCheatsManager>(Obj("DebugCheats", Vector3.zero, root), ("_bossTeleportAction", ActionRef("Cheat")),
                ("playerTransform", Player.transform), ("targetPointTransform", Obj("CheatTarget", new Vector3(0, 0, 52), root).transform));

            // The sky drifts, faster while the player moves.
            Add<SkyboxDrift>(Obj("Skybox Drift", Vector3.zero, root), ("skyboxMaterial", new Material(Shader.Find("Skybox/Panoramic")) { name = "Space Skybox" }));
        }

        /// <summary>
        /// The item's own object carries the collider box and the T component, while only the child
        /// Art is handed to PickupSpin as its target.
        /// </summary>
        private static void Item<T>(string name, Vector3 at, Transform parent, params (string, object)[] fields) where T : ItemBase
        {
            var go = Obj(name, at, parent);
            Box(go, Vector3.one, true);
            var art = Obj("Art", at, go.transform);
            Add<MeshRenderer>(art);
            Add<T>(go, fields);
            Add<PickupSpin>(go, ("target", art.transform));
        }

        /// <summary>A console on the interactable layer, with its collider and body.</summary>
        private static T Station<T>(string name, Vector3 at, Transform parent, params (string, object)[] fields) where T : Interactable
        {
            // Stations go on InteractableLayer, the layer covered by the
            // InteractionSubscriptionManager mask, with a 1 by 2 by 1 box and a renderer.
            var go = Obj(name, at, parent, InteractableLayer);
            Box(go, new Vector3(1, 2, 1));
            Add<MeshRenderer>(go);
            return Add<T>(go, fields);
        }

        /// <summary>A terminal: its screen is a UIDocument with the terminal view, above the HUD.</summary>
        private static void Terminal<T>(string name, Vector3 at, Transform parent, VisualTreeAsset view, params (string, object)[] fields) where T : Interactable
        {
            var go = Obj(name, at, parent, InteractableLayer);
            Box(go, new Vector3(1, 2, 1));
            Add<UIDocument>(go, ("visualTreeAsset", view), ("sortingOrder", 10f));
            Add<TerminalController>(go);
            Add<TerminalInputBlocker>(go, ("attackAction", ActionRef("Attack")));
            Add<T>(go, fields);
            // The type test is exact, so only the plain TerminalInteractable gets no click sound;
            // the source is set through GetComponent<T>, which finds the component just added.
            if (typeof(T) != typeof(TerminalInteractable)) Set(go.GetComponent<T>(), "_audioSource", Source(go, Clip("terminal-click", 0.1f)));
        }
    }
}
