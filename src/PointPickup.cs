namespace Oblerio
{
    /// <summary>
    /// A point to collect; PlayerPickuper gives the player 3 health for it.
    /// </summary>
    public class PointPickup : BasePickup
    {
    }
}
