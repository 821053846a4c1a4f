/*
 * Keeps the accessory catalogue read from an XML resource, mirrors each entry's locked state in
 * PlayerPrefs, and holds a pool of instantiated accessory objects for each accessory. initialize
 * must run first, because it creates the list and the dictionary that the other members read.
 * readLocal then lays the saved lock states over the XML defaults. fetch builds an accessory's
 * pool the first time that accessory is requested, and pushBack returns an object to the pool
 * chosen by its AccessoryId. checkUnlock links accessories to achievements by name and announces
 * each unlock through whichever events hub exists.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace Dratetix {
	public class AccessoryCache : PersistentSingleton<AccessoryCache> {
		protected const int PREALLOCATE_COUNT = 4;
		protected const int INCREMENT_STEP = 2;
		protected const string KEY_PREFIX = "accessory_";
		protected Dictionary<int, SimpleCache> storage;
		protected List<AccessoryDesc> metaList;
		protected bool initialized;

		public AccessoryCache()
			: base() {
		}

		/// <summary>
		/// Reports 0 until initialize has filled the catalogue.
		/// </summary>
		public int AccessoryCount {
			get {
				if(initialized) {
					return metaList.Count;
				}
				return 0;
			}
		}

		public void initialize(string xmlPath) {
			if(!initialized) {
				storage = new Dictionary<int, SimpleCache>();
				metaList = new List<AccessoryDesc>();

				TextAsset xml_a = Resources.Load(xmlPath, typeof(TextAsset)) as TextAsset;
				XNode root = XmlParser.parse(xml_a.text, "accessories");
				foreach(XNode node in root.children) {
					metaList.Add(new AccessoryDesc(node));
				}
				Resources.UnloadAsset(xml_a);
				initialized = true;
			}
		}

		public void readLocal() {
			if(initialized) {
				StringBuilder key = new StringBuilder();
				string finalKey = string.Empty;
				foreach(AccessoryDesc meta in metaList) {
					 // One builder is reused for every key, and for id 3 the key becomes
					 // "accessory_3_enabled". A stored 1 means unlocked, any other stored value
					 // means locked, and a missing key leaves the XML value in place.
					 key.Length = 0;
					 key.Append(KEY_PREFIX);
					 key.Append(meta.id);
					 key.Append("_enabled");
					 finalKey = key.ToString();
					 if(PlayerPrefs.HasKey(finalKey)) {
						meta.locked = PlayerPrefs.GetInt(finalKey) != 1 ? true : false;
					}
				}
			}
		}

		public void writeLocal(int id) {
			for(int i = 0; i < metaList.Count; i++) {
				if(metaList[i].id == id) {
					// Stores 0 for locked and 1 for unlocked, the same encoding that readLocal
					// decodes.
					string key = KEY_PREFIX + id.ToString() + "_enabled";
					PlayerPrefs.SetInt(key, metaList[i].locked ? 0 : 1);
					break;
				}
			}
		}

		public void checkUnlock(string achName) {
			for(int i = 0; i < metaList.Count; ++i) {
				// Because of the break, each call unlocks only the first still-locked accessory
				// that matches.
				if(metaList[i].rewardFor == achName && metaList[i].locked) {
					metaList[i].locked = false;

					PlayerPrefs.SetInt(KEY_PREFIX + metaList[i].id.ToString() + "_enabled", 1);
					// The title scene's hub is tried first, then the main logic's. If neither
					// exists, the unlock is saved but not announced.
					if(TitleControl.Events != null) {
						TitleControl.Events.trigger(EventName.AccessoryUnlocked, this, metaList[i].id);
					}
					else if(MainLogic.Events != null) {
						MainLogic.Events.trigger(EventName.AccessoryUnlocked, this, metaList[i].id);
					}
					break;
				}
			}
		}

		public Accessory fetch(int id) {
			Accessory result = null;
			SimpleCache backpack = null;

			if(!storage.ContainsKey(id)) {
				GameObject prefabObj = Resources.Load(metaList[id].prefab, typeof(GameObject)) as GameObject;
				// No pool is stored after a failed load, so a later fetch for the same id tries
				// the load again.
				if(prefabObj == null)
					return null;
				// The factory parents each new object under this cache's transform and gives it
				// its descriptor. The pool is built with INCREMENT_STEP and then initialized with
				// PREALLOCATE_COUNT.
				backpack = new SimpleCache(() => { 
					GameObject newAccessory = Instantiate(prefabObj, Vector3.zero, Quaternion.identity) as GameObject;
					Accessory accessory = newAccessory.GetComponent<Accessory>();
					accessory.setSink(this.transform);
					accessory.setDesc(this.metaList[id]);
					return accessory;
				}, INCREMENT_STEP);
				backpack.initialize(PREALLOCATE_COUNT);
				storage.Add(id, backpack);
			}
			else {
				backpack = storage[id];
			}

			result = backpack.fetch() as Accessory;
			// Objects taken from the pool are switched on here before they are returned.
			result.setActive(true);

			return result;
		}

		public void pushBack(Accessory toDispose) {
			storage[toDispose.AccessoryId].pushBack(toDispose);
		}

		public string getAccessoryName(int idx) {
			return metaList[idx].name;
		}

		public bool needPurchase(int idx) {
			return metaList[idx].locked;
		}

		public int getPrice(int idx) {
			return metaList[idx].price;
		}
	}
}
