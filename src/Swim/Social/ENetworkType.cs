/*
 * Integer constants identifying social network types, with None as 0. Being const, their values
 * are compiled into the code that uses them.
 */
namespace Swim.Social
{
    public class ENetworkType
    {
        public const int None = 0;
        public const int Facebook = 1;
        public const int GameCenter = 2;
        public const int GooglePlay = 3;
        public const int CarrierID = 4;
    }
}
