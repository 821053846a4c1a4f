/*
 * Builds an accessory description from an XNode. Each child of the given node is matched by its
 * name, and its text content is parsed into the matching public field. Children with unknown names
 * are skipped, and a missing entry leaves its field at the default value. Child order does not
 * matter, and a later duplicate overwrites an earlier one. Offset, rotation and scale are nested
 * nodes with x, y and z children.
 */
using System;
using UnityEngine;

using Dratetix;

[Serializable]
public class AccessoryDesc
{
	private const string ENTRY_ID = "id";
	private const string ENTRY_PRICE = "price";
	private const string ENTRY_NAME = "name";
	private const string ENTRY_ICON = "icon";
	private const string ENTRY_BLURB = "blurb";
	private const string ENTRY_REWARD_FOR = "reward_for";
	private const string ENTRY_TYPE = "type";
	private const string ENTRY_ENABLED = "enabled";
	private const string ENTRY_LOCKED = "locked";
	private const string ENTRY_PREFAB = "prefab";
	private const string ENTRY_ANCHOR = "anchor";
	private const string ENTRY_OFFSET = "offset";
	private const string ENTRY_ROTATION = "rotation";
	private const string ENTRY_SCALE = "scale";
	
	public int id;
	public int price;
	public string name;
	public string icon;
	public string blurb;
	public string rewardFor;
	public AccessoryType type;
	public bool enabled;
	public bool locked;
	public string prefab;
	public AnchorType anchor;
	public Vector3 offset;
	public Vector3 scale;
	public Quaternion rotation;
	
	public AccessoryDesc(XNode desc)
	{
		foreach(XNode node in desc.children)
		{
			switch(node.name)
			{
				case ENTRY_ID:
					// Int32.Parse throws FormatException on non-numeric content, so one malformed
					// entry stops construction of the whole description.
					id = Int32.Parse(node.content);
					break;
				case ENTRY_PRICE:
					price = Int32.Parse(node.content);
					break;
				case ENTRY_NAME:
					name = node.content;
					break;
				case ENTRY_ICON:
					icon = node.content;
					break;
				case ENTRY_BLURB:
					blurb = node.content;
					break;
				case ENTRY_REWARD_FOR:
					rewardFor = node.content;
					break;
				case ENTRY_TYPE:
					// Enum.Parse is case-sensitive here. It throws ArgumentException for text that
					// names no AccessoryType member.
					type = (AccessoryType)Enum.Parse(typeof(AccessoryType), node.content);
					break;
				case ENTRY_ENABLED:
					enabled = bool.Parse(node.content);
					break;
				case ENTRY_LOCKED:
					locked = bool.Parse(node.content);
					break;
				case ENTRY_PREFAB:
					prefab = node.content;
					break;
				case ENTRY_ANCHOR:
					anchor = (AnchorType)Enum.Parse(typeof(AnchorType), node.content);
					break;
				case ENTRY_OFFSET:
					offset = readVector3(node);
					break;
				case ENTRY_ROTATION:
					rotation = readRotation(node);
					break;
				case ENTRY_SCALE:
					scale = readVector3(node);
					break;
			}
		}
	}
	
	
	/// <summary>
	/// Reads the x, y and z children into a vector. An axis that is absent stays 0, so a scale node
	/// holding only x=2 yields (2,0,0), not (2,1,1). Single.Parse follows the current culture's
	/// decimal separator.
	/// </summary>
	private Vector3 readVector3(XNode subroot)
	{
		float x=0;
		float y=0;
		float z=0;
		
		foreach(XNode child in subroot.children)
		{
			switch(child.name)
			{
				case "x":
					x = Single.Parse(child.content);
					break;
				case "y":
					y = Single.Parse(child.content);
					break;
				case "z":
					z = Single.Parse(child.content);
					break;
			}
		}
		
		return new Vector3(x, y, z);
	}	
	

	/// <summary>
	/// Uses the same x, y, z layout as readVector3, but treats the values as Euler angles in
	/// degrees. Quaternion.Euler applies them around z, then x, then y.
	/// </summary>
	private Quaternion readRotation(XNode subroot)
	{
		float x=0;
		float y=0;
		float z=0;
		
		foreach(XNode child in subroot.children)
		{
			switch(child.name)
			{
				case "x":
					x = Single.Parse(child.content);
					break;
				case "y":
					y = Single.Parse(child.content);
					break;
				case "z":
					z = Single.Parse(child.content);
					break;
			}
		}
		
		return Quaternion.Euler(x, y, z);
	}
}
