using UnityEngine;

public class TbDefine
{
    ////전체화면 펴는 링크
    public const string URL_FULLVERSION_KOR_MARKET = "market://details?id=YOUR_FULLVERSION_KOR_PACKAGE_ID";

	// eng
	public const string URL_FULLVERSION_ENG_MARKET = "market://details?id=YOUR_FULLVERSION_ENG_PACKAGE_ID";

    // lite kor
    public const string URL_LITEVERSION_KOR_MARKET = "market://details?id=YOUR_LITEVERSION_KOR_PACKAGE_ID";
    // lite eng
    public const string URL_LITEVERSION_ENG_MARKET = "market://details?id=YOUR_LITEVERSION_ENG_PACKAGE_ID";
}
