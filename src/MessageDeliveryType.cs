/*
 * Ways a message can be delivered, with Unknown as the zero default.
 */
namespace ArcadeTowerDefense
{
    public enum MessageDeliveryType
    {
        Unknown,
        Notification,
        BlockingGameMessage
    }
}
