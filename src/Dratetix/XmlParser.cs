/*
 * Turns an XML string into a tree of XNode objects holding element names, text content and child
 * lists. parse checks the root element and passes the reader to parseSubtree, which recurses for
 * each non-empty child element and returns at the matching end tag.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System.IO;

namespace Dratetix {
	public class XNode {
		public string name;
		public string content;
		public List<XNode> children;
		public bool hasChildren;

		public XNode(string nodeName) {
			name = nodeName;
			content = string.Empty;
			children = null;
			hasChildren = false;
		}
	}

	public class XmlParser {
		
		public XmlParser() {}

		/// <summary>
		/// The reader must start on the rootName element or an XmlException is thrown. Attributes are
		/// ignored throughout.
		/// </summary>
		public static XNode parse(string xmlDoc, string rootName) {
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.ConformanceLevel = ConformanceLevel.Fragment;
			// With no resolver, external resources such as a referenced DTD are not fetched.
			settings.XmlResolver = null;
			
			using (XmlReader reader = XmlReader.Create(new StringReader(xmlDoc), settings)) {
				// Stays on the root's start tag, so parseSubtree's first read reaches its first child.
				if (!reader.IsStartElement(rootName)) {
					throw new XmlException(rootName + " expected as the root element");
				}
				return parseSubtree(reader, rootName);
			}
		}

		private static XNode parseSubtree(XmlReader reader, string rootName) {
			XNode node = new XNode(rootName);
			
			while (reader.Read()) {
				switch (reader.NodeType) {
				case XmlNodeType.Element:
					// children stays null for elements with no child elements, so callers must
					// check hasChildren or null before iterating.
					if (node.children == null) {
						node.hasChildren = true;
						node.children = new List<XNode>();
					}
					if (reader.IsEmptyElement) {
						// An empty element like <a/> has no end tag, so it becomes a leaf without
						// recursing.
						node.children.Add(new XNode(reader.Name));
					} else {
						node.children.Add(parseSubtree(reader, reader.Name));
					}
					break;
					
				case XmlNodeType.Text:
					// Text clears hasChildren but keeps the list, so for mixed content hasChildren
					// depends on whether text or an element came last.
					node.hasChildren = false;
					node.content = reader.Value;
					break;
					
				case XmlNodeType.EndElement:
					return node;
				}
			}
			
			return node;
		}
	}
}
