/*
 * Checks that a first English run downloads the asset bundles, reaches the title with Alice, and
 * starts the opening animation, and that the saved bundle version reads as 1 even under a culture
 * whose decimal separator is a comma.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void EnglishBootsFromTheServerToTheTitleWithAlice()
	{
		using (var player = PlayerRun.Start("English"))
		{
			// A first run asks before downloading; the answer fetches every bundle asset.tbd names.
			Assert.True(player.WaitUntil(() => GameObject.Find("NetworkPopup") != null, 5f));
			player.Execute("tap DownloadBtn");
			Assert.True(player.WaitUntil(() => TbWorldManager.WorldManager.WorldState == TBWORLD_STATE.TWS_TITLE, 15f));
			// Only requests ending in ".assetbundle" are counted, so any other files the server
			// serves do not change this total.
			Assert.Equal(43, player.Server.Requests.FindAll(r => r.EndsWith(".assetbundle")).Count);
			Assert.Equal(1f, PlayerPrefs.GetFloat("AssetBundlesVersionNumber"));
			Assert.Contains("initialized whole managers", Host.Logs);
			Assert.IsType<TbAlice>(TbWorldManager.WorldManager.CharacterManager.CurCharacter);
			// The title opening: the book falls while the camera flies the room's path.
			player.Wait(1f);
			Assert.True(TbWorldManager.WorldManager.BookManager.m_goBook.animation.IsPlaying("fall"));
			Assert.Equal(CAMERA_STATE.INTERPOLATE_THROUGH, TbWorldManager.WorldManager.CameraManager.CameraState);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void TheServersVersionReadsTheSameOnADeviceWithACommaDecimalSeparator()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// German formatting writes one and a half as "1,5", so a version read with the current
		// culture would come out differently.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			using (var player = PlayerRun.Boot())
				Assert.Equal(1f, PlayerPrefs.GetFloat("AssetBundlesVersionNumber"));
		}
		finally
		{
			// Restored in finally so the tests after this one, which run one at a time, do not
			// inherit the German culture even if the assertion fails.
			CultureInfo.CurrentCulture = culture;
		}
	}
}
