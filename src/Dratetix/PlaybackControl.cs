/*
 * Plays one music clip as a series of sections read from an XML resource, each child of the
 * playback root giving a name, begin and end time in seconds and a looping flag. While the game
 * runs and play has been called, Update moves to the next section once the clip passes the current
 * end. A looping section instead seeks back to its begin, until a PlaybackTransit event sets
 * needTransit on it. pause and resume leave isPlaying unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dratetix {
	public class PlaybackControl : MonoBehaviour {

		public class PlaybackRange {
			public string name;
			public float begin;
			public float end;
			public bool looping;
			public bool needTransit;

			/// <summary>
			/// Unknown child elements are skipped; float.Parse and bool.Parse throw on malformed
			/// content, and float.Parse follows the current culture.
			/// </summary>
			public PlaybackRange(Dratetix.XNode desc) {
				foreach (Dratetix.XNode node in desc.children) {
					switch (node.name) {
					case "name":
						name = node.content;
						break;
					case "begin":
						begin = float.Parse(node.content);
						break;
					case "end":
						end = float.Parse(node.content);
						break;
					case "looping":
						looping = bool.Parse(node.content);
						break;
					}
				}
			}

			/// <summary>
			/// Only looping sections clear a pending transit request.
			/// </summary>
			public void reset() {
				if (looping)
					needTransit = false;
			}
		}

		public AudioSource music;
		
		protected int range;
		protected bool isPlaying;
		protected List<PlaybackRange> ranges;

		public void initialize(string xml) {
			ranges = new List<PlaybackRange>();
			
			TextAsset asset = Resources.Load(xml, typeof(TextAsset)) as TextAsset;
			Dratetix.XNode root = Dratetix.XmlParser.parse(asset.text, "playback");
			foreach (Dratetix.XNode node in root.children) {
				ranges.Add(new PlaybackRange(node));
			}
			Resources.UnloadAsset(asset);
			
			// The PlaybackTransit handler is added on every initialize call.
			registerEvents();
			
			range = 0;
		}

		public void play() {
			music.Play();
			isPlaying = true;
		}

		public void pause() {
			music.Pause();
		}

		public void resume() {
			music.Play();
		}

		public void stop() {
			music.Stop();
			isPlaying = false;
		}

		public void reset() {
			foreach (PlaybackRange r in ranges) {
				r.reset();
			}
			range = 0;
		}
		
		void Update () {
			// ranges[range] assumes initialize loaded at least one section; with an empty list it
			// throws.
			if (MainLogic.getInstance().GameRunning && isPlaying && music.time >= ranges[range].end) {
				if (!ranges[range].looping) {
					// play next
					nextRange();
				} else if (ranges[range].needTransit) {
					// transit
					nextRange();
				} else {
					// loop
					music.time = ranges[range].begin;
				}
			}
		}
		
		private void registerEvents() {
			MainLogic.Events.register(EventName.PlaybackTransit, setTransition);
		}
		
		private void nextRange() {
			// Wraps to the first section after the last one, and the music back to its begin time.
			range++;
			if (range >= ranges.Count) {
				range = 0;
				music.time = ranges[range].begin;
			}
		}
		
		/// <summary>
		/// Marks only the section playing now, so the transit happens when that section next
		/// reaches its end.
		/// </summary>
		private void setTransition(object sender, object args) {
			ranges[range].needTransit = true;
		}
	}
}
