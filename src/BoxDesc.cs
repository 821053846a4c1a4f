/*
 * Describes a box type, parsed from an XNode's children by name. Children with unknown names are
 * skipped and missing entries keep their defaults. Malformed numbers, booleans or enum names throw
 * from the Parse calls.
 */
using System;
using UnityEngine;

[Serializable]
public class BoxDesc
{
	private const string ENTRY_NAME = "name";
	private const string ENTRY_TYPE = "type";
	private const string ENTRY_INDEX = "idx";
	private const string ENTRY_RATING = "rating";
	private const string ENTRY_SKIN_IDX = "skin";
	private const string ENTRY_ATTACHMENT = "attachment";
	private const string ENTRY_ENABLED = "enabled";
	private const string ENTRY_UNLOCK_AT = "unlock_at";
	public string name;
	public BoxType type;
	public Attachment attachment;
	public int index;
	public int skinIdx;
	public float rating;
	public float unlockAt;
	public bool enabled;
	
	
	public BoxDesc(Dratetix.XNode desc)
	{
		foreach(Dratetix.XNode node in desc.children)
		{
			switch(node.name)
			{
				case ENTRY_NAME:
					name = node.content;
					break;
				case ENTRY_TYPE:
					type = (BoxType)Enum.Parse(typeof(BoxType), node.content);
					break;
				case ENTRY_INDEX:
					index = Int32.Parse(node.content);
					break;
				case ENTRY_RATING:
					// Single.Parse follows the current culture, so the decimal separator depends
					// on the device locale.
					rating = Single.Parse(node.content);
					break;
				case ENTRY_SKIN_IDX:
					skinIdx = Int32.Parse(node.content);
					break;
				case ENTRY_ATTACHMENT:
					attachment = (Attachment)Enum.Parse(typeof(Attachment), node.content);
					break;
				case ENTRY_ENABLED:
					enabled = bool.Parse(node.content);
					break;
				case ENTRY_UNLOCK_AT:
					unlockAt = Single.Parse(node.content);
					break;
			}
		}
	}
	
	
	/// <summary>
	/// Read by Enum.Parse, so the content must match a member name exactly, such as Jump.
	/// </summary>
	public enum BoxType
	{
		Slide,
		Jump,
		Deco
	}
	

	/// <summary>
	/// Parsed the same way. Box.setType hides wings only for None.
	/// </summary>
	public enum Attachment
	{
		None,
		Wings,
		Legs
	}
}
