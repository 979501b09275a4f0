/*
 * Static helpers that build effect objects at runtime: a particle death burst with a child flash
 * light, an impact decal loaded from Resources, and a flash light for a door. Each burst light is
 * cleaned up by FlashLight, and the burst object by its particle system's Destroy stop action.
 */
using UnityEngine;

namespace VFX
{
    /// <summary>
    /// Centralized runtime VFX spawning — burst particles with a brief light flash.
    /// </summary>
    public static class HitEffects
    {
        /// <summary>
        /// Spawns a tinted death burst that expands outward and fades.
        /// </summary>
        public static void SpawnDeathBurst(Vector3 position, Color tint)
        {
            var burstObj = new GameObject("DeathBurst");
            burstObj.transform.position = position;

            // ── Burst particles ───────────────────────────
            var ps = burstObj.AddComponent<ParticleSystem>();
            // A newly added ParticleSystem may already be playing, and duration can only be
            // changed while stopped, so it is stopped and cleared before it is configured.
            ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            var main = ps.main;
            main.duration = 0.25f;
            main.loop = false;
            main.startLifetime = new ParticleSystem.MinMaxCurve(0.3f, 0.7f);
            main.startSpeed = new ParticleSystem.MinMaxCurve(3f, 7f);
            main.startSize = new ParticleSystem.MinMaxCurve(0.04f, 0.1f);
            main.startColor = tint;
            main.maxParticles = 28;
            main.simulationSpace = ParticleSystemSimulationSpace.World;
            main.gravityModifier = 1.5f;
            main.playOnAwake = false;
            // When the last particle dies the whole burst object is destroyed, together with the
            // child light if it still exists.
            main.stopAction = ParticleSystemStopAction.Destroy;

            var emission = ps.emission;
            emission.enabled = true;
            // No continuous emission: one burst at time 0 emits 18 to 28 particles, within the
            // 28-particle cap.
            emission.rateOverTime = 0f;
            emission.SetBursts(new[] {
                new ParticleSystem.Burst(0f, (short)18, (short)28)
            });
            var shape = ps.shape;
            shape.enabled = true;
            shape.shapeType = ParticleSystemShapeType.Sphere;
            shape.radius = 0.1f;

            var sizeOverLife = ps.sizeOverLifetime;
            sizeOverLife.enabled = true;
            // Each particle shrinks linearly from full size to zero over its life.
            sizeOverLife.size = new ParticleSystem.MinMaxCurve(1f,
                AnimationCurve.Linear(0f, 1f, 1f, 0f));

            var colorOverLife = ps.colorOverLifetime;
            colorOverLife.enabled = true;
            Gradient grad = new Gradient();
            // Colour fades from the tint to half the tint, and alpha from 1 to 0, over each
            // particle's life.
            grad.SetKeys(
                new[] {
                    new GradientColorKey(tint, 0f),
                    new GradientColorKey(tint * 0.5f, 1f),
                },
                new[] {
                    new GradientAlphaKey(1f, 0f),
                    new GradientAlphaKey(0f, 1f),
                });
            colorOverLife.color = grad;

            var psRenderer = burstObj.GetComponent<ParticleSystemRenderer>();
            // A new material per burst, destroyed after its longest-lived particle (0.7 s).
            psRenderer.material = new Material(
                Shader.Find("Universal Render Pipeline/Particles/Unlit"));
            // _BaseColor is the colour property of the URP particle shaders.
            psRenderer.material.SetColor("_BaseColor", tint);
            Object.Destroy(psRenderer.material, 1f);

            // ── Light flash ───────────────────────────────
            var lightObj = new GameObject("DeathFlash");
            // As a child, the light follows the burst and is destroyed with it, while FlashLight
            // may remove it earlier.
            lightObj.transform.SetParent(burstObj.transform);
            lightObj.transform.localPosition = Vector3.zero;
            Light pointLight = lightObj.AddComponent<Light>();
            pointLight.type = LightType.Point;
            pointLight.color = tint;
            pointLight.intensity = 8f;
            pointLight.range = 4f;
            lightObj.AddComponent<FlashLight>();

            // Playback starts only after all modules are set.
            ps.Play();
        }

        /// <summary>
        /// Spawns a decal at the hit point.
        /// </summary>
        public static void SpawnImpactDecal(Vector3 position, Vector3 normal)
        {
            // Loaded on every call. A missing prefab silently spawns nothing.
            var prefab = Resources.Load<GameObject>("Prefabs/VFX/ImpactDecal");
            if (prefab == null)
            {
                return;
            }

            // Points the projector's forward into the surface, against the hit normal.
            Quaternion rotation = Quaternion.LookRotation(-normal);
            // Nothing here destroys the instance, so its lifetime is left to the prefab.
            Object.Instantiate(prefab, position, rotation);
        }

        /// <summary>
        /// Spawns a short-lived light burst above the given position.
        /// </summary>
        public static void SpawnDoorSpill(Vector3 position, Color tint)
        {
            var lightObj = new GameObject("DoorSpill");
            // Placed 1.5 units above the given point.
            lightObj.transform.position = position + Vector3.up * 1.5f;
            Light pointLight = lightObj.AddComponent<Light>();
            pointLight.type = LightType.Point;
            pointLight.color = tint;
            pointLight.intensity = 6f;
            pointLight.range = 5f;
            lightObj.AddComponent<FlashLight>();
        }
    }
}
