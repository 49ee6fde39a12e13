namespace Oblerio
{
    /// <summary>
    /// What a hit came from. It is sent over the network as an int.
    /// </summary>
    public enum HitSourceType
    {
        PlayerShoot,
        Gun = PlayerShoot,
        Melee,
    }
}
