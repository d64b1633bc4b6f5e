/*
 * Builds the advertising handler through AdsScene and checks when automatic videos appear, what
 * rewarded and plain videos pay, and what happens when advertising is switched off. Each test
 * starts from Fresh, which resets the engine host before building, so no handler or money carries
 * over between tests. The tests that build with non-default settings call Fresh() once more at the
 * end, leaving a default scene behind.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Example;
using RALNEVAN.OneClickAdvertising;

namespace Tests
{
  public class AdsTests
  {
    /// <summary>
    /// The reset must come before the build, or objects from the previous test would still be in
    /// the scene next to the new handler; period is handed to AdsScene.Build as the automatic-video
    /// period.
    /// </summary>
    static AdversitingHandler Fresh(bool advertisingEnabled = true, float period = 180)
    {
      EngineHost.Reset();
      return AdsScene.Build(advertisingEnabled, period);
    }

    [Fact]
    public void AutomaticVideos_FirstAfter9s_ThenEveryPeriod_OnlyTheFirstWithAPeriodBelowZero()
    {
      AdversitingHandler ads = Fresh(true, 180);
      List<float> shown = AdsScene.RunAutomatic(ads, 400);
      // With period 180 over 400 s, a video comes near 9 s, then near 180 and 360; the next, near
      // 540, lies past the run, so three are shown and each pays PerVideoMoneyIncrease.
      Assert.Equal(3, shown.Count);
      Assert.InRange(shown[0], 8.9f, 9.3f);
      Assert.InRange(shown[1], 179.9f, 180.2f);
      Assert.InRange(shown[2], 359.9f, 360.2f);
      Assert.Equal(3 * ads.PerVideoMoneyIncrease, ads.actualPlayerMoney);

      // A negative period leaves only the first video, near 9 s, within the 400 s.
      ads = Fresh(true, -1);
      shown = AdsScene.RunAutomatic(ads, 400);
      Assert.Single(shown);
      Assert.InRange(shown[0], 8.9f, 9.3f);
      Fresh();
    }

    [Fact]
    public void RewardedVideo_HidesInterfacesUntilClosedOrFailed_OnlyClosedPays()
    {
      AdversitingHandler ads = Fresh();

      // A rewarded video hides the interfaces and pays nothing until DoOnClosed, which pays once
      // and shows them again.
      ads.ShowVideo(true, "test");
      Assert.False(ads.weCanSeeVideosNow);
      Assert.Equal(0, ads.actualPlayerMoney);
      ads.DoOnClosed();
      Assert.True(ads.weCanSeeVideosNow);
      Assert.Equal(ads.PerVideoMoneyIncrease, ads.actualPlayerMoney);

      ads.ShowVideo(true, "test");
      Assert.False(ads.weCanSeeVideosNow);
      // A failure shows the interfaces again but adds nothing, so the money stays at one payment.
      ads.DoOnFail();
      Assert.True(ads.weCanSeeVideosNow);
      Assert.Equal(ads.PerVideoMoneyIncrease, ads.actualPlayerMoney);
    }

    [Fact]
    public void PlainVideo_CountsLeftVideosDownNeverBelowZero()
    {
      AdversitingHandler ads = Fresh();
      ads.leftVideosToSee = 2;

      ads.ShowVideo(false, "test");
      Assert.Equal(1, ads.leftVideosToSee);
      Assert.True(ads.weCanSeeVideosNow);
      ads.ShowVideo(false, "test");
      // A third plain video with none left keeps the count at 0, and plain videos never pay.
      ads.ShowVideo(false, "test");
      Assert.Equal(0, ads.leftVideosToSee);
      Assert.Equal(0, ads.actualPlayerMoney);
    }

    [Fact]
    public void AdsSwitchedOff_PayAtOnce_AndLeaveNoVideoPending()
    {
      AdversitingHandler ads = Fresh(false);
      ads.leftVideosToSee = 3;

      // With advertising off, the rewarded call pays at once and drops leftVideosToSee from 3 to
      // 0, with no close to wait for.
      ads.ShowVideo(true, "test");
      Assert.True(ads.weCanSeeVideosNow);
      Assert.Equal(ads.PerVideoMoneyIncrease, ads.actualPlayerMoney);
      Assert.Equal(0, ads.leftVideosToSee);
      Fresh();
    }
  }
}
