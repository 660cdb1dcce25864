/*
 * Contract for a stack of Menu objects with push, pop, cursor movement and activation.
 */
namespace ArcadeTowerDefense
{
    public interface IMenuManager
    {
        void Activate();
        void MoveUp();
        void MoveDown();
        void Push(Menu m);
        Menu Pop();
    }
}
