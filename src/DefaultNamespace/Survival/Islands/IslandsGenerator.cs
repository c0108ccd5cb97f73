/*
 * Owns the list of island managers and keeps their models saved under ISLANDS_SAVE_KEY. The
 * constructor first subscribes to tutorial, quest, pause and timer signals. It then loads saved
 * islands for returning players and creates the starting set if none exist after the tutorial. If
 * islands are present, it resumes a saved swim. Islands made locked get a game timer, and the
 * timer's end unlocks them. Tutorial quests create, start or remove the tutorial island.
 */
using System;
using System.Collections.Generic;
using Acme.Cloud.DataService.Interfaces;
using DefaultNamespace.Survival.Islands.Data;
using ModestTree;
using Quests;
using Quests.Signals;
using Statistics.Signals;
using Survival.Components;
using Survival.Controllers;
using Survival.Signals;
using UnityEngine;
using Index = DefaultNamespace.Survival.Islands.Data.Index;

namespace DefaultNamespace.Survival.Islands
{
public class IslandsGenerator
{  
    public static string ISLANDS_SAVE_KEY = "islands.save.copy";
    private const int TIME_ENABLE_ISLAND = 3600;//Пока в секундах.
    /// <summary>
    /// Number of islands created in archipelago 1 by CreateStartIslands.
    /// </summary>
    public int NumberStartIslands = 3;
    readonly IslandsFabric _fabric;
    readonly IDataService _dataService;
    readonly Pause _pause;
    readonly GameTimer _gameTimer;
    private readonly PlayerManager _player;
    private readonly TutorialQuestStart _tutorialStart;
    private readonly StatisticsInc _statisticsInc;
    private readonly MovementController _movement;
    private readonly QuestSignals _questSignals;
    private readonly TutorialManager _tutorialManager;
    private readonly EndGameTimer _endGameTimer;
    private readonly IslandSwimSaver _swimSaver;
    /// <summary>
    /// Set once the return-to-raft tutorial quest is done. From then on, tutorial islands are no
    /// longer created.
    /// </summary>
    bool _stopCreateTutorialIslands;
    
    /// <summary>
    /// Indexed by archipelago number. Each slot holds the highest island number issued or loaded.
    /// </summary>
    int[] _lastIsland = new int[3];//Для того что бы посчитать ID следующих островов

    [Serializable]
    public class IslandModels
    {
        public List<IslandModel> Models = new List<IslandModel>();
    }

    List<IslandManager> _islandManagers = new List<IslandManager>();

    public IslandsGenerator(IslandsFabric fabric, IDataService dataService, Pause pause, GameTimer gameTimer, PlayerManager player, TutorialQuestStart tutorialStart, StatisticsInc statisticsInc, MovementController movement, TutorialManager tutorialManager, QuestSignals questSignals, EndGameTimer endGameTimer, IslandSwimSaver swimSaver) {
        _fabric = fabric;
        _dataService = dataService;
        _pause = pause;
        _gameTimer = gameTimer;
        _player = player;
        _tutorialStart = tutorialStart;
        _statisticsInc = statisticsInc;
        _movement = movement;
        _questSignals = questSignals;
        _tutorialManager = tutorialManager;
        _endGameTimer = endGameTimer;
        _swimSaver = swimSaver;
        
        // Listeners are attached before loading, so later signals can reach islands created below.
        _tutorialStart.Listen(OnQuestStart);
        _questSignals.Done.Listen(OnQuestDone);
        _pause.Listen(OnPause);
        _endGameTimer.Listen(OnEndWaitingTimer);
        
        if (!_player.IsNewPlayer)
        {
            Load();
        }

        // Load runs first so saved islands stop the starting set from being recreated.
        if (_islandManagers.IsEmpty() && _tutorialManager.TutorDone())
        {
            CreateStartIslands();
        }

        if (!_islandManagers.IsEmpty())
        {
            // CheckSwimToIsland depends on _loadedIds, which Load fills.
            CheckSwimToIsland();
        }
    }

    public List<IslandManager> IslandManagers
    {
        get { return _islandManagers; }
        set { _islandManagers = value; }
    }

    private void OnEndWaitingTimer(int timerId)
    {
        var manager = IslandManagers.Find(m => m.GetModel().TimerId == timerId);
        if (manager == null)
        {
            return;
        }

        var model = manager.GetModel();
        Debug.Log("timerEND id = "+timerId);
        // Zeroing TimerId leaves the island without a timer, so the id cannot match it again.
        model.TimerId = 0;
        manager.SetAvailable(true);
        Save();
    }

    private void DestroyAllIslands()
    {
        foreach (var manager in _islandManagers)
        {
            manager.DestroyIsland();
        }
        // An empty list is saved, which wipes the stored islands.
        _islandManagers.Clear();
        Save();
    }

    private void CreateStartIslands()
    {
        // With the default of 3, this yields islands 1.1 to 1.3 plus one island in archipelago 2.
        // All are available, and they are saved once at the end.
        DestroyAllIslands();
        for (int i = 0; i < NumberStartIslands; i++)
        {
            CreateIsland(1, true);
        }
        CreateIsland(2, true);
        Save();
    }
    
    private void CreateTutorialIslands()
    {
        if (!_stopCreateTutorialIslands)
        {
            var manager = _fabric.CreateTutorialIsland();
            _islandManagers.Add(manager);
        }
        // Saves even when no tutorial island was created.
        Save();
    }
    
    public void CreateIsland(int archipelago, bool available)
    {
        // The counter is incremented first, so an archipelago's first island gets number 1.
        _lastIsland[archipelago]++;
        var index = new Index(archipelago, _lastIsland[archipelago]);
        _islandManagers.Add( _fabric.CreateIsland(index, available));
        if (!available)
        {
            var timer = _gameTimer.Start(TIME_ENABLE_ISLAND);
            // The manager that was just added is last in the list. Its model keeps the timer id so
            // OnEndWaitingTimer can find it.
            _islandManagers[_islandManagers.Count-1].GetModel().TimerId = timer;
        }
    }

    /// <summary>
    /// Returns false when nothing is saved. Otherwise it returns whether any island manager exists
    /// after loading.
    /// </summary>
    public bool Load()
    {
        if (!_dataService.Has(ISLANDS_SAVE_KEY))
        {
            return false;
        }
      
        var islandModels = _dataService.GetObject<IslandModels>(ISLANDS_SAVE_KEY);
        _loadedIds = new List<string>();
        var consoleString = "Load Islands Numbers!!! [archipelagoNumber.islandNumber.timerId]\n";
        foreach (var model in islandModels.Models)
        {
            if (model == null)
            {
                throw new Exception("[IslandGenerator] in Load() null model");
            }
            var index = model.Index;
            // Raises the per-archipelago counter so islands created later get numbers above every
            // saved one.
            if (_lastIsland[index.Arcipelago] < index.Island)
            {
                _lastIsland[index.Arcipelago] = index.Island;
            }
            if (index.IsTutorial())
            {
                // Not CreateTutorialIslands: its Save would store the list only partly loaded.
                if (!_stopCreateTutorialIslands)
                    _islandManagers.Add(_fabric.CreateTutorialIsland());
            }
            else
            {
                var containers = model.Containers;
                // Containers are regenerated when the list is null, empty, or holds any null
                // container.
                var isNullContainers = containers == null || containers.Count == 0;
                
                if (containers == null)
                {
                    Debug.LogErrorFormat("[IslandGenerator] Null Containers in model {0}\nisland type = {1}" , 
                        model.Index.GetUid(), 
                        model.IslandType.ToString());
                }
                else if (containers.Count == 0)
                {
                    Debug.LogErrorFormat("[IslandGenerator] Containers Count = 0 in model {0}\nisland type = {1}" , 
                        model.Index.GetUid(), 
                        model.IslandType.ToString());
                }
                else
                {
                    var nullContainers = containers.FindAll(x => x.Container==null);
                    var nullCount = nullContainers.Count;
                    if (nullCount>0)
                    {
                        isNullContainers = true;
                        Debug.LogErrorFormat("[IslandGenerator] Null Containers Count = {0} in model {1}\nisland type = {2}" , 
                            nullCount,
                            model.Index.GetUid(), 
                            model.IslandType.ToString());
                    }
                }
                
                if (isNullContainers)
                {
                    model.Containers = _fabric.CreateRandomContainers(model.IslandType);
                    Debug.LogErrorFormat("[IslandGenerator] Create new containers on island {0}\nisland type = {2}\nnew containers count = {1}" , 
                        model.Index.GetUid(), 
                        model.Containers.Count, 
                        model.IslandType);
                }
                
                // Only non-tutorial islands are recorded here. CheckSwimToIsland uses these ids.
                _loadedIds.Add(model.id);
                _islandManagers.Add( _fabric.CreateFromModel(model));
            }
            consoleString += $" {index.GetUid()}.{model.TimerId}";
        }
        Debug.Log(consoleString);
        return !_islandManagers.IsEmpty();
    }

    private void OnQuestDone(string name)
    {
        Debug.Log("Quest done="+name);
        // Once the return-to-raft quest is done, no more tutorial islands are created.
        if (name == "Tutorial38_ReturnToRaft")
        {
            _stopCreateTutorialIslands = true;
        }

        if (name == _tutorialManager.EndTutorialQuestName)
        {
            CreateStartIslands();
        }
    }

    private void OnQuestStart(string name)
    {
        if (name == "Tutorial35_NewIsland" || name == "Tutorial36_IslandZombie" || name == "Tutorial37_FindBoxes")
        {
            if (_islandManagers.IsEmpty())
            {
                CreateTutorialIslands();
            }
        }

        if (name.Equals("Tutorial38_ReturnToRaft") && !_islandManagers.IsEmpty())
        {
            // The boat marker goes on the first island; after a restart mid-tutorial there may be none.
            _islandManagers[0].CreateBoatMarker();
        }

        if (name == _tutorialManager.EndTutorialQuestName && !_islandManagers.IsEmpty())
        {
            DestroyAllIslands();
        }
        
        // Only the four tutorial island quests go past this point.
        if (name != "Tutorial35_NewIsland" && name != "Tutorial36_IslandZombie" && name != "Tutorial37_FindBoxes" && name != "Tutorial38_ReturnToRaft")
            return;
        
        if (name == "Tutorial35_NewIsland" || name == "Tutorial33")
        {
            return;
        }

        // The rest runs only while the player is within 100 units of the origin.
        if (_movement.GetPosition().magnitude > 100)
        {
            return;
        }
        if (name == "Tutorial38_ReturnToRaft")
        {
            _statisticsInc.Fire("click.return.raft");
            if (_islandManagers.Count > 0)
            {
                // The island is destroyed and the list is saved.
                _islandManagers[0].DestroyIsland();
                Save();
            }
        }
        else
        {
            if (_islandManagers.Count > 0)
            {
                // The Tutorial36 and Tutorial37 quests start the first island's scene.
                StartIsland(0);
            }
        }
    }

    public void Save()
    {
        // Stores every manager's model in list order and then flushes the data service.
        var islandModels = new IslandModels();
        var consoleString = "Save Islands Numbers !!!\n";
        foreach (var manager in _islandManagers)
        {
            consoleString += $" {manager.GetModel().Index.GetUid()}.{manager.GetModel().TimerId}";
            islandModels.Models.Add(manager.GetModel());
        }
        Debug.Log(consoleString+"\n[archipelagoNumber.islandNumber.timerId]");
        _dataService.SetObject(ISLANDS_SAVE_KEY, islandModels);
        _dataService.Save();
    }

    /// <summary>
    /// Saves only when the game pauses, not when it resumes.
    /// </summary>
    private void OnPause(bool isPause)
    {
        if (isPause)
        {
            Save();
        }
    }

    /// <summary>
    /// Если выход из игры был на остров, то этот остров и следует создать. сразу, плывущим
    /// </summary>
    private void CheckSwimToIsland()
    {
        if (_loadedIds == null)
        {
            return;
        }
        
        for (int i = 0; i < _loadedIds.Count; i++)
        {
            // Tutorial islands have no entry in _loadedIds, so the manager is found by its id.
            var manager = _islandManagers.Find(m => m.GetModel().id == _loadedIds[i]);
            // Only the first loaded island that matches the saved swim is resumed.
            if (_swimSaver.IsSwim(_loadedIds[i]) && manager != null)
            {
                // The remaining distance is computed from the boat speed and the time since the
                // swim was saved.
                manager.GetModel().Distance = _swimSaver.GetRemainingDistance();
                manager.StartMovingToIsland();
                return;
            }
        }
    }
    
    private void StartIsland(int index)
    {
        if (index < 0 || index >= _islandManagers.Count)
        {
            return;
        }
        // All island markers are hidden before the chosen island's scene starts.
        ShowMarkers(false);
        _islandManagers[index].StartScene();
    }

    public void ShowMarkers(bool show)
    {
        foreach (var manager in _islandManagers)
        {
            manager.ShowMarker(show);
        }
    }

   
    /// <summary>
    /// Stays null until Load reads a save, and new players skip Load. While it is null,
    /// CheckSwimToIsland returns at once.
    /// </summary>
    private List<string> _loadedIds;


}
}
