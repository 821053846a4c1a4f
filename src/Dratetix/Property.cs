/*
 * Holds one named integer or boolean value. The value can be compared against a reference, turned
 * into a progress fraction, reset to its constructed value, and, when accumulative, saved to
 * PlayerPrefs under the name's string. The constructor chosen sets the type, and the type decides
 * which value field the other methods read. update changes the value without marking it dirty, so
 * callers use setDirty to queue it for writeDirtyLocal, which writes only dirty accumulative
 * properties and clears the flag.
 */
using System;
using UnityEngine;

namespace Dratetix
{
	public class Property : IProperty
	{
		protected enum PropertyType
		{
			Float,
			Integer,
			Boolean
		}
		
		public PropertyName Name
		{
			get
			{
				return name;
			}
		}
		
		
		protected PropertyName name;
		protected int intValue;
		protected bool boolValue;
		
		protected int initInteger;
		protected bool initBool;
		
		protected PropertyType type;
		/// <summary>
		/// Gates every PlayerPrefs read and write; a property that is not accumulative lives only
		/// in memory.
		/// </summary>
		protected bool accumulative;
		protected bool dirty;
		
		public Property(PropertyName name, int intValue, bool isAccumulative)
		{
			this.name = name;
			this.type = PropertyType.Integer;
			this.accumulative = isAccumulative;
			this.dirty = false;
			this.intValue = intValue;
			this.boolValue = false;
			
			this.initInteger = intValue;
		}
		
		public Property(PropertyName name, bool boolValue, bool isAccumulative)
		{
			this.name = name;
			this.type = PropertyType.Boolean;
			this.accumulative = isAccumulative;
			this.dirty = false;
			this.intValue = 0;
			this.boolValue = boolValue;
			
			this.initBool = boolValue;
		}
		
		/// <summary>
		/// With isIncrement true the value is added, so 5 followed by update(3, true) gives 8;
		/// otherwise the value is replaced.
		/// </summary>
		public void update(int value, bool isIncrement)
		{
			if (isIncrement)
			{
				intValue += value;
			}
			else
			{
				intValue = value;
			}
		}
		
		public void update(bool value)
		{
			boolValue = value;
		}
		
		/// <summary>
		/// Restores the value captured by the constructor, not the last value saved.
		/// </summary>
		public void reset()
		{
			if (type == PropertyType.Integer)
			{
				intValue = initInteger;
			}
			else
			{
				boolValue = initBool;
			}
		}
		
		public void setDirty()
		{
			dirty = true;
		}

		/// <summary>
		/// For integers, returns the plain ratio without clamping: 30 of 120 gives 0.25 and 150 of
		/// 120 gives 1.25. A target of 0 falls into float division by zero. A boolean gives 1 on a
		/// match and 0 otherwise.
		/// </summary>
		public float percent (int intTarget, bool boolTarget)
		{
			if (type == PropertyType.Integer)
			{
				return (float)intValue / (float)intTarget;
			}
			return boolValue == boolTarget ? 1.0f : 0.0f;
		}
		
		/// <summary>
		/// Booleans support only Equal and NotEqual; any other relation, or an unmatched integer
		/// relation, returns false.
		/// </summary>
		public bool satisfies (RelationType rel, int refInteger, bool refBool)
		{
			if (type == PropertyType.Integer)
			{
				switch (rel)
				{
					case RelationType.LessThan:
						return intValue < refInteger;
					case RelationType.LessEqual:
						return intValue <= refInteger;
					case RelationType.GreaterThan:
						return intValue > refInteger;
					case RelationType.GreaterEqual:
						return intValue >= refInteger;
					case RelationType.Equal:
						return intValue == refInteger;
					case RelationType.NotEqual:
						return intValue != refInteger;
				}
			}
			else if (type == PropertyType.Boolean)
			{
				if (rel == RelationType.Equal)
				{
					return boolValue == refBool;
				}
				else if (rel == RelationType.NotEqual)
				{
					return boolValue != refBool;
				}
			}
			return false;
		}

		/// <summary>
		/// A missing key leaves the current value in place. Booleans are read as true only when the
		/// stored int is 1.
		/// </summary>
		public void readLocal()
		{
			if (accumulative)
			{
				if (type == PropertyType.Integer)
				{
					if (PlayerPrefs.HasKey(name.ToString()))
					{
						intValue = PlayerPrefs.GetInt(name.ToString());
					}
				}
				else if (type == PropertyType.Boolean)
				{
					if (PlayerPrefs.HasKey(name.ToString()))
					{
						boolValue = PlayerPrefs.GetInt(name.ToString()) == 1;
					}
				}
			}
		}

		/// <summary>
		/// Booleans are stored as 1 or 0, matching what readLocal expects.
		/// </summary>
		public void writeLocal()
		{
			if (accumulative)
			{
				if (type == PropertyType.Integer)
				{
					PlayerPrefs.SetInt(name.ToString(), intValue);
				}
				else if (type == PropertyType.Boolean)
				{
					PlayerPrefs.SetInt(name.ToString(), boolValue ? 1 : 0);
				}
			}
		}
		
		public void writeDirtyLocal()
		{
			// The dirty flag is cleared only when a write actually happens, so a non-accumulative
			// property stays dirty.
			if (accumulative && dirty)
			{
				if (type == PropertyType.Integer)
				{
					PlayerPrefs.SetInt(name.ToString(), intValue);
				}
				else if (type == PropertyType.Boolean)
				{
					PlayerPrefs.SetInt(name.ToString(), boolValue ? 1 : 0);
				}
				dirty = false;
			}
		}
	}
}
