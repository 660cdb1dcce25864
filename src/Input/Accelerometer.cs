/*
 * Declares an accelerometer class that has only an empty constructor.
 */
namespace ArcadeTowerDefense.Input
{
    public class Accelerometer
    {
        public Accelerometer()
        {
        }
    }
}
