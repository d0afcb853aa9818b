/*
 * Where data is read from: ReadCacheOrNetwork (0) or ReadNetworkOnly (1).
 */
namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork = 0,
        ReadNetworkOnly =1
    }
}
