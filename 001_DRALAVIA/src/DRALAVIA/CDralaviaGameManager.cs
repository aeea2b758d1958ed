/*
 * Extends the engine's game manager with per-level progress tracking, save-slot loading, mana and
 * weapon values, and cheat handling. When a level starts, SetCurrentValue snapshots the coin count
 * and copies the current level's record into a working copy, and the Collect methods then mark
 * items on that copy only. SaveCurrentValues writes the copy back into the shared level records
 * and saves the slot, while ResetValues restores the coin snapshot on a restart. CaptureState and
 * ResetToState let the level-state system store and restore coins, that working copy, the mana
 * upgrade and potions. Level records are found by world-map names of the form season-level, such
 * as "1-1".
 */
namespace DRALAVIA
{
    using MoreMountains.CorgiEngine;
    using MoreMountains.Tools;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;
    using System.Collections.Generic;

    /// <summary>
    /// Also acts as an IStateSerializer, so CDralaviaLevelState can capture and restore its state
    /// once SetCurrentValue has registered it.
    /// </summary>
    public class CDralaviaGameManager : GameManager
        , IStateSerializer
    {
    //------------------------------------------------------------------------
        public CLogic   m_CurrentLogic = null;
        [HideInInspector]
        public string       m_currentWorldMapPoint = "1-1";

        [HideInInspector]
        public bool         m_unlockAllLvl;
        public bool         m_mapUnlocked;
        public bool         m_allHearts;
        public bool         m_potionsUnlocked;
        public bool         m_goldCheat;
        public bool         m_melodieCheat;
        public bool         m_isMenu = false;

        [HideInInspector]
        public bool         m_goToMap = false;
        [HideInInspector]
        public bool         m_goToTitle = false;
        public bool         m_soundLoaded = false;
        [HideInInspector]
        public bool         m_backToHub = false;
        [HideInInspector]
        public bool m_isBolusLvl = false;
        [HideInInspector]
        public string m_openNewLvl = string.Empty;
         

        public bool         m_ShowSplash = true;
        public int          MaxPotionCount = 4;
        public int          MaxArrowCount = 4;
        [HideInInspector]
        public string       m_currentWorldMapPointName = string.Empty;
        /// <summary>
        /// Working copy of the current level's record, filled by SetCurrentValue and cleared by
        /// GotoMap; the Collect and Is methods read and write only this copy.
        /// </summary>
        private CDralaviaLevelInfo   m_TempLevelInfo = null;
        /// <summary>
        /// Coin count at level start, put back by ResetValues.
        /// </summary>
        private int             m_TempCoins = 0;

        /// <summary>
        /// One entry per save slot; OnSaveGameLoaded fills entries by the slot index the loader
        /// reports.
        /// </summary>
        public SaveGameData[] SaveGames = new SaveGameData[4];
        private int m_startMaxHealth = 100;

        private int         m_loadedSlots = 0;
        private System.Action<bool> SlotsLoaded = null;

        public bool         m_SlotsLoaded = false;

    //------------------------------------------------------------------------
        public static CDralaviaGameManager GetInstance()
        {
            // Casts the shared engine singleton, so this is null when the live instance is a plain
            // GameManager.
            return PersistentSingleton<GameManager>.Instance as CDralaviaGameManager;
        }

        public int     StartMaxHealth
        {
            get { return m_startMaxHealth; }
        }

        public float CurMaxMana 
        { 
            // Maps the mana upgrade level to a cap in steps of 50: 0 gives 150, 3 gives 300, and
            // any level outside 0 to 3 gives 0.
            get 
            { 
                float _result = 0;

                switch( CDralaviaGameDataManager.Instance.ManaUpgrade )
	    		{
	    			case 0:
                        _result = 150f;
				    break;
	    			case 1:
                        _result = 200f;
				    break;
	    			case 2:
                        _result = 250f;
				    break;
	    			case 3:
                        _result = 300f;
				    break;
	    		}

                return _result; 
            }
        }

        public int  BayonetDamage
        {
            // Damage values come from static data keyed per upgrade level; any level outside 1 to
            // 3 falls back to the standard key.
            get 
            { 
                int _result = 0;

                switch( CDralaviaGameDataManager.Instance.BayonetUpgrade )
                {
                    case 0:
                        _result = CStaticDataManager.Instance.GetInt("APBayonetStandard");
                    break;
                    case 1:
                        _result = CStaticDataManager.Instance.GetInt("APBayonetUpgrade1");
                    break;
                    case 2:
                        _result = CStaticDataManager.Instance.GetInt("APBayonetUpgrade2");
                    break;
                    case 3:
                        _result = CStaticDataManager.Instance.GetInt("APBayonetUpgrade3");
                    break;
                    default:
                        _result = CStaticDataManager.Instance.GetInt("APBayonetStandard");
                    break;
                }

                return _result;
            }
        }
        
        public CDralaviaLevelInfo GetCurrentLevelInfo
        {
            get { return m_TempLevelInfo; }
        }

//------------------------------------------------------------------------
//------------------------------------------------------------------------
        public void LoadSaveGames()
        {
            // Each slot read passes a new SaveGameData and routes its result to OnSaveGameLoaded,
            // which stores it by slot index.
            for (int i = 0; i < SaveGames.Length; i++)
            {
                SaveGameData _data = new SaveGameData();
                CSaveDataManager.Instance.ReadDataFromSlot("User", i, _data, OnSaveGameLoaded);
            }
            m_SlotsLoaded = true;
        }
        public void ReloadSaveGames()
        {
            ReloadSaveGames(SlotsReload);
        }

        /// <summary>
        /// Clears the slot array and the loaded flag, then reads all four slots again and calls the
        /// given callback with true once the reads have been issued; the parameterless overload
        /// passes SlotsReload, which only raises m_SlotsLoaded.
        /// </summary>
        public void ReloadSaveGames(System.Action<bool> LoadData)
        {
            m_loadedSlots = 0;
            m_SlotsLoaded = false;
            SlotsLoaded = LoadData;
            // A fresh array means a slot whose read reports Error or Obsolete stays null.
            SaveGames = new SaveGameData[4];

            for (int i = 0; i < SaveGames.Length; i++)
            {
                SaveGameData _data = new SaveGameData();
                CSaveDataManager.Instance.ReadDataFromSlot("User", i, _data, OnSaveGameLoaded);
            }

            SlotsLoaded(true);
        }

        private void SlotsReload(bool _result)
        {
            m_SlotsLoaded = true;
        }


        public SaveGameData[] GetSaveGames()
        {
            return SaveGames;
        }

        /// <summary>
        /// Success stores the loaded data (null if it is not a SaveGameData), NotFound stores an
        /// empty SaveGameData, and Error or Obsolete leave the slot untouched.
        /// </summary>
        private void OnSaveGameLoaded(string SaveName, int Slot, LoadDataResult Result, IArchivable Data)
        {
            switch (Result)
            {
                case LoadDataResult.Success:
                    SaveGames[Slot] = Data as SaveGameData;
                    break;
                case LoadDataResult.NotFound:
                    SaveGames[Slot] = new SaveGameData();
                    break;
                case LoadDataResult.Error:
                    break;
                case LoadDataResult.Obsolete:
                    break;
            }
        }

//------------------------------------------------------------------------
//------------------------------------------------------------------------
    protected override void Start()
    {
        // Save slots are read before the base start-up runs.
        LoadSaveGames();
        base.Start();
    }

    public void Update()
    {
    }

//------------------------------------------------------------------------
    public override void Reset()
    {
        base.Reset();


        // The HUD refresh only runs when a GUI manager exists, so a reset outside a level just
        // resets the base state.
        if (CDralaviaGUIManager.GetInstance())
        {
            CDralaviaGUIManager.GetInstance().RefreshHealth();
            CDralaviaGUIManager.GetInstance().RefreshMana();
            CDralaviaGUIManager.GetInstance().RefreshPotion();
        }
    }

        public virtual void AddMagicSeed(int _seedId)
        {
            CDralaviaDebug.Log("AddMagicSeed");
            CollectSeed(_seedId);
        }

        public void AddMana(float _mana)
        {
            // Assumes the player character is a CDralaviaCharacterBehavior. Any other player type
            // makes the cast null, and the next line then throws.
            CDralaviaCharacterBehavior _player = (Player as CDralaviaCharacterBehavior);
            _player.ManaFox += _mana;
        }

        public void SubMana(float _mana)
        {
            CDralaviaCharacterBehavior _player = (Player as CDralaviaCharacterBehavior);
            _player.ManaFox -= _mana;
        }

        public void RefundMana( CDralaviaBow.ArrowType _type )
        {
            // Only boomerang arrows give mana back: their mana cost times the
            // "ManaArrowBlueReduction" factor from static data.
            if ( _type == CDralaviaBow.ArrowType.Boomerang )
            {
                AddMana( CDralaviaBow.GetManaCosts( _type ) * CStaticDataManager.Instance.GetFloat("ManaArrowBlueReduction") );
            }
        }

        /// <summary>
        /// Refuses rather than going negative: with 10 points, subtracting 15 returns false and
        /// leaves Points at 10; otherwise the HUD is refreshed and true is returned.
        /// </summary>
        public virtual bool SubPoints(int pointsToSub)
    {
        if (Points < pointsToSub)
        {
            return false;
        }

        Points -= pointsToSub;

        GUIManager.Instance.RefreshPoints();

        return true;
    }

//------------------------------------------------------------------------
    public void SetCurrentValue()
    {
        // Snapshot used by ResetValues when the level is restarted.
        m_TempCoins     = (int)Points;
        // Copying field by field and element by element keeps item pickups in the working copy
        // from touching the stored record until SaveCurrentValues writes them back.
        m_TempLevelInfo = new CDralaviaLevelInfo();
        CDralaviaLevelInfo newLvlInfo = GetLevelInfo();

        if (newLvlInfo != null)
        { 
            m_TempLevelInfo.LevelName       = newLvlInfo.LevelName;
            for (int i = 0; i < m_TempLevelInfo.CollectedSeeds.Length; i++)
            {
                m_TempLevelInfo.CollectedSeeds[i] = newLvlInfo.CollectedSeeds[i];
            }
            m_TempLevelInfo.HasManaSource   = newLvlInfo.HasManaSource;
            m_TempLevelInfo.ShowInfoBox     = newLvlInfo.ShowInfoBox;
            m_TempLevelInfo.ManaSource      = newLvlInfo.ManaSource;
            m_TempLevelInfo.LevelCompleted  = newLvlInfo.LevelCompleted;
            m_TempLevelInfo.HasGrindStone   = newLvlInfo.HasGrindStone;
            for (int i = 0; i < m_TempLevelInfo.GrindStones.Length; i++)
            {
                m_TempLevelInfo.GrindStones[i] = newLvlInfo.GrindStones[i];
            }
            m_TempLevelInfo.HasBottle       = newLvlInfo.HasBottle;
            m_TempLevelInfo.BottleCollected = newLvlInfo.BottleCollected;            
        }

        if (CDralaviaGUIManager.GetInstance() && CDralaviaGUIManager.GetInstance().PotionUI)
        {
            CDralaviaGUIManager.GetInstance().PotionUI.SetTempPotions();
        }

        // Registers with the level-state system so CaptureState and ResetToState are called for
        // this level.
        CDralaviaLevelState.Instance.RegisterSerializer(this);

    }

        public void SaveCurrentValues()
        {
            CDralaviaLevelInfo _clinfo = GetLevelInfo();
            if (_clinfo != null)
            {
                // Must run before LevelCompleted is set to true below, so the next level is queued
                // to open only on the first completion.
                if (!GetLevelInfo(m_currentWorldMapPoint).LevelCompleted)
                {
                    SetNextOpenLevel(m_currentWorldMapPoint);
                }

                // Writes the working copy's pickups back into the stored record, then marks the
                // level completed under the current map point name.
                for (int i = 0; i < _clinfo.CollectedSeeds.Length; i++)
                {
                    _clinfo.CollectedSeeds[i] = m_TempLevelInfo.CollectedSeeds[i];
                }

                for (int i = 0; i < _clinfo.GrindStones.Length; i++)
                {
                    _clinfo.GrindStones[i] = m_TempLevelInfo.GrindStones[i];
                }

                _clinfo.ManaSource = m_TempLevelInfo.ManaSource;
                _clinfo.BottleCollected = m_TempLevelInfo.BottleCollected;
                _clinfo.LevelName = m_currentWorldMapPoint;
                _clinfo.LevelCompleted = true;

                CDralaviaGUIManager.GetInstance().PotionUI.SaveUsedPotions();
            }
            // Saves the slot even when no level record was found.
            CDralaviaGameDataManager.Instance.SaveDataToCurrentSlot();
        }

        public void ResetValues()
        {
        	// On the HUB screen the coin snapshot is not restored; in any other logic coins return
        	// to the value taken by SetCurrentValue.
        	if (m_CurrentLogic is CDralaviaHUBScreen)
        	{
        		// Do not reset coins because HUB is restarting
            }
            else
            {
                SetPoints(m_TempCoins);
            }
        }

        /// <summary>
        /// Returns the record whose name matches; if none matches, it returns the first record with
        /// a null or empty name after giving it the requested name, or null when there is neither.
        /// </summary>
        public CDralaviaLevelInfo GetLevelInfo(string _worldmapName)
        {
            CDralaviaLevelInfo result = null;
            CDralaviaLevelInfo[] lvlInfos = CDralaviaGameDataManager.Instance.LevelInfos;

            CDralaviaLevelInfo emptyInfo = null;
            for (int i = 0; i < lvlInfos.Length; i++)
            {
                if (lvlInfos[i].LevelName == _worldmapName)
                {
                    result = lvlInfos[i];
                    break;
                }

                if (emptyInfo == null && string.IsNullOrEmpty(lvlInfos[i].LevelName))
                {
                    emptyInfo = lvlInfos[i];
                    emptyInfo.LevelName = _worldmapName;
                }
            }

            return result ?? emptyInfo;
        }

        public void SetInfoBox(Transform _infoBox, string LvlName = "-1")
        {
            // The default "-1" means no level is selected, so the box is hidden.
            if (LvlName == "-1")
            {
                _infoBox.gameObject.SetActive(false);
                return;
            }
            CDralaviaLevelInfo _cinfo = CDralaviaGameManager.GetInstance().GetLevelInfo(LvlName);

            _infoBox.gameObject.SetActive(true);

            // Each counter reads collected over total, such as "3/5" for three seeds; the
            // grindstone count is 0 unless the level has grindstones, and the mana-ore and
            // grindstone rows are shown only when the level has them.
            if (_cinfo != null && _cinfo.ShowInfoBox)
            {
                _infoBox.Find( "SeedIcon" ).GetComponentInChildren<Text>().text = (_cinfo.Seeds) + "/" + "5";
                _infoBox.Find( "ManaOre" ).GetComponentInChildren<Text>().text = (_cinfo.ManaSource ? 1 : 0) + "/" + "1";
                _infoBox.Find("Grindstone").GetComponentInChildren<Text>().text = (_cinfo.HasGrindStone ? _cinfo.InfoGrindStones : 0) + "/" + _cinfo.GrindStones.Length;
                _infoBox.Find("SeedIcon").gameObject.SetActive(true);
                _infoBox.Find("ManaOre").gameObject.SetActive(_cinfo.HasManaSource);
                _infoBox.Find("Grindstone").gameObject.SetActive(_cinfo.HasGrindStone);
                
            }
            else
            {
                _infoBox.gameObject.SetActive(false);
                _infoBox.Find( "SeedIcon" ).gameObject.SetActive(false);
                _infoBox.Find( "ManaOre" ).gameObject.SetActive(false);
                _infoBox.Find( "Grindstone" ).gameObject.SetActive(false);

            }
        }

        /// <summary>
        /// Adds the seeds of the levels named "&lt;season&gt;-1" and "&lt;season&gt;-2" only; for
        /// season "2" these are "2-1" and "2-2", and other levels of that season are not counted.
        /// </summary>
        public int GetCollectedSeedsInSeason(string _seasonID)
        {
            CDralaviaLevelInfo[] lvlInfos = CDralaviaGameDataManager.Instance.LevelInfos;
            int _result = 0;
            for (int i = 0; i < lvlInfos.Length; i++)
            {
                if (lvlInfos[i].LevelName == _seasonID + "-1")
                {
                    _result += lvlInfos[i].Seeds;
                }

                if (lvlInfos[i].LevelName == _seasonID + "-2")
                {
                    _result += lvlInfos[i].Seeds;
                }

            }
            return _result;
        }

        /// <summary>
        /// An unknown level name gives false; a known level can start if it is not yet completed or
        /// if PlantTreelings entry 3 is set.
        /// </summary>
        public bool CanStartBossBonusLvl(string _lvlName)
        {
            CDralaviaLevelInfo[] lvlInfos = CDralaviaGameDataManager.Instance.LevelInfos;
            for (int i = 0; i < lvlInfos.Length; i++)
            {
                if (lvlInfos[i].LevelName == _lvlName)
                {
                    return (!lvlInfos[i].LevelCompleted || CDralaviaGameDataManager.Instance.PlantTreelings[3]);
                }
            }
            return false;
        }

    public CDralaviaLevelInfo GetLevelInfo()
    {
        return GetLevelInfo( m_currentWorldMapPoint );
    }

    /// <summary>
    /// Seed ids run from 1 to 5 and map to array indexes 0 to 4, so id 3 sets CollectedSeeds[2];
    /// ids outside that range, or no working copy, change nothing.
    /// </summary>
    public void CollectSeed( int _id )
    {
    	if(_id < 1 || _id > 5 || m_TempLevelInfo == null )
    		return;
    	if (m_TempLevelInfo != null)
    	{
    		m_TempLevelInfo.CollectedSeeds[ _id - 1 ] = true;
        }

    	if (CDralaviaGUIManager.GetInstance() )
    	{
    		// The three flags passed to ShowInfoBox differ per pickup type: seeds, mana source and
    		// grindstones each set a different one.
    		CDralaviaGUIManager.GetInstance().ShowInfoBox( m_TempLevelInfo, true, false, false );
        }
    }

    /// <summary>
    /// Uses the same 1 to 5 id range as CollectSeed, and returns false for any other id or when no
    /// level is active.
    /// </summary>
    public bool IsSeedCollected( int _id )
    {
    	if (m_TempLevelInfo != null)
    	{
    		if(_id > 0 && _id < 6 )
    		{
    			return m_TempLevelInfo.CollectedSeeds[ _id - 1 ];
    		}
        }

    	return false;
    }
        /// <summary>
        /// Grindstone ids are 0-based and only 0 and 1 are accepted.
        /// </summary>
        public void CollectGrindStone(int _id)
        {
            if (_id < 0 || _id > 1 || m_TempLevelInfo == null)
                return;
            if (m_TempLevelInfo != null)
            {
                m_TempLevelInfo.GrindStones[_id] = true;
            }

            if (CDralaviaGUIManager.GetInstance())
            {
                CDralaviaGUIManager.GetInstance().ShowInfoBox(m_TempLevelInfo, false, false, true);
            }
        }

        public bool IsGrindStoneCollected(int _id)
        {
            if (m_TempLevelInfo != null)
            {
                if (_id >= 0 && _id < 2)
                {
                    return m_TempLevelInfo.GrindStones[_id];
                }
            }

            return false;
        }

        public bool IsBottleCollected()
        {
            if (m_TempLevelInfo != null)
            {
                return m_TempLevelInfo.BottleCollected;
            }

            return false;
        }

        /// <summary>
        /// Unlike the seed and grindstone pickups, this call uses PotionUI without first checking
        /// that a GUI manager exists.
        /// </summary>
        public void CollectBottle()
        {
            if (m_TempLevelInfo != null)
            {
                m_TempLevelInfo.BottleCollected = true;
                CDralaviaGUIManager.GetInstance().PotionUI.RefreshVis();
            }
        }

        public bool IsManaSourceCollected()
        {
            if (m_TempLevelInfo != null)
            {
                return m_TempLevelInfo.ManaSource;
            }

            return false;
        }

        public void CollectManaSource()
        {
            if (m_TempLevelInfo != null)
            {
                m_TempLevelInfo.ManaSource = true;

                if (CDralaviaGUIManager.GetInstance())
                {
                    CDralaviaGUIManager.GetInstance().ShowInfoBox(m_TempLevelInfo, false, true, false);
                }
            }
        }

    /// <summary>
    /// Clearing the working copy makes the Collect methods do nothing and the Is methods return
    /// false until SetCurrentValue runs again.
    /// </summary>
    public void GotoMap()
    {
    	m_goToMap = true;
    	m_TempLevelInfo = null;
    	CLogicManager.Instance.AddLogic<CDralaviaLoadingScene>();
    }

    /// <summary>
    /// Returns null when the GUI manager, the data manager or the potion array is missing;
    /// otherwise the level info is copied through its constructor and the potion array is cloned,
    /// so the stored state keeps its values if the live ones change later.
    /// </summary>
    public CDralaviaObjectState CaptureState()
    {
        if ((CDralaviaGUIManager.GetInstance() == null) || (CDralaviaGameDataManager.Instance == null))
        { 
            return null;
        }
        CDralaviaUIPotion potionUI = CDralaviaGUIManager.GetInstance().PotionUI;

        EPotionType[] saveState = potionUI.PlayerPotions;

        if (saveState == null)
        {
            return null;
        }

        CSerializedGameManager _gameManager = new CSerializedGameManager()
        {
            Coins = this.Points,
            LevelInfo = new CDralaviaLevelInfo(m_TempLevelInfo),
            ManaUpgrade = CDralaviaGameDataManager.Instance.ManaUpgrade,
            Potions = (EPotionType[])saveState.Clone()
        };

        return _gameManager;
    }
    
    /// <summary>
    /// Restores coins, a new copy of the saved level info, the mana upgrade and the potions, then
    /// refreshes the upgrade bar and mana display.
    /// </summary>
    public void ResetToState(CDralaviaObjectState State)
    {
        CSerializedGameManager _state = (State as CSerializedGameManager);

        SetPoints(_state.Coins);
        m_TempLevelInfo = new CDralaviaLevelInfo(_state.LevelInfo);
        CDralaviaGameDataManager.Instance.ManaUpgrade = _state.ManaUpgrade;
        // Potions are copied into the existing PlayerPotions array rather than replacing it, so
        // that array must be at least as long as the saved one.
        _state.Potions.CopyTo(CDralaviaGUIManager.GetInstance().PotionUI.PlayerPotions, 0);

        CDralaviaUpgradeSeasonbar.Instance.SetUpgradeBar();
        CDralaviaGUIManager.GetInstance().RefreshMana();

        // The potion display is not refreshed while InputManager's m_witchFigth flag is set.
        if (!InputManager.Instance.m_witchFigth)
        {
            CDralaviaGUIManager.GetInstance().PotionUI.RefreshVis();
        }
    }

        /// <summary>
        /// One-shot check: returns true only for the queued level and clears the queue, so the next
        /// call returns false.
        /// </summary>
        public bool OpenAnimCurrentLvl(string _currentLvl)
        {
            if (_currentLvl == m_openNewLvl)
            {
                m_openNewLvl = string.Empty;
                return true;
            }
            return false;
        }


        /// <summary>
        /// Levels 1 to 3 of seasons 1 to 4 queue the following level, so "2-3" queues "2-4"; any
        /// other name, including a fourth level, leaves m_openNewLvl unchanged.
        /// </summary>
        void  SetNextOpenLevel(string _currentWorldMapPointName)
        {
            switch (_currentWorldMapPointName)
            {
                case "1-1":
                    m_openNewLvl = "1-2";
                    break;
                case "1-2":
                    m_openNewLvl = "1-3";
                    break;
                case "1-3":
                    m_openNewLvl = "1-4";
                    break;
                case "2-1":
                    m_openNewLvl = "2-2";
                    break;
                case "2-2":
                    m_openNewLvl = "2-3";
                    break;
                case "2-3":
                    m_openNewLvl = "2-4";
                    break;
                case "3-1":
                    m_openNewLvl = "3-2";
                    break;
                case "3-2":
                    m_openNewLvl = "3-3";
                    break;
                case "3-3":
                    m_openNewLvl = "3-4";
                    break;
                case "4-1":
                    m_openNewLvl = "4-2";
                    break;
                case "4-2":
                    m_openNewLvl = "4-3";
                    break;
                case "4-3":
                    m_openNewLvl = "4-4";
                    break;
            }
        }

                /// <summary>
                /// Each cheat flag is cleared as it is applied, so a cheat acts only once per
                /// setting, and the slot is saved a single time if any of them acted.
                /// </summary>
                public void CheckCheats()
        {
            bool saveData = false;
            if (GetInstance().m_goldCheat == true)
            {
                GetInstance().m_goldCheat = false;
                GetInstance().SetPoints(99999);
                saveData = true;
            }
            if (GetInstance().m_mapUnlocked == true)
            {
                GetInstance().m_mapUnlocked = false;
                // Turns the map-unlock cheat into the m_unlockAllLvl flag rather than changing
                // level records.
                GetInstance().m_unlockAllLvl = true;
                saveData = true;
            }
            if (GetInstance().m_allHearts == true)
            {
                GetInstance().m_allHearts = false;
                // Sets HeartUpgrade to 5 for the all-hearts cheat.
                CDralaviaGameDataManager.Instance.HeartUpgrade = 5;
                saveData = true;
            }
            if (GetInstance().m_potionsUnlocked == true)
            {
                GetInstance().m_potionsUnlocked = false;
                CDralaviaGameDataManager.Instance.UnlockPotion = true;
                saveData = true;
            }

            if (saveData)
            {
                CDralaviaGameDataManager.Instance.SaveDataToCurrentSlot();

            }
        }

        public void callControllerApplet()
    {
        }

    private void OnDeviceDetached()
    {
    }

    private void UpdateControllerConfigurations(bool mustShowApplet)
    {
    }

    private void InitializeNpad()
    {
    }

    private void ShowControllerApplet()
    {
    }

    private void InitializeVibration()
    {
    }

    public void VibrationUpdate(float _value)
    {
        }

        public void OnApplicationQuit()
        {
            ApplicationQuit();
        }

        public void ApplicationQuit()
        {
            // The master manager is notified first; outside the editor the application is then
            // quit and the current process is killed.
            CDralaviaMasterManager.Instance.OnApplicationQuit();
            if (!CDralaviaAppInfo.IsInEditor())
            {
                CUnityUtils.ApplicationQuit();
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
        }
    }

    public class SeasonChangeEvent : UnityEvent<bool>
    {
    }
}
