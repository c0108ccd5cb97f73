/*
 * Zenject signal carrying one string argument to its listeners.
 */
using Zenject;

namespace Quests.Signals
{
    public class TutorialQuestStart : Signal<string, TutorialQuestStart>
    {
    }
}
