// Stand-in for the Android Google Play services bindings (Com.Google.Android.Gms): the types the
// interfaces in src/Com/Google name but do not declare. Not rebuilt: no Java side is called, so
// these carry nothing.
namespace Com.Google.Android.Gms.Common.Api
{
    public class ApiClient
    {
    }

    public class ApiStatus
    {
    }

    public class PendingResult<R>
    {
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class PlayerStatsHolder
    {
    }
}
