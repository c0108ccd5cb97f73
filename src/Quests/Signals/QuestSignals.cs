using Zenject;

namespace Quests.Signals
{
    /// <summary>
    /// Signals of the quest system, which is not part of this program: its callers fire them.
    /// </summary>
    public class QuestSignals
    {
        public readonly QuestDone Done = new QuestDone();

        public class QuestDone : Signal<string, QuestDone>
        {
        }
    }
}
