// The scene's debug aids, version label, region and the per-frame background effects:
// parallax background tiles, the wave surface, light rays, kit fading, the water layer's
// parallax, rotating and line props, the screen flash and ambient particles.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scene
{
    static Material Mat(string name) { return new Material((Shader)null) { name = name }; }

    static partial void BuildAround()
    {
        // debug aids: on-screen console, frame rate counter and the debug buttons
        Add<DebugConsole>("DebugConsole", null);
        Add<Framerate>("Framerate", null);
        var debug = Obj("Debug", null, typeof(DebugLogGameState), typeof(DEBUG_PopupRateMe));
        var settings = PanelObj(PanelID.Settings);
        Btn("DebugLogGameState", PanelObj(PanelID.EOR), 400, 910, () => debug.GetComponent<DebugLogGameState>().LogGameState(), 180, 60);
        Btn("DebugRateMe", settings, 200, 910, () => debug.GetComponent<DEBUG_PopupRateMe>().PopupRateMe(), 180, 60);
        Btn("DebugFramerate", settings, 400, 910, () => Framerate.Instance.Toggle(), 180, 60);

        // version label and region
        Label("VersionNumber", PanelObj(PanelID.MainMenu), -400, 920, "", 240, 50).gameObject.AddComponent<VersionNumber>();
        Add<Region>("Region", null);

        // parallax background: one tile prefab and material per stage (a stage every major evolution)
        int stages = 4;
        var kits = new BackgroundKit[stages];
        var mats = new Material[stages];
        for (int i = 0; i < stages; i++)
        {
            mats[i] = Mat("Background" + i);
            var kit = Prefab("BackgroundKit" + i, typeof(SpriteRenderer), typeof(BackgroundKit));
            kit.GetComponent<SpriteRenderer>().sharedMaterial = mats[i];
            kits[i] = kit.GetComponent<BackgroundKit>();
            kits[i].backgroundRect = new Rect(0, 0, 40, 40);
        }
        var parallax = Add<BackgroundParallax>("BackgroundParallax", null);
        Set(parallax, "backgroundKitPrefabs", kits);
        Set(parallax, "backgroundMaterials", mats);

        // the sea surface: waves over a wide span, with its collider on the Water layer
        var water = Obj("WaterSurface", null);
        water.transform.position = new Vector3(-200, 30, 0);
        water.transform.localScale = new Vector3(400, 1, 1);
        var wave = water.AddComponent<EnvironmentWaveSurface>();
        wave.waves = new List<EnvironmentWaveSurface.WaveData>
        {
            new EnvironmentWaveSurface.WaveData { waveLength = 12, amplitude = 0.6f, speed = 2, chop = 0.2f },
            new EnvironmentWaveSurface.WaveData { waveLength = 5, amplitude = 0.2f, speed = 3, chop = 0.1f },
        };
        Set(wave, "surfaceColour", new Color(0.8f, 0.9f, 1f, 0.8f));
        Set(wave, "surfaceMaterial", Mat("WaterSurface"));
        Set(wave, "waterMaterial", Mat("Water"));
        Set(wave, "segmentsPerUnit", 0.5f);
        Set(wave, "surfaceThickness", 0.2f);

        // light rays from the surface
        for (int i = 0; i < 3; i++)
        {
            var ray = Add<LightRay>("LightRay" + i, null);
            ray.transform.position = new Vector3(-12 + 12 * i, 30, 5);
            Set(ray, "rayHeight", 40f); Set(ray, "rayDirection", new Vector3(0.2f, -1, 0)); Set(ray, "rayWidth", 3f);
            Set(ray, "startCol", new Color(1, 1, 1, 0.3f)); Set(ray, "endCol", new Color(1, 1, 1, 0));
            Set(ray, "lightShaftMat", Mat("LightShaft"));
        }

        // old kits fade away behind the new ones
        var fading = Add<KitFading>("KitFading", null);
        Set(fading, "fadeTime", 2f); Set(fading, "fadeTranslationSpeed", 20f); Set(fading, "enemyMat", Mat("KitFade"));

        // a far water layer that drifts against the camera, a turning sun glow and an outline
        var far = Add<WaterParalax>("FarWater", null);
        far.gameObject.AddComponent<SpriteRenderer>();
        far.transform.position = new Vector3(0, 0, 20);
        Set(far, "paralaxDirs", new Vector3(0.5f, 0.2f, 0));
        var glow = Add<Rotator>("SunGlow", null);
        glow.transform.position = new Vector3(0, 34, 10);
        Set(glow, "speed", 15f); Set(glow, "vector", new Vector3(0, 0, 1)); Set(glow, "randomOffset", true);
        var line = Obj("Outline", null, typeof(LineRenderer));
        for (int i = 0; i < 3; i++) Obj("Point" + i, line.transform).transform.localPosition = new Vector3(i * 2, i % 2, 0);
        var straight = line.AddComponent<StraightLine>();
        straight.autoUpdate = true; straight.loop = true;

        // the screen flash over the UI, hidden until a flash sets its colour
        var flash = Img("WhiteFlash", Canvas, 0, 0, 1080, 1920);
        flash.color = new Color(1, 1, 1, 0);
        flash.gameObject.AddComponent<Animator>();
        flash.gameObject.AddComponent<WhiteFlash>();
        Set(UnityEngine.Object.FindObjectOfType<IntroSequence>(), "flashState", "IntroFlash");

        // ambient bubbles that hold still for a while after they start
        var bubbles = Add<ParticleSystem>("AmbientBubbles", null);
        bubbles.main.loop = true;
        bubbles.Play();
        Set(bubbles.gameObject.AddComponent<PFXPauseResume>(), "pfxToPause", bubbles);

        MainCamera.gameObject.AddComponent<EnableCameraDepthInForward>();
    }
}
