/*
 * Wraps the Android Google Analytics plugin so that tracking starts only once and sends are
 * ignored until it has started. Either startTracking overload sets isTracking, after which a
 * second call does nothing; the test flag turns on dry run.
 */
using UnityEngine;
using UnionAssets.FLE;

namespace Dratetix
{
		public class GoogleAnalyticsController : PersistentSingleton<GoogleAnalyticsController>
		{
				protected bool isTracking = false;

				public GoogleAnalyticsController ()
				{
			
				}

				public void startTracking (bool test)
				{
						if (!isTracking) {
								SA_Singleton<AndroidGoogleAnalytics>.instance.StartTracking ();
								if (test) {
										SA_Singleton<AndroidGoogleAnalytics>.instance.SetDryRun (true);
								}
								isTracking = true;
						}
				}

    
				public void startTracking (bool test, string id)
				{
						if (!isTracking) {
              SA_Singleton<AndroidGoogleAnalytics>.instance.StartTracking () ;
              // The tracker ID is set after tracking has started.
              SA_Singleton<AndroidGoogleAnalytics>.instance.SetTrackerID (id);
              
              if (test) {
								SA_Singleton<AndroidGoogleAnalytics>.instance.SetDryRun (true);
						}
		  				isTracking = true;
				}
    }
    
    public void sendEvent(string category, string action, string label) {
      if(isTracking) {
        // Without a data argument, the event value sent is 1.
        SA_Singleton<AndroidGoogleAnalytics>.instance.SendEvent(category, action, label, 1);
      }
    }


    public void sendEvent(string category, string action, string label, long data) {
      if(isTracking) {
        SA_Singleton<AndroidGoogleAnalytics>.instance.SendEvent(category, action, label, data);
      }
    }
    
    /// <summary>
    /// Views, like events, are dropped silently before tracking starts.
    /// </summary>
    public void sendView(string view) {
      if(isTracking) {
        SA_Singleton<AndroidGoogleAnalytics>.instance.SendView(view);
      }
    }

  }
}
