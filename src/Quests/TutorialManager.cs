using System;
using Acme.Cloud.DataService.Interfaces;
using Quests.Signals;
using Survival.Signals;

namespace Quests
{
    /// <summary>
    /// Keeps the tutorial's state; the end quest's Done saves it as done and fires TutorialDone.
    /// </summary>
    public class TutorialManager
    {
        private const string SAVE_KEY = "tutorial.save";
        public readonly string EndTutorialQuestName = "Tutorial39_End";

        private readonly IDataService _dataService;
        private readonly TutorialDone _tutorialDone;

        [Serializable]
        public class TutorialJson
        {
            public bool IsTutorialDone;
        }

        public TutorialManager(IDataService dataService, QuestSignals questSignals, TutorialDone tutorialDone)
        {
            _dataService = dataService;
            _tutorialDone = tutorialDone;
            questSignals.Done.Listen(OnQuestDone);
        }

        /// <summary>
        /// The saved tutorial state, null when none is saved.
        /// </summary>
        public TutorialJson GetJson() => _dataService.Has(SAVE_KEY) ? _dataService.GetObject<TutorialJson>(SAVE_KEY) : null;

        public bool TutorDone() => GetJson()?.IsTutorialDone == true;

        private void OnQuestDone(string name)
        {
            if (name != EndTutorialQuestName) return;

            _dataService.SetObject(SAVE_KEY, new TutorialJson {IsTutorialDone = true});
            _dataService.Save();
            _tutorialDone.Fire();
        }
    }
}
