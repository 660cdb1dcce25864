/*
 * Contract for registering and unregistering turrets with an audio component, plus CycleAudio.
 */
using ArcadeTowerDefense.Entities;

namespace ArcadeTowerDefense.Audio
{
    public interface IAudioDirector
    {
        void RegisterTurret(Turret t);
        void UnregisterTurret(Turret t);
        void CycleAudio();
    }
}
