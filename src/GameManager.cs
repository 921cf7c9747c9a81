/*
 * Holds game-wide settings and shared lookups. Awake reads the accessibility modes, graphics
 * quality and difficulty from SaveDataManager. The difficulty selects one of five inspector-tuned
 * groups of driving multipliers, which the five getters return; any value outside the enum gives
 * 1. A coroutine started in Start reapplies the dyslexia or default font to every active Text
 * every 0.8 seconds, so a change to dislexicMode shows up within that interval. Notificator,
 * Player and RaceManager are found on first request and cached.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    #region Input Mode
    /// <summary>
    /// Loaded in Awake from the saved audiogame setting.
    /// </summary>
    [Header("Input Mode")]
    public bool blindMode;
    public bool deafMode;
    public bool dislexicMode;

    /// <summary>
    /// RefreshDislexicFont puts one of these two fonts on every active Text, according to
    /// dislexicMode.
    /// </summary>
    [SerializeField] private Font defaultFont;
    [SerializeField] private Font dislexicFont;
    #endregion
    
    #region Difficult
    
    /// <summary>
    /// ToggleDifficult steps through these values in declaration order and wraps from SuperHard to
    /// SuperEasy.
    /// </summary>
    public enum Difficult { SuperEasy, Easy, Medium, Hard, SuperHard }
    [Header("Difficult")]
    public Difficult currentDifficult;
    
    #region SuperEasy

    /// <summary>
    /// The getters return these values unchanged; the Range attributes only limit inspector edits.
    /// </summary>
    [Header("Super Easy Configuration")]
    [Range(0, 1)] [SerializeField] private float SE_SpeedMultiplier = 0.5f;
    [Range(0, 1)] [SerializeField] private float SE_AccelerationMultiplier = 0.5f;
    
    [Range(0, 1)] [SerializeField] private float SE_BrakeMultiplier = 0.7f;
    
    /// <summary>
    /// Only the auto-aligner multiplier may exceed 1. Its defaults fall from 1.5 at SuperEasy to
    /// 0.65 at SuperHard, while the other defaults rise or stay level.
    /// </summary>
    [Range(0, 10)] [SerializeField] private float SE_AutoAlignerMultiplier = 1.5f;

    [Range(0, 1)] [SerializeField] private float SE_EnemyMaxThrottle = 0.8f;
    
    #endregion
    
    #region Easy
    
    [Header("Easy Configuration")]
    [Range(0, 1)] [SerializeField] private float E_SpeedMultiplier = 0.65f;
    [Range(0, 1)] [SerializeField] private float E_AccelerationMultiplier = 0.65f;
    
    [Range(0, 1)] [SerializeField] private float E_BrakeMultiplier = 0.8f;
    
    [Range(0, 10)] [SerializeField] private float E_AutoAlignerMultiplier = 1.2f;

    [Range(0, 1)] [SerializeField] private float E_EnemyMaxThrottle = 0.8f;
    
    #endregion
    
    #region Medium
    [Header("Medium Configuration")]
    
    [Range(0, 1)] [SerializeField] private float M_SpeedMultiplier = 0.65f;
    [Range(0, 1)] [SerializeField] private float M_AccelerationMultiplier = 0.8f;
    
    [Range(0, 1)] [SerializeField] private float M_BrakeMultiplier = 0.8f;
    
    [Range(0, 10)] [SerializeField] private float M_AutoAlignerMultiplier = 1f;

    [Range(0, 1)] [SerializeField] private float M_EnemyMaxThrottle = 0.9f;
    
    #endregion
    
    #region Hard
    
    [Header("Hard Configuration")]
    [Range(0, 1)] [SerializeField] private float H_SpeedMultiplier = 0.8f;
    [Range(0, 1)] [SerializeField] private float H_AccelerationMultiplier = 1f;
    
    [Range(0, 1)] [SerializeField] private float H_BrakeMultiplier = 1f;
    
    [Range(0, 10)] [SerializeField] private float H_AutoAlignerMultiplier = 0.85f;

    [Range(0, 1)] [SerializeField] private float H_EnemyMaxThrottle = 1f;
    
    #endregion
    
    #region SuperHard
    
    [Header("Super Hard Configuration")]
    [Range(0, 1)] [SerializeField] private float SH_SpeedMultiplier = 1f;
    [Range(0, 1)] [SerializeField] private float SH_AccelerationMultiplier = 1f;
    
    [Range(0, 1)] [SerializeField] private float SH_BrakeMultiplier = 1f;
    
    [Range(0, 10)] [SerializeField] private float SH_AutoAlignerMultiplier = 0.65f;

    [Range(0, 1)] [SerializeField] private float SH_EnemyMaxThrottle = 1f;
    
    #endregion
    
    #endregion

    private VoiceElementsContainer voiceElementsContainer;
    /// <summary>
    /// Fetches the component on this GameObject on first access and caches it. While none is
    /// attached, every access calls GetComponent again.
    /// </summary>
    public VoiceElementsContainer VoiceElementsContainer
    {
        get
        {
            if (voiceElementsContainer == null)
            {
                return voiceElementsContainer = GetComponent<VoiceElementsContainer>();
            }
            else
            {
                return voiceElementsContainer;
            }
        }
    }

    #region Notificator
    
    /// <summary>
    /// May be assigned in the inspector; otherwise getNotificator searches the children on its
    /// first call.
    /// </summary>
    [Header("Notificator System")]
    [SerializeField] private Notificator notificator;

    #endregion

    #region FirstInitializationWork
    
    private void Awake()
    {
        // This block only records that the game has been opened; nothing else in Awake depends on
        // it.
        if (SaveDataManager.IsFirstOpen())
        {
            SaveDataManager.SetFirstOpen();
        }

        blindMode = SaveDataManager.GetAudiogameMode();
        
        deafMode = SaveDataManager.GetDeafMode();
        
        dislexicMode = SaveDataManager.GetDislexicSupport();
        
        // The saved value is passed straight to QualitySettings as a quality level index.
        QualitySettings.SetQualityLevel(SaveDataManager.GetGraphicsQuality());
        
        currentDifficult = SaveDataManager.GetDifficult();
    }

    #endregion
    
    private void Start()
    {
        // Dislexic Support Loop
        StartCoroutine(RefreshDislexicFont());
    }

    private void Update()
    {
        
    }
    
    /// <summary>
    /// Every 0.8 seconds it sets the font on each active Text returned by FindObjectsOfType, so
    /// Text activated later also gets the current font. It then starts a fresh copy of itself, and
    /// the chain runs until this GameObject is deactivated or destroyed.
    /// </summary>
    private IEnumerator RefreshDislexicFont()
    {
        yield return new WaitForSeconds(.8f);

        foreach (var text in FindObjectsOfType<Text>())
        {
            text.font = dislexicMode ? dislexicFont : defaultFont;
        }
        
        StartCoroutine(RefreshDislexicFont());
    }

    #region Difficult

    /// <summary>
    /// With setVal true, val is stored directly. Otherwise val is ignored and the difficulty
    /// advances one step: Hard becomes SuperHard, and SuperHard wraps to SuperEasy. An undefined
    /// cast value maps to SuperEasy.
    /// </summary>
    public void ToggleDifficult(bool setVal, Difficult val)
    {
        if (setVal)
        {
            currentDifficult = val;
            return;
        }

        switch (currentDifficult)
        {
            case Difficult.SuperEasy:
            {
                currentDifficult = Difficult.Easy;
                break;
            }
            case Difficult.Easy:
            {
                currentDifficult = Difficult.Medium;
                break;
            }
            case Difficult.Medium:
            {
                currentDifficult = Difficult.Hard;
                break;
            }
            case Difficult.Hard:
            {
                currentDifficult = Difficult.SuperHard;
                break;
            }
            case Difficult.SuperHard:
            {
                currentDifficult = Difficult.SuperEasy;
                break;
            }
            default:
            {
                currentDifficult = Difficult.SuperEasy;
                break;
            }
        }
    }

    /// <summary>
    /// Returns the speed multiplier for currentDifficult; Medium, for example, gives
    /// M_SpeedMultiplier, 0.65 by default.
    /// </summary>
    public float GetSpeedMultiplierByDifficult()
    {
        
        switch (currentDifficult)
        {
            case Difficult.SuperEasy:
            {
                return SE_SpeedMultiplier;
            }
            case Difficult.Easy:
            {
                return E_SpeedMultiplier;
            }
            case Difficult.Medium:
            {
                return M_SpeedMultiplier;
            }
            case Difficult.Hard:
            {
                return H_SpeedMultiplier;
            }
            case Difficult.SuperHard:
            {
                return SH_SpeedMultiplier;
            }
            default:
            {
                return 1;
            }
        }
    }
    
    /// <summary>
    /// Same selection as the speed getter, for acceleration; by default Hard and SuperHard both
    /// give 1.
    /// </summary>
    public float GetAccelerationMultiplierByDifficult()
    {
        
        switch (currentDifficult)
        {
            case Difficult.SuperEasy:
            {
                return SE_AccelerationMultiplier;
            }
            case Difficult.Easy:
            {
                return E_AccelerationMultiplier;
            }
            case Difficult.Medium:
            {
                return M_AccelerationMultiplier;
            }
            case Difficult.Hard:
            {
                return H_AccelerationMultiplier;
            }
            case Difficult.SuperHard:
            {
                return SH_AccelerationMultiplier;
            }
            default:
            {
                return 1;
            }
        }
    }
    
    /// <summary>
    /// Same selection for braking; SuperEasy defaults to 0.7.
    /// </summary>
    public float GetBrakeMultiplierByDifficult()
    {
        
        switch (currentDifficult)
        {
            case Difficult.SuperEasy:
            {
                return SE_BrakeMultiplier;
            }
            case Difficult.Easy:
            {
                return E_BrakeMultiplier;
            }
            case Difficult.Medium:
            {
                return M_BrakeMultiplier;
            }
            case Difficult.Hard:
            {
                return H_BrakeMultiplier;
            }
            case Difficult.SuperHard:
            {
                return SH_BrakeMultiplier;
            }
            default:
            {
                return 1;
            }
        }
    }
    
    /// <summary>
    /// Same selection for the auto-aligner, whose defaults shrink as difficulty rises.
    /// </summary>
    public float GetAutoAlignerMultiplierByDifficult()
    {
        
        switch (currentDifficult)
        {
            case Difficult.SuperEasy:
            {
                return SE_AutoAlignerMultiplier;
            }
            case Difficult.Easy:
            {
                return E_AutoAlignerMultiplier;
            }
            case Difficult.Medium:
            {
                return M_AutoAlignerMultiplier;
            }
            case Difficult.Hard:
            {
                return H_AutoAlignerMultiplier;
            }
            case Difficult.SuperHard:
            {
                return SH_AutoAlignerMultiplier;
            }
            default:
            {
                return 1;
            }
        }
    }

    /// <summary>
    /// Same selection for the opponents' throttle cap.
    /// </summary>
    public float GetEnemyMaxThrottleByDifficult()
    {
        switch (currentDifficult)
        {
            case Difficult.SuperEasy:
            {
                return SE_EnemyMaxThrottle;
            }
            case Difficult.Easy:
            {
                return E_EnemyMaxThrottle;
            }
            case Difficult.Medium:
            {
                return M_EnemyMaxThrottle;
            }
            case Difficult.Hard:
            {
                return H_EnemyMaxThrottle;
            }
            case Difficult.SuperHard:
            {
                return SH_EnemyMaxThrottle;
            }
            default:
            {
                return 1;
            }
        }
    }

    #endregion

    #region GetManager

    /// <summary>
    /// Returns the cached Notificator, or searches this object and its children while the cache is
    /// null. If none is found it logs an error and returns null, so callers that dereference the
    /// result need a Notificator in that hierarchy.
    /// </summary>
    public Notificator getNotificator()
    {
        if (notificator != null)
        {
            return notificator;
        }
        else
        {
            notificator = GetComponentInChildren<Notificator>();
            
            if (notificator != null)
            {
                return notificator;
            }
            else
            {
                Debug.LogError("ERRORE! notificator non trovato");
                return null;
            }
        }
    }
    
    /// <summary>
    /// Searches the loaded scenes for an active Player while none is cached. A destroyed Unity
    /// object compares equal to null, so a new search runs after the cached Player is destroyed.
    /// </summary>
    public Player getPlayer()
    {
        if (player != null)
        {
            return player;
        }
        else
        {
            player = FindObjectOfType<Player>();
            
            if (player != null)
            {
                return player;
            }
            else
            {
                Debug.LogError("ERRORE! player non trovato");
                return null;
            }
        }
    }

    /// <summary>
    /// Caches like getPlayer, but returns null without logging when no RaceManager is found.
    /// </summary>
    public RaceManager getRaceManager()
    {
        if (raceManager != null)
        {
            return raceManager;
        }
        else
        {
            raceManager = FindObjectOfType<RaceManager>();
            
            if (raceManager != null)
            {
                return raceManager;
            }
            else
            {
                return null;
            }
        }
    }
    
    private Player player;
    private RaceManager raceManager;
    #endregion
}
