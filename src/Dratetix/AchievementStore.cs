/*
 * Loads achievements and the properties they watch from an XML resource, tracks progress, and
 * saves both in PlayerPrefs. initialize parses properties first, because each prerequisite looks
 * up its property by name, and each achievement registers itself under that property as its
 * prerequisites are added. update changes one property, re-checks only the achievements registered
 * for it, and saves dirty properties if any of them unlocked. Achievements form chains: a nested
 * achievement starts inactive and becomes active when its parent unlocks. That happens through the
 * AchievementUnlocked handler installed by registerEvents, or through loadAchievements when the
 * game service reports completion.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Dratetix {
	public class AchievementStore : PersistentSingleton<AchievementStore>, ISyncable {	
		public GUIText errorMsg;
		protected List<Achievement> achievements;
		protected Dictionary<PropertyName, IProperty> properties;
		protected Dictionary<PropertyName, HashSet<Achievement>> registry;
		protected int achievementNum;
		Achievement newAch;
		Stack<int> parentIds;
		bool initialized;
		bool eventRegistered;

		public AchievementStore()
			: base() {
		}

		public void readLocal() {
			int ret = 0, ret2 = 0;
			String isUnlockedKey, isActivatedKey, percentKey;
			// Properties are read before achievements. A missing unlocked or activated key keeps
			// the current value, while a missing percent key resets progress to 0.
			foreach(IProperty p in properties.Values) {
				p.readLocal();
			}

			foreach(Achievement ach in achievements) {
				isUnlockedKey = ach.name + "_unlocked";
				isActivatedKey = ach.name + "_activated";
				percentKey = ach.name + "_percent";

				if(PlayerPrefs.HasKey(isUnlockedKey)) {
					ret = PlayerPrefs.GetInt(isUnlockedKey);
					ach.Unlocked = (ret == 1) ? true : false;
				}

				if(PlayerPrefs.HasKey(isActivatedKey)) {
					ret2 = PlayerPrefs.GetInt(isActivatedKey);
					ach.Activated = (ret2 == 1) ? true : false;
				}

				if(PlayerPrefs.HasKey(percentKey)) {
					ach.percent = PlayerPrefs.GetFloat(percentKey);
				}
				else {
					ach.percent = 0.0f;
				}
			}
		}

		public void writeLocal() {
			foreach(IProperty p in properties.Values) {
				p.writeLocal();
			}

			foreach(Achievement ach in achievements) {
				PlayerPrefs.SetInt(ach.name + "_unlocked", (ach.Unlocked == true) ? 1 : 0);
				PlayerPrefs.SetInt(ach.name + "_activated", (ach.Activated == true) ? 1 : 0);
				PlayerPrefs.SetFloat(ach.name + "_percent", ach.percent);
			}
		}

		public void writeLocal(int idx) {
			if(idx >= 0 && idx < achievements.Count) {
				Achievement ach = achievements[idx];
				
				PlayerPrefs.SetInt(ach.name + "_unlocked", (ach.Unlocked == true) ? 1 : 0);
				PlayerPrefs.SetInt(ach.name + "_activated", (ach.Activated == true) ? 1 : 0);
				PlayerPrefs.SetFloat(ach.name + "_percent", ach.percent);
			}
		}

		public void writeLocal(PropertyName name) {
			if(properties.ContainsKey(name)) {
				properties[name].writeLocal();
			}
		}

		public void initialize(string path) {
			if(!initialized) {
				parentIds = new Stack<int>();
				achievements = new List<Achievement>();
				properties = new Dictionary<PropertyName, IProperty>();
				registry = new Dictionary<PropertyName, HashSet<Achievement>>();

				TextAsset xml_a = Resources.Load(path, typeof(TextAsset)) as TextAsset;
				XNode root = XmlParser.parse(xml_a.text, "achievement_store");
				// The root must hold the property list as its first child and the achievement list
				// as its second.
				XNode propertyRoot = root.children[0];
				XNode achievementRoot = root.children[1];
				readProperties(propertyRoot);
				foreach(XNode ach in achievementRoot.children) {
					readAchievements(ach);
				}
				Resources.UnloadAsset(xml_a);

				// The text is placed in viewport fractions, near the left edge and toward the top
				// of the screen.
				errorMsg = gameObject.AddComponent<GUIText>();
				errorMsg.color = Color.black;
				errorMsg.transform.position = new Vector3(0.05f, 0.85f, 0.0f);
				errorMsg.fontSize = 25;

				initialized = true;
			}
		}

		public void registerEvents() {
			// MainLogic.Events must already exist when this is called; after that, activate runs
			// on every unlock raised there.
			MainLogic.Events.register(EventName.AchievementUnlocked, activate);
			eventRegistered = true;
		}

		public void registerAchievementIds(IGameServiceControl service) {
			if(initialized) {
				foreach(Achievement ach in achievements) {
					service.addAchievement(ach.service_id);
				}
			}
		}

		public void loadAchievements(IGameServiceControl service) {
			float percent = 0.0f;
			bool oldState = false;
			foreach(Achievement ach in achievements) {
				percent = service.getAchievementPercent(ach.service_id);
				// Local progress only ever rises to match the service's value.
				if(percent > ach.percent) {
					ach.percent = percent;
				}
				oldState = ach.Unlocked;
				// The cast truncates, so only a reported percent from 1 up to but not including 2
				// counts as complete; 0.99 becomes 0 and changes nothing.
				if((int)percent == 1) {
					ach.Activated = true;
					ach.Unlocked = true;
					// Remote completion activates the next achievement in the chain directly, as
					// activate does for a local unlock.
					if(ach.DependantId >= 0) {
						achievements[ach.DependantId].Activated = true;
					}
					// The remote-unlock event fires only when the achievement goes from locked to
					// unlocked, so repeated loads stay silent.
					if(!oldState && ach.Unlocked) {
						if(TitleControl.Events != null) {
							TitleControl.Events.trigger(EventName.RemoteAchievementUnlocked, this, ach);
						}
						else if(MainLogic.Events != null) {
							MainLogic.Events.trigger(EventName.RemoteAchievementUnlocked, this, ach);
						}
					}
				}
				// Every achievement is saved whether or not it changed; its Id also serves as its
				// list index.
				writeLocal(ach.Id);
			}
		}

		public void update(PropertyName name, int intValue, bool isIncrement) {
			bool needDirty = false;
			if(properties.ContainsKey(name)) {
				properties[name].update(intValue, isIncrement);
				if(registry.ContainsKey(name) && registry[name].Count > 0) {
					foreach(Achievement ach in registry[name]) {
						// check sits before the OR, so every registered achievement is checked
						// even after one has returned true.
						needDirty = ach.check() || needDirty;
					}
				}
				if(needDirty) {
					// Every property, not just the updated one, gets a chance to save its dirty
					// values.
					foreach(Property p in properties.Values) {
						p.writeDirtyLocal();
					}
				}
			}
		}

		public void update(PropertyName name, bool boolValue) {
			bool needDirty = false;
			if(properties.ContainsKey(name)) {
				properties[name].update(boolValue);
				if(registry.ContainsKey(name) && registry[name].Count > 0) {
					foreach(Achievement ach in registry[name]) {
						needDirty = ach.check() || needDirty;
					}
				}
				if(needDirty) {
					foreach(Property p in properties.Values) {
						p.writeDirtyLocal();
					}
				}
			}
		}

		/// <summary>
		/// Hands off to Achievement.unlock, which ignores achievements that are inactive or already
		/// unlocked. An unknown name does nothing.
		/// </summary>
		public void unlock(String achName) {
			for(int i = 0; i < achievements.Count; ++i) {
				Achievement ach = achievements[i];
				if(ach.name == achName) {
					ach.unlock();
					break;
				}
			}
		}

		public void reset() {
			foreach(IProperty p in properties.Values) {
				p.reset();
			}
		}


		public void register(PropertyName name, Achievement achievement) {
			// Registering the same achievement under the same property more than once leaves a
			// single entry in the set.
			if(!registry.ContainsKey(name)) {
				registry[name] = new HashSet<Achievement>();
			}
			registry[name].Add(achievement);
		}

		public Achievement findByName(string name) {
			Achievement result = null;
			for(int i = 0; i < achievements.Count; ++i) {
				if(achievements[i].name == name) {
					result = achievements[i];
					break;
				}
			}
			return result;
		}

		void readProperties(XNode root) {
			PropertyName name;
			string type;
			foreach(XNode prop in root.children) {
				// Each property node has name, type, value and a boolean flag as children 0 to 3.
				// Any type other than "Integer" is parsed as a boolean, and Enum.Parse throws for
				// a name that is not in PropertyName.
				name = (PropertyName)Enum.Parse(typeof(PropertyName), prop.children[0].content);
				type = prop.children[1].content;
				if(type == "Integer") {
					properties[name] = new Property(name, Int32.Parse(prop.children[2].content), Boolean.Parse(prop.children[3].content));
				}
				else {
					properties[name] = new Property(name, Boolean.Parse(prop.children[2].content), Boolean.Parse(prop.children[3].content));
				}
			}
		}

		void readAchievements(XNode ach) {
			// The children are name, child 1 (not read here), service id, type, the accumulative
			// flag "1", the prerequisite list, and optionally a nested achievement as child 6.
			string name = ach.children[0].content;
			string service_id = ach.children[2].content;
			AchievementType type = (AchievementType)Enum.Parse(typeof(AchievementType), ach.children[3].content);
							
			// Ids follow parse order and each achievement is appended at once, so an Id always
			// equals its index in achievements.
			newAch = new Achievement(achievementNum, name, service_id, type);
			achievementNum++;
			achievements.Add(newAch);
			newAch.isAccumulative = ach.children[4].content == "1";
			readPrerequisites(ach.children[5], newAch);

			// parentIds holds the chain of enclosing achievements. A nested achievement becomes
			// the dependant of its direct parent and starts inactive.
			if(parentIds.Count > 0) {
				achievements[parentIds.Peek()].addDependant(newAch.Id);
				newAch.Activated = false;
			}
			parentIds.Push(newAch.Id);
			if(ach.children.Count >= 7) {
				// Recursing before the Pop keeps this achievement on the stack as the parent of
				// the nested one.
				readAchievements(ach.children[6]);
			}
			parentIds.Pop();
		}

		void readPrerequisites(XNode root, Achievement ach) {
			PropertyName name;
			RelationType rel;
			string propKey;
			string type;
			Prerequisite pre;
			foreach(XNode prop in root.children) {
				// Child 4 is parsed as an int when the type is "Integer" and as a boolean
				// otherwise. The property must already be in properties, so readProperties has to
				// run first.
				name = (PropertyName)Enum.Parse(typeof(PropertyName), prop.children[0].content);
				propKey = prop.children[1].content;
				rel = (RelationType)Enum.Parse(typeof(RelationType), prop.children[2].content);
				type = prop.children[3].content;
				if(type == "Integer") {
					pre = new Prerequisite(properties[name], propKey, rel, Int32.Parse(prop.children[4].content));
				}
				else {
					pre = new Prerequisite(properties[name], propKey, rel, Boolean.Parse(prop.children[4].content));
				}
				ach.addPrerequisite(pre, this);
			}
		}

		/// <summary>
		/// The event's sender is the achievement that unlocked, as passed by Achievement.unlock and
		/// check.
		/// </summary>
		protected void activate(object sender, object args) {
			Achievement ach = (Achievement)sender;
			if(ach.DependantId >= 0) {
				achievements[ach.DependantId].Activated = true;
			}
		}
	}

	/// <summary>
	/// Binds a property to a relation and a target value. Only the field that matches the value
	/// type is meaningful; the other keeps its default.
	/// </summary>
	public struct Prerequisite {
		public IProperty property;
		public string description;
		public RelationType relType;
		public int intValue;
		public bool boolValue;

		public Prerequisite(IProperty p, string desc, RelationType rel, int value) {
			property = p;
			description = desc;
			relType = rel;
			intValue = value;
			boolValue = false;
		}

		public Prerequisite(IProperty p, string desc, RelationType rel, bool value) {
			property = p;
			description = desc;
			relType = rel;
			boolValue = value;
			intValue = 0;
		}

		public float percent() {
			return property.percent(intValue, boolValue);
		}
	}

	/// <summary>
	/// Holds one achievement's prerequisites, its place in a chain, and its unlocked and activated
	/// flags. A new achievement starts active and locked.
	/// </summary>
	public class Achievement : IEquatable<Achievement> {
		public string name;
		public string service_id;
		public AchievementType type;
		public bool isAccumulative;
		public float percent;
		public float delta;
		protected List<Prerequisite> prerequisites;
		protected int id;
		/// <summary>
		/// At most one dependant is kept: addDependant overwrites any earlier one, and -1 means
		/// there is none.
		/// </summary>
		protected int dependantId;
		protected bool unlocked;
		protected bool activated = true;

		public Achievement(int id, string name, string service_id, AchievementType type) {
			this.id = id;
			dependantId = -1;
			this.name = name;
			this.service_id = service_id;
			this.type = type;
			prerequisites = new List<Prerequisite>();
		}
				
		public void addDependant(int id) {
			this.dependantId = id;
		}

		public void addPrerequisite(Prerequisite prerequisite, AchievementStore store) {
			prerequisites.Add(prerequisite);
			store.register(prerequisite.property.Name, this);
		}

		public bool Equals(Achievement other) {
			// Equality compares ids only.
			return this.id == other.id;
		}

		public bool Unlocked {
			get { return unlocked; }
			set { unlocked = value; }
		}

		public bool Activated {
			get { return activated; }
			set { activated = value; }
		}

		public int Id {
			get { return id; }
		}

		public int DependantId {
			get { return dependantId; }
		}

		public void unlock() {
			if(unlocked || activated == false) {
				return;
			}
			unlocked = true;
			// The main logic's hub is used when it exists; otherwise the title scene's hub is
			// used.
			if(MainLogic.Events != null) {
				MainLogic.Events.trigger(EventName.AchievementUnlocked, this, this);
			}
			else {
				TitleControl.Events.trigger(EventName.AchievementUnlocked, this, this);
			}
		}

		public bool check() {
			// Returns true only on the call that unlocks, which tells update to save dirty
			// properties.
			if(unlocked || activated == false) {
				return false;
			}
			bool ret = true;
			float acc = 0.0f;
			foreach(Prerequisite p in prerequisites) {
				// Once one prerequisite fails, short-circuiting skips the later satisfies calls,
				// but every percent is still added to acc. With no prerequisites, ret stays true
				// and the achievement unlocks at once.
				ret = ret && p.property.satisfies(p.relType, p.intValue, p.boolValue);
				acc += p.percent();
			}
			
			if(ret) {
				unlocked = true;
				foreach(Prerequisite p in prerequisites) {
					// Marks the watched properties dirty so that the next writeDirtyLocal saves
					// them.
					p.property.setDirty();
				}
				if(MainLogic.Events != null) {
					MainLogic.Events.trigger(EventName.AchievementUnlocked, this, this);
				}
				else {
					TitleControl.Events.trigger(EventName.AchievementUnlocked, this, this);
				}
				return true;
			}

			if(isAccumulative) {
				// Progress is the mean of the prerequisite percents. With two prerequisites at 0.5
				// and 1.0, acc is 0.75, and a previous percent of 0.5 gives a delta of 0.25. The
				// count cannot be zero here, because zero prerequisites unlock above.
				acc /= prerequisites.Count;
				delta = acc - percent;
				percent = acc;
				// The progress update goes out as a command on whichever controller's events hub
				// exists.
				if(MainLogic.Events != null) {
					MainLogic.getInstance().execute(Command.UpdateAchievementProgress, this);
				}
				else {
					TitleControl.getInstance().execute(Command.UpdateAchievementProgress, this);
				}
			}
			return false;
		}
	}
}
