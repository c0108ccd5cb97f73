using Zenject;

namespace Survival.Signals
{
    /// <summary>
    /// Fired with the id of a GameTimer timer whose time has come.
    /// </summary>
    public class EndGameTimer : Signal<int, EndGameTimer>
    {
    }
}
