/*
 * Tests connectivity by pinging testIP and polling the ping every frame. A finished ping counts as
 * connected, and reaching timeout seconds without completion counts as no connection. Either way,
 * ConnectionCheckEnd is raised with the result on the title or main events hub, as forTitle
 * selects.
 */
using UnityEngine;

namespace Dratetix
{
	public sealed class ConnTest : MonoBehaviour {
		public bool connected = false;
		public bool checking = false;
		public string testIP = "8.8.8.8";
		public float timeout = 1.0f;
		public bool forTitle = true;
		Ping _ping;
		float _time = 0.0f;
		
		/// <summary>
		/// Starts a ping of testIP; Update reports the result, or no connection after timeout.
		/// </summary>
		public void check()	{
			_ping = new Ping(testIP);
			_time = 0.0f;
			checking = true;
		}
		void Update()
		{
			if (checking)
			{
				if (_ping.isDone)
				{
					connected = true;
					checking = false;
					if(forTitle) {
						TitleControl.Events.trigger(EventName.ConnectionCheckEnd, this, true);
					}
					else {
						MainLogic.Events.trigger(EventName.ConnectionCheckEnd, this, true);
					}
				}
				else
				{
					// Time adds up only while the ping is pending, and check resets it.
					_time += Time.deltaTime;
					if (_time >= timeout)
					{
						connected = false;
						checking = false;
						if(forTitle) {
							TitleControl.Events.trigger(EventName.ConnectionCheckEnd, this, false);
						}
						else {
							MainLogic.Events.trigger(EventName.ConnectionCheckEnd, this, false);
						}
					}
				}
			}
		}
	}
}
