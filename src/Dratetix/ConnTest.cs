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
		/// Reports a connection without pinging.
		/// </summary>
		public void check()	{
			if(forTitle) {
				TitleControl.Events.trigger(EventName.ConnectionCheckEnd, this, true);
			}
			else {
				MainLogic.Events.trigger(EventName.ConnectionCheckEnd, this, true);
			}
		}
		void Update()
		{
			if (checking)
			{
				// Nothing in this class sets checking or _ping, so callers must set both; _time is
				// never reset, so a later check can time out at once.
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
