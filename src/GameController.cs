/*
 * Holds the global game state, game clock and skybox transitions, and drives the reset sequence.
 * Setting currentState switches music and ambience and records the state being left on a static
 * stack that PopState uses to go back. Start adds the entity, spawner, own and kit-manager reset
 * handlers to the static ResetGame delegate, so invoking it runs them in that order. Update
 * advances the clock only in the Game state and blends skybox material values from the previous to
 * the target preset over skyboxTransitionTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameController : MonoBehaviour {
    public static Action ResetGame;
    private static Stack<GameStates> stateStack = new Stack<GameStates>();
    public static float currentGameTime = 0;
    private Material skyboxMat;
    private Color previousTopCol, previousBottomCol, topColTarget, bottomColTarget;

    private SkyboxScriptable      previousSkybox, targetSkybox;
    private float                 lastSkyBoxUpdate;
    
    [SerializeField]
    private float                 skyboxTransitionTime;

    [SerializeField]
    private GameObject shootingEnemyPrefab;

    public static GameStates currentState {
        get {
            return m_currentState;
        }
        set {
            switch (value) {
                case GameStates.Menu:
                    if (AudioController.IsPlaying("Music_Menu")) {
                        AudioController.SetCategoryVolume("Music", 1);
                    } else {
                        AudioController.Play("Music_Menu");
                    }
                    AudioController.Stop("Ambience");
                    AudioController.Play("Ambience_Breach");
                    break;
                case GameStates.Game:
                    AudioController.SetCategoryVolume("Music", 0);
                    AudioController.Play("Ambience");
                    AudioController.Stop("Ambience_Breach");
                    break;
                case GameStates.Pause:
                    AudioController.Stop("Ambience");
                    AudioController.PauseCategory("Move", 0f);
                    break;
            }

            // The state being left is pushed when the stack is empty, or when it is not already on
            // top and the new value differs from it, so setting the same state twice stacks no
            // duplicate.
            if (stateStack.Count == 0 || (stateStack.Peek() != m_currentState && value != m_currentState))
            {
                stateStack.Push(m_currentState);
            }

            Debug.Log("Old state: " + m_currentState);
            m_currentState = value;
            Debug.Log("New state: " + m_currentState);
        }
    }
    private static GameStates m_currentState = GameStates.Menu;

    public static GameController instance = null;

    [SerializeField]
    private int pointsPerSecond = 10;

    void Awake() {
        instance = this;

        // The skybox material is copied, so the colour changes made in Update go to the copy
        // rather than the shared asset.
        skyboxMat = Instantiate(RenderSettings.skybox);
        RenderSettings.skybox = skyboxMat;

        TimeValidator.Instance.CheckTime(this, null,null);
    }

    void Start() {
        ResetGame += EntityManager.ResetAllEntities;
        ResetGame += Spawner.RespawnAllObjects;
        ResetGame += Reset;
        ResetGame += KitManager.instance.Restart;

        // This runs after the handlers are added; the first set pushes the initial Menu onto the
        // empty stack.
        currentState = GameStates.Menu;

        FTUEManager.instance.ShowAppropriateChapter();

        MetaSystem.Load();
    }

    private bool showDebugInfo = false;
    private float lastScoreChange = 0;
	void Update ()
	{
        if (currentState == GameStates.Game)
        {
            currentGameTime += Time.deltaTime;
        }

        if ((Debug.isDebugBuild && Input.GetKeyDown(KeyCode.P)) || 
            (Input.touchCount == 3 && 
            Input.GetTouch(0).phase == TouchPhase.Stationary && 
            Input.GetTouch(1).phase == TouchPhase.Stationary && 
            Input.GetTouch(2).phase == TouchPhase.Began))
        {
            showDebugInfo = !showDebugInfo;
        }

        // Progress runs from 0 to 1 over skyboxTransitionTime after the last skybox call; with a 2
        // second time, 0.5 s in gives 0.25. At 1 blending stops, leaving whatever was set on the
        // last frame below 1.
        float progress = (Time.time - lastSkyBoxUpdate) / skyboxTransitionTime;
        if (progress < 1 && previousSkybox != null && targetSkybox != null)
        {
            skyboxMat.SetColor("_Color1", Color.Lerp(previousSkybox.topCol, targetSkybox.topCol, progress));
            skyboxMat.SetColor("_Color3", Color.Lerp(previousSkybox.bottomCol, targetSkybox.bottomCol, progress));

            skyboxMat.SetFloat("_Exponent1",Mathf.Lerp(previousSkybox.topExponent,targetSkybox.topExponent, progress));
            skyboxMat.SetFloat("_Exponent2",Mathf.Lerp(previousSkybox.bottomExponent, targetSkybox.bottomExponent, progress));

            skyboxMat.SetFloat("_Intensity",Mathf.Lerp(previousSkybox.intensityAmplifier,targetSkybox.intensityAmplifier, progress));
        }

        if (Input.GetKeyDown(KeyCode.C)) {
            SpawnShootingEnemy();
        }
    }

    void OnApplicationPause(bool status)
    {
        // A false status means the app is resuming: a running game is switched to Pause with the
        // pause panel shown, then the time check runs.
        if (!status)
        {
            if (currentState == GameStates.Game)
            {
                currentState = GameStates.Pause;
                PanelManager.Instance.EnableOnlyScreen(PanelID.Pause);
            }

            TimeValidator.Instance.CheckTime(this, ()=> { Debug.Log("Successful Time Check"); }, () => { Debug.Log("Failed Time Check"); });
        }
           
    }

    public static float GetGameTime()
    {
        return currentGameTime;
    }

    /// <summary>
    /// With both ends set to the same preset, the following frames apply it outright instead of
    /// blending.
    /// </summary>
    public void ForceUpdateSkybox(SkyboxScriptable skybox)
    {
        previousSkybox  = skybox;
        targetSkybox    = skybox;
        lastSkyBoxUpdate = Time.time;
    }

    /// <summary>
    /// The blend starts from the old target, so a call made mid-transition jumps from that target
    /// rather than from the colours currently shown.
    /// </summary>
    public void UpdateSkybox(SkyboxScriptable skybox)
    {
        previousSkybox  = targetSkybox;
        targetSkybox    = skybox;
        lastSkyBoxUpdate = Time.time;
    }

    public void SpawnShootingEnemy()
    {
        Instantiate<GameObject>(shootingEnemyPrefab);
    }

    private void Reset() {
        Debug.Log("Resetting game");
        currentGameTime = 0;
        lastScoreChange = 0;
        Inventory.Currencies.Set(Inventory.CurrencyTypes.CurrentScore, 0, false);
        Inventory.Currencies.Set(Inventory.CurrencyTypes.RoundScore, 0, false);
        Inventory.Currencies.Set(Inventory.CurrencyTypes.FishEaten, 0, false);
        // Going to Game here also triggers the setter's audio changes and stack push.
        currentState = GameStates.Game;

        PlayerPrefs.SetInt("RoundsPlayed", PlayerPrefs.GetInt("RoundsPlayed", 0) + 1);

        Inventory.Save();

        Player.instance.ResetPlayerMat();
    }

    void OnGUI()
    {
        if (showDebugInfo)
        {
            // FPS is estimated from the smoothed frame time.
            GUI.Label(new Rect(50, 200, 200, 50), "FPS: " + 1/Time.smoothDeltaTime);
            GUI.Label(new Rect(50, 250, 200, 50), "Active enemies: " + Enemy.activeEnemies);
            GUI.Label(new Rect(50, 300, 200, 50), "Active Spanwers: " + EnemySpawner.enabledSpawners);
        }
    }

    public static void PopState()
    {
        Debug.Log("Popping state!");
        if (stateStack.Count > 0)
        {
            int depth = stateStack.Count - 1;
            currentState = stateStack.Pop();
            // Going back pushes nothing: the setter's push of the state being left is taken off again.
            while (stateStack.Count > depth)
                stateStack.Pop();
        }
    }
}
