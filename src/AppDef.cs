/*
 * Static game-wide settings: the free-version flag and bundle name, reference screen size, store
 * and contact links, mail text, frame rates, ad timing and daily limits, coupon codes, grade caps,
 * store type and boss limits.
 */
using UnityEngine;

public class AppDef
{
	/// <summary>
	/// A const, so any code testing it is fixed when compiled.
	/// </summary>
	public const bool USE_ASSET_BUNDLE = false;
	
    /// <summary>
    /// Replaced at startup by App.Awake based on the bundle id.
    /// </summary>
    public static bool FREE_VERSION = true;
    public static string FREE_BUNDLE_NAME = "com.valmemex.darkwarrior";
    public static string LANGUAGE = "Korean";

    public const float WIDTH = 1280f;
    public const float HEIGHT = 720f;
	
	public const string STORE_URL = "https://play.google.com/store/apps/details?id=com.valmemex.darkwarrior";
	public const string STORE_ADV_URL = "https://play.google.com/store/apps/details?id=com.valmemex.darkwarriorAdv";

	public const string APPLE_STORE_URL = "https://itunes.apple.com/app/darkwarrior/id0000000000";
	public const string APPLE_STORE_ADV_URL = "https://itunes.apple.com/app/darkwarrior/id0000000001";
	
	public static bool VERITY_PURCHASE = false;

	public const string FACEBOOK_URL = "https://www.facebook.com/darkwarriorgame/";
	public const string ONESTORE_URL = "http://m.onestore.co.kr/mobilepoc/apps/appsDetail.omp?prodId=0000000000";
	public const string NAVER_CAFE_URL = "http://cafe.naver.com/darkwarrior";
	public const string WEB_SERVER_URL = "http://203.0.113.52:10000/DarkWarrior/Server/";
	
    // mail
    public const string EMAIL = "support@mail.example";
    public const string SUBJECT = "[DarkWarrior]BugReport";
    public const string BODY = "";
	
	/// <summary>
	/// Default target frame rate used by App.FrameRate for option 1 and for unknown options.
	/// </summary>
	public static int FRAME_RATE = 60;
	public static float ANI_FRAME_RATE = 30;
	
	public static float FRONT_ADS_WAIT_TIME = 180;
	
	public static float UNITY_ADS_WAIT_TIME = 600;
	public static int UNITY_ADS_TODAY_SIZE = 10;
	public static int UNITY_ADS_LUBY_TODAY_SIZE = 10;
	
	public const string COUPON_NAVER = "CP00001";
	public const string COUPON_NAVER_500 = "CP500";
	public const string COUPON_NAVER_777 = "CP00777";
	public const string COUPON_NAVER_1000 = "CP01000";
	public const string COUPON_NAVER_1111 = "CP01111";
	
	public static int PET_MAX_GRADE = 9;
	public static int WEAPON_MAX_GRADE = 7;
	
	/// <summary>
	/// Chooses which startup path App.Start takes on Android.
	/// </summary>
	public enum EStore
	{
		GOOGLE,//구글 플레이 스토어(Google)
		SAMSUNG,//삼성 갤럭시 스토어(SamsungApp + Marvel)
		AMAZON,//아마존 앱스토어(AmazonAppstore)
		ONE,//원스토어(One Store)
	}
	public static EStore STORE_TYPE = EStore.GOOGLE;
	
	/// <summary>
	/// 30 * 60 = 1800.
	/// </summary>
	public static float BOSS_TIME = 30 * 60;
	public static int BOSS_TODAY_SIZE = 10;
}
