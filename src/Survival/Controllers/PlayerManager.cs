/*
 * Decides once, when built, whether the player is new by the launched key being absent, then sets
 * and saves that key for later launches.
 */
using Acme.Cloud.DataService.Interfaces;

namespace Survival.Controllers
{
    public class PlayerManager
    {
        private const string LAUNCHED_KEY = "player.launched";

        /// <summary>
        /// True on the first launch only.
        /// </summary>
        public bool IsNewPlayer { get; }

        public PlayerManager(IDataService dataService)
        {
            IsNewPlayer = !dataService.Has(LAUNCHED_KEY);
            dataService.SetBool(LAUNCHED_KEY, true);
            dataService.Save();
        }
    }
}
