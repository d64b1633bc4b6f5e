using UnityEngine;
using RALNEVAN.Basics;

namespace RALNEVAN.OneClickAdvertising
{
  /// <summary>
  /// Plain class, not a MonoBehaviour, so Update and OnDestroy run only when something calls them.
  /// </summary>
  public class AdversitingHandler
  {
    //Will be false when is visible an advertising, this is useful because some unity interfaces hide advertising, so we can hide them until the advertising ends.
    public bool weCanSeeVideosNow = true; 

    public int PerVideoMoneyIncrease = 2500; //Quantity of coins that an user will receive once he watch completely an advertising video

    public int actualPlayerMoney;
    private float timeBetweenAutomaticVideos;

    public int leftVideosToSee; //quantity of unseen advertising videos

    public static AdversitingHandler Singleton = null;

    //Must be set to true when an videos is being loaded once we are going to see it, usefull to avoid load twice.
    public static bool ADDS_ALREADY_STARTED; 

    private float showVideoInTheBeginningCounter = 9; //Time that will wait before showing videoin the begining of a level.

    /// <summary>
    /// Only the first instance becomes Singleton; the zone argument is not used.
    /// </summary>
    private AdversitingHandler(string zone)
    {
      if (Singleton == null)
      {
        Singleton = this;

        timeBetweenAutomaticVideos = BasicDefines.TIME_PERIOD_TO_SHOW_ADVERTISING;
      }
    }

    void OnDestroy()
    {
      Singleton = null;
    }

    public void  Update()
    {
      // Fires once when the start delay runs out, then a huge value parks the counter so it does
      // not fire again.
      if (showVideoInTheBeginningCounter <= 0 ) //to show an automatic advertising once we enter in a scene
      {
        showVideoInTheBeginningCounter = 999999; //to block the advertising
        ShowVideo(true, "AdversitingHandler:Update A2");
      }
      showVideoInTheBeginningCounter -= Time.deltaTime;

      if (BasicDefines.TIME_PERIOD_TO_SHOW_ADVERTISING > 0) //> 0 to allow auto videos... < 0 to deshable this feature.
      {
        if (timeBetweenAutomaticVideos <= 0) //to show automatic advertising every X seconds
        {
          timeBetweenAutomaticVideos = BasicDefines.TIME_PERIOD_TO_SHOW_ADVERTISING;
          // Parks the start counter so an automatic video is not followed by a second one at scene
          // start.
          showVideoInTheBeginningCounter = 999999; //to block the advertising when we come into this scene because of a change between scenes to avoid double videos
          ShowVideo(true, "AdversitingHandler:Update B");
        }
        timeBetweenAutomaticVideos -= Time.deltaTime;
      }

    }

    //rewarded: Determines if this video will increase or not the player coins
    //zone: Determines the zone in which this advertising will be shown, good for statistics
    public void ShowVideo(bool rewarded, string zone) 
    {
      Debug.Log("ShowVideo -> " + zone);

      // Makes sure Singleton exists before it is read below.
      LoadIfNotExists("ShowVideo in " + zone);

      if (BasicDefines.ADVERTISING_ENABLED)
      {
        if (Singleton != null)
        {
          bool isRewarded = rewarded;

          if (isRewarded)
          {
            Singleton.weCanSeeVideosNow = false;
          }
          else
          {
            // Counter is floored at zero; it never goes negative.
            leftVideosToSee--;            

            if (leftVideosToSee <= 0)
              leftVideosToSee = 0;
                      
            weCanSeeVideosNow = true;
          }
        }
      }
      else
      {
        // With ads switched off the coins are given straight away and no videos are left pending.
        actualPlayerMoney += PerVideoMoneyIncrease;

        leftVideosToSee = 0;
      }
    }

    public void DoOnFail()
    {
      leftVideosToSee--;

      if (leftVideosToSee <= 0)
        leftVideosToSee = 0;

      if (leftVideosToSee > 0)
      {
      }

      weCanSeeVideosNow = true;
    }

    public void DoOnClosed()
    {
      leftVideosToSee--;

      if (leftVideosToSee <= 0)
        leftVideosToSee = 0;

      if (leftVideosToSee > 0)
      {
      }

      weCanSeeVideosNow = true;

      // Closing a video pays the same coins as a completed one; failing a video pays nothing.
      actualPlayerMoney += PerVideoMoneyIncrease;
    }

    public static void LoadIfNotExists(string zone)
    {
      if (Singleton == null)
        Singleton = new AdversitingHandler(zone);
    }
  }
}
