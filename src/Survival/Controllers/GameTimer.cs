/*
 * Real-time timers, stored as UTC end ticks under one data-service key. Start hands out the next
 * id and saves. Zenject's Tick, each frame, removes every timer whose end has passed, saves, then
 * fires EndGameTimer with its id. End times are absolute, so a timer that ran out while the game
 * was closed fires on the first Tick after loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Cloud.DataService.Interfaces;
using Survival.Signals;
using Zenject;

namespace Survival.Controllers
{
    /// <summary>
    /// Timers in real time, kept in the data service so that a saved timer id still ends after a
    /// restart. Ids start from 1; 0 means no timer.
    /// </summary>
    public class GameTimer : ITickable
    {
        private const string SAVE_KEY = "game.timers";
        private readonly IDataService _dataService;
        private readonly EndGameTimer _endGameTimer;
        private readonly Timers _timers;

        public class Timers
        {
            public int LastId;
            public Dictionary<int, long> EndTicks = new Dictionary<int, long>();
        }

        public GameTimer(IDataService dataService, EndGameTimer endGameTimer)
        {
            _dataService = dataService;
            _endGameTimer = endGameTimer;
            _timers = _dataService.Has(SAVE_KEY) ? _dataService.GetObject<Timers>(SAVE_KEY) : new Timers();
        }

        public int Start(int seconds)
        {
            var id = ++_timers.LastId;
            _timers.EndTicks[id] = DateTime.UtcNow.AddSeconds(seconds).Ticks;
            Save();
            return id;
        }

        public void Tick()
        {
            var now = DateTime.UtcNow.Ticks;
            // The due ids are copied with ToList first, because removing from the dictionary while
            // enumerating it would throw.
            foreach (var id in _timers.EndTicks.Where(t => t.Value <= now).Select(t => t.Key).ToList())
            {
                _timers.EndTicks.Remove(id);
                Save();
                _endGameTimer.Fire(id);
            }
        }

        private void Save()
        {
            _dataService.SetObject(SAVE_KEY, _timers);
            _dataService.Save();
        }
    }
}
