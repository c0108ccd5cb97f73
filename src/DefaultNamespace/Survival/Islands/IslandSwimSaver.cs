/*
 * Stores one pending swim toward an island: the island id, the time the swim was saved, and the
 * distance left. The entry is read from the data service only when the object is built, so IsSwim
 * and GetRemainingDistance reflect that stored entry. The remaining distance is what was left when
 * saved, minus how far the boat travels at its current speed in the time since.
 */
using System;
using Acme.Cloud.DataService.Interfaces;
using UnityEngine;
using DefaultNamespace.Survival.Islands.View;

namespace DefaultNamespace.Survival.Islands
{
public class IslandSwimSaver
{
    [Serializable]
    public class SaveSwimEntry
    {
        public string IslandId;
        public long ExitFromGameTime;
        public float DistanceRemaining;

        /// <summary>
        /// Ticks are DateTime ticks of local time, 10,000,000 per second.
        /// </summary>
        public SaveSwimEntry (string islandId, long exitFromGameTime, float distanceRemaining)
        {
            IslandId = islandId;
            ExitFromGameTime = exitFromGameTime;
            DistanceRemaining = distanceRemaining;
        }
    }

    private const string SAVE_KEY = "swim.to.island";
    private readonly IDataService _dataService;
    private readonly Boat _boat;
    private SaveSwimEntry _entry;
    
    public IslandSwimSaver(IDataService dataService, Boat boat)
    {
        _dataService = dataService;
        _boat = boat;
        Load();
    }

    public void Save(string islandId, float distance)
    {
        // Stores the current local time so GetRemainingDistance can measure how long the game was
        // closed.
        var objToSave = new SaveSwimEntry(islandId, DateTime.Now.Ticks, distance);
        _dataService.SetObject(SAVE_KEY, objToSave);
        _dataService.Save();
        Debug.Log("Save swim " +islandId+ ", " + distance);
    }

    private void Load()
    {
        _entry = null;
        if (_dataService.Has(SAVE_KEY))
        {
            _entry = _dataService.GetObject<SaveSwimEntry>(SAVE_KEY);
        }
    }

    public void Delete()
    {
        if(_dataService.Has ( SAVE_KEY ) )
        {
            _dataService.Delete ( SAVE_KEY );
        }
        _entry = null;
    }

    public bool IsSwim(string id)
    {
        return _entry != null && _entry.IslandId == id;
    }

    public float GetRemainingDistance()
    {
        if (_entry == null)
        {
            // -1 marks that no swim entry was loaded.
            return -1;
        }

        var ticksFromExit = DateTime.Now.Ticks - _entry.ExitFromGameTime;
        if (ticksFromExit < 0)
        {
            // A save time later than now (the clock moved back) gives 0 rather than a growing
            // distance.
            return 0;
        }

        // Integer division keeps whole seconds only. Example: 500 left, 30 s elapsed, speed 5
        // gives 500 - 150 = 350, and the result never goes below 0.
        var timeFromExit = ticksFromExit / TimeSpan.TicksPerSecond;
        var res = _entry.DistanceRemaining - timeFromExit * _boat.Speed;
        return res < 0 ? 0 : res;
    }
}
}
