// Stand-in for the Google Play Games plug-in's Java-proxy types (Com.Google.Android.Gms.*) that
// src/Com/Google/Android/Gms names in its interfaces. Empty holders: there is no Play Services here and
// the game only names them in signatures. (The plug-in's PendingResult<R> requires R : Result; that
// interface lives in the game's own files, so the constraint is left out.)
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status { }
    public class GoogleApiClient { }
    public class PendingResult<R> { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class Stats_LoadPlayerStatsResultObject { }
}
