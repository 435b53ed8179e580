// Stand-ins for the vendor SDK types that only the copied interface files in src/ name
// (Google Play Games, Google Mobile Ads, Google APIs). Names only: no job calls those interfaces.
namespace Com.Google.Android.Gms.Common.Api
{
	public class Status { }
	public class PendingResult<R> { }
	public class GoogleApiClient { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
	public class PlayerStats { }
	public class Stats_LoadPlayerStatsResultObject { }
}

namespace GoogleMobileAds.Api
{
	public class AdRequest { }
	public class AdFailedToLoadEventArgs : System.EventArgs { }
	public class CustomNativeEventArgs : System.EventArgs { }
}

namespace GooglePlayGames
{
	public class TokenClient { }
}

namespace GooglePlayGames.Native.PInvoke
{
	public class PlatformConfiguration { }
}

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration { }
	public class PlayerStats { }
	public enum CommonStatusCodes { Success = 0 }
}
