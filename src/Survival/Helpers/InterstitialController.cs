/*
 * Decides when the "backpack" interstitial is shown, using a show counter persisted in the data
 * service. It also reads the tutorial state at construction and listens for the tutorial-done
 * signal.
 */
using Acme.Cloud.DataService.Interfaces;
using DefaultNamespace;
using Quests;
using Statistics;
using Statistics.Signals;
using Survival.Controllers;
using Survival.Signals;
using UnityEngine;

namespace Survival.Helpers
{
    public class InterstitialController
    {
        private const float TIME_TO_NEXT_ADV = 180;
        private const int STEPS_TO_NEXT_ADV = 3;

        private readonly TutorialDone _tutorialDone;
        private readonly PlayerManager _playerManager;
        private readonly AdvertiseShow _advertise;
        private readonly StatisticsManager _statistics;
        private readonly TutorialManager _tutorialManager;

        private readonly IDataService _dataService;
        private readonly StatisticsInc _statisticsInc;
        private bool _tutorDone;

        private float _time;
        private int _step;
        private int _showCount;
        private int _currentStartGame = 0;

        public InterstitialController(TutorialDone tutorialDone, PlayerManager playerManager, AdvertiseShow advertise,
            StatisticsManager statistics, IDataService dataService, TutorialManager tutorialManager, StatisticsInc statisticsInc)
        {
            _tutorialDone = tutorialDone;
            _playerManager = playerManager;
            _advertise = advertise;
            _statistics = statistics;
            _dataService = dataService;
            _statisticsInc = statisticsInc;
            _tutorialManager = tutorialManager;

            if(_tutorialManager.GetJson() != null)
                _tutorDone = _tutorialManager.GetJson().IsTutorialDone;
            else
                _tutorDone = false;

            _tutorialDone.Listen(OnTutorDone);
            InitParameters();
            _time = 0;
        }

        /// <summary>
        /// Nothing happens until the statistics record at least one game start. The stored counter
        /// then counts calls: the first call moves it to 1, the second to 2 and shows the ad, and
        /// the third to 3. From then on every call returns at the check above, so the ad is shown
        /// at most once across sessions.
        /// </summary>
        public void Show()
        {
            Debug.Log("I want to show interstitial, can I do it?");
            var gameStart = (int) _statistics.GetEntry("player.gameStart").Total;
            if (gameStart <= 0)
                return;

            // The counter comes from storage whenever it exists, so increments survive restarts.
            if (_dataService.Has("show.count.interstitial"))
                _showCount = _dataService.GetInt("show.count.interstitial");

            if (_showCount > 2) return;

            _showCount++;
            _dataService.SetInt("show.count.interstitial", _showCount);
            if (_showCount != 2) return;

            // The statistics increment fires only on the call that shows the ad, not on every
            // counted call.
            _statisticsInc.Fire("interstitial.show");

            Debug.Log("Yes, you can!");

            _advertise.ShowInterstitial("backpack");
        }

        /// <summary>
        /// Sets the next allowed time to the current game time plus 180 seconds.
        /// </summary>
        private void InitParameters()
        {
            _time = Time.time + TIME_TO_NEXT_ADV;
            _step = 0;
        }

        private void OnTutorDone()
        {
            _tutorDone = true;
        }
    }
}
