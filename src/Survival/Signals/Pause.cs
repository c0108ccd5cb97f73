/*
 * Zenject signal carrying the engine's pause flag, fired by GameInstaller.
 */
using Zenject;

namespace Survival.Signals
{
    public class Pause : Signal<bool, Pause>
    {
    }
}
