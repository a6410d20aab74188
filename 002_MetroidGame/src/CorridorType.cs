/*
 * Groups room definitions that share a corridor directory, names the group after that directory,
 * and reads an optional light colour from its Metadata.inf. Add links each room back to its group
 * and raises summary flags, so callers such as HasScrollType can query the group without scanning
 * the list. A RandomElement extension picks one element from any sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;
using System.IO;

namespace MetroidGame
{
	public class CorridorType
	{
		public List<RoomDefinition> RoomDefinitions = new List<RoomDefinition>();

		public string Name;
		public Theme Theme;
		public bool HasStartingRooms;
		public bool HasItemRooms;
		public bool HasHorizontalRooms;
		public bool HasVerticalRooms;
		public bool HasWinRooms;

		public Vector4? LightColor;
		
		public CorridorType(string corridorTypePath)
		{
			// Trailing separators are trimmed first, so a path like "Corridors/Cave/" still yields
			// "Cave" and not an empty name.
			Name = Path.GetFileNameWithoutExtension(corridorTypePath.TrimEnd('\\', '/'));

			string infPath = Path.Combine(corridorTypePath, "Metadata.inf");
			if(File.Exists(infPath))
			{
				System.Collections.Specialized.StringDictionary dictionary = new System.Collections.Specialized.StringDictionary();
				ParsingUtilities.ParseNameValuePairs(File.ReadAllText(infPath), ref dictionary);
				// StringDictionary keys are case-insensitive. Without the key, LightColor stays
				// null.
				if(dictionary.ContainsKey("LightColor"))
				{
					LightColor = ParsingUtilities.ParseVector4(dictionary["LightColor"]);
				}
			}
		}

		public void Add(RoomDefinition roomDefinition)
		{
			RoomDefinitions.Add(roomDefinition);
			roomDefinition.CorridorType = this;

			if(roomDefinition.IsStartingRoom)
				HasStartingRooms = true;
			// Any scroll type other than Horizontal counts as vertical, which matches
			// HasScrollType.
			if(roomDefinition.ScrollType == ScrollingType.Horizontal)
				HasHorizontalRooms = true;
			else
				HasVerticalRooms = true;
			if(roomDefinition.IsWinRoom)
				HasWinRooms = true;
			if(roomDefinition.IsItemRoom)
				HasItemRooms = true;
		}

		public bool HasScrollType(ScrollingType scrollType)
		{
			if(scrollType == ScrollingType.Horizontal)
				return HasHorizontalRooms;
			else
				return HasVerticalRooms;
		}

		override public string ToString()
		{
			return Name;
		}
	}

	public static class EnumerableExtensions
	{
		public static T RandomElement<T>(this IEnumerable<T> collection)
		{
			T[] arr = collection.ToArray();

			// An empty sequence yields default(T), which is null for reference types, instead of
			// throwing.
			if(arr.Length == 0)
				return default(T);

			return arr[RandomUtilities.Between(0, arr.Length - 1)];
		}
	}
}
