/*
 * Keeps an in-memory counter for each statistic name. The constructor subscribes to StatisticsInc.
 * Zenject's Initialize then fires player.gameStart once the container is ready, so that name
 * reaches at least 1.
 */
using System.Collections.Generic;
using Statistics.Signals;
using Zenject;

namespace Statistics
{
    /// <summary>
    /// Counts each StatisticsInc by name; the game's start is counted as player.gameStart.
    /// </summary>
    public class StatisticsManager : IInitializable
    {
        private readonly StatisticsInc _statisticsInc;
        private readonly Dictionary<string, Entry> _entries = new Dictionary<string, Entry>();

        public class Entry
        {
            public long Total;
        }

        public StatisticsManager(StatisticsInc statisticsInc)
        {
            _statisticsInc = statisticsInc;
            _statisticsInc.Listen(name => GetEntry(name).Total++);
        }

        public void Initialize()
        {
            _statisticsInc.Fire("player.gameStart");
        }

        /// <summary>
        /// Creates a zero entry for an unseen name, so reading a statistic also registers it.
        /// </summary>
        public Entry GetEntry(string name)
        {
            if (!_entries.TryGetValue(name, out var entry))
                _entries[name] = entry = new Entry();
            return entry;
        }
    }
}
