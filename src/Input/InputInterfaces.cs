/*
 * Contracts for a stack of control schemes and for a scheme that updates and calibrates, returning
 * a ControlScheme.
 */
using ArcadeTowerDefense.Input;

namespace ArcadeTowerDefense.Input
{
    public interface IControlSchemeManager
    {
        void Pop();
        void Push(IControlScheme scheme);
    }

    public interface IControlScheme
    {
        void Update();
        ControlScheme Calibrate();
    }
}
